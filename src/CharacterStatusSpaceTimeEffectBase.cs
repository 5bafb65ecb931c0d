/*
 * Base for statuses that act at fixed intervals. Update advances an interval counter only while
 * the stage is playing, then hands off to the base update. When the interval elapses, the counter
 * resets and, on the deciding client, the slip action runs if the owner's state allows it. The
 * default slip action applies an empty DamageData.
 */
using UnityEngine;

/// <summary>
/// SpaceTime制エフェクトのための基底ゲーム動作クラス
/// </summary>
public class CharacterStatusSpaceTimeEffectBase : CharacterStatus
{
	/// <summary>エフェクト発動のための継続判定</summary>
	protected float bou;
	
	public override void Setup(Character owner, AttackTable.HitData hit, int effectId)
	{
		base.Setup(owner, hit, effectId);
		
		// Starting at the full interval makes the first playing frame trigger at once: 2.0 plus
		// any delta reaches 2.0.
		bou = GetSpaceTime();
	}
	
	/// <summary>
	/// スペースタイムを経過したら状態に対応した処理を行い、経過度をリセットする
	/// </summary>
	protected override void Update()
	{
		//ステージが再生中でないなら、進めない
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}
		bou += Singleton<TimeManager>.I.DeltaTime3D;
		if (bou >= GetSpaceTime())
		{
			OnOverSpaceTime();
		}
		
		base.Update();
	}
	
	/// <summary>
	/// スペースタイムを経過した時判定
	/// 結果は経過発動時アクション
	/// </summary>
	protected virtual void OnOverSpaceTime()
	{
		bou = 0;
		//ルームオーナー以外の時は効果発動しない
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			// In co-op only the room owner runs effects for standalone owners, and puppet or
			// mirror copies never run them.
			if(owner.IsStandalone && !Singleton<CoopManager>.I.IsRoomOwner())
			{
				return;	
			}
			if (owner.IsPuppet || owner.IsMirror) {
				return ;
			}
		}
		
		//キャラクターがスリップ発動対応状態の時だけダメージ
		if (IsDamagedState())
		{
			OnSlipAction();
		}
	}
	
	/// <summary>
	/// 経過発動時アクション
	/// </summary>
	protected virtual void OnSlipAction()
	{
		DamageData damage = CreateDamageData();
		owner.Damage(damage);
	}

	protected virtual DamageData CreateDamageData()
	{
		return new DamageData();
	}

	/// <summary>
	/// スペースタイムを取得
	/// </summary>
	/// <returns>スペースタイム[s]</returns>
	protected virtual float GetSpaceTime()
	{
		return 2.0f;
	}
}

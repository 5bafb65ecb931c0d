/*
 * Raises the owner's movement speed by a percent from the hit plus the owner's buff boost. It
 * rewrites the coefficient every update and resets it to 1.0 on destroy. Its duration is scaled by
 * the owner's buff time.
 */
using UnityEngine;

/// <summary>
/// SpeedUpステータス動作クラス
/// </summary>
public class CharacterStatusSpeedUp : CharacterStatus
{
	public float baseSpeed;
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner">オーナー</param>
	/// <param name="hit">攻撃テーブル</param>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 26);
		statusId = 4;

		//移動速度を変更
		//シールドバフが存在する場合はさらに加算する
		if (hit.stat != 0) {
			// For example, statVal1 20 with a boost of 0.1 gives 1.3.
			owner.MoveSpeedCoefficient = baseSpeed = 1.0f + hit.statVal1 * 0.01f + owner.BuffBoostRate;
		} else {
			owner.MoveSpeedCoefficient = baseSpeed = 1.0f + hit.Num0 * 0.01f + owner.BuffBoostRate;
		}
	}

	protected override void Update() {
		base.Update();
		// Rewritten each frame after base.Update so this value takes effect.
		owner.MoveSpeedCoefficient = baseSpeed;
	}

	/// <summary>
	/// 破棄時
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		//ステータス終了時移動速度を1.0倍に戻す
		owner.MoveSpeedCoefficient = 1.0f;
	}

	#region ステータス合成

	public override bool IsBad()
	{
		return false;
	}
	#endregion

	protected override float GetEffectTime() {
		float time = base.GetEffectTime();
		return owner.GetBuffTime(time);
	}
}

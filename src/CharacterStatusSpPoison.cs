/*
 * Stamina-draining poison built on the space-time base. Each interval it deals stamina damage,
 * with the amount from statVal1 or a weapon parameter. It tints the owner while active, then
 * removes the tint on destroy. An owner still attacking is then returned to idle.
 */
using UnityEngine;

/// <summary>
/// SpPoisonStatusゲーム動作クラス
/// </summary>
public class CharacterStatusSpPoison : CharacterStatusSpaceTimeEffectBase
{
	/// <summary>ダメージ値</summary>
	[SerializeField]
	private int damageValue;
	/// <summary>エフェクトID</summary>
	[SerializeField]
	private int effectId = 833;

	[SerializeField]
	private readonly Color statusColor = new Color(0.0f, 120.0f/256.0f, 255.0f/256.0f);

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner">オーナー</param>
	/// <param name="hit">攻撃テーブル</param>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, effectId);
		statusId = 38;
		owner.SetStatusColor(this, statusColor);
		// The amount comes from statVal1 here, while the weapon overload uses its stat value
		// instead.
		damageValue = hit.statVal1 ;
	}

	protected override float GetEffectTime() {
		return GetEffectTime(false);
	}
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner"></param>
	public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
	{
		base.Setup(owner, hit, effectId);
		statusId = 38;
		owner.SetStatusColor(this, statusColor);
		damageValue = weaponParamStatVal1;
	}

	/// <summary>
	/// 経過発動時アクション
	/// </summary>
	protected override void OnSlipAction()
	{
		//SP処理
		SpDamageData spDamage = new SpDamageData(damageValue, true, Refer.AttackTarget.Myself, Vector3.zero);
		owner.SpDamage(spDamage);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// Removes the tint with the same key used by SetStatusColor.
		owner.RemoveStatusColor(this);

		//ステータス終了時攻撃状態が継続していたら待機状態に遷移させる
		IState state = owner.StateContext.CurrentState;
		if (state != null && state.GetID() == (int)Character.StateID.Attack)
		{
			owner.Idle(false);
		}
	}
}

/*
 * Sleep status that idles the owner and clears any charge and combo. Duration and heal are read
 * from the hit or from weapon parameters; the heal is a percent of max HP cut to a whole number.
 * Durations under one second fall back to 10 seconds. On destroy, an owner still attacking is sent
 * back to idle.
 */
using UnityEngine;
/// <summary>
/// 眠りステータスゲーム動作クラス
/// </summary>
public class CharacterStatusSleep : CharacterStatus
{
	/// <summary>デフォルト回復量</summary>
	private const float healValueDefault = 0.0f;
	/// <summary>デフォルト持続時間</summary>
	private const float effectTimeDefault = 10.0f;
	/// <summary>回復量</summary>
	private float healValue;
	/// <summary>持続時間</summary>
	private float effectTime;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner">オーナー</param>
	/// <param name="hit">攻撃テーブル</param>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// If neither Num1 nor statVal2 is positive, effectTime keeps its current value and
		// GetDefaultTime falls back to 10 s when it is below 1.
		if (hit.Num1 > 0.0f) {
			effectTime = (float)hit.Num1;
			timer = (float)hit.Num1;
		} else if (hit.statVal2 > 0) {
			effectTime = hit.statVal2;
			timer = hit.statVal2;
		}

		if (hit.Num0 > 0.0f) {
			// Percent of max HP, truncated: MaxHp 1000 and Num0 15 give 150.
			healValue = (int)(owner.MaxHp * (hit.Num0 / 100.0f));
		} else if (hit.statVal1 > 0) {
			healValue = (int)(owner.MaxHp * (hit.statVal1 / 100.0f));
		}
		base.Setup(owner, hit, 24);
		statusId = 2;

		owner.Idle(false);
		ResetCharge();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner"></param>
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		float time = effectTimeDefault;
		// Without a positive weapon value the heal is 0 percent and the time is the 10 s default.
		float heal = (float)0.0f;
		if (weaponParamStatVal1 > 0) {
			heal = weaponParamStatVal1;
		}

		if (weaponParamStatVal2 > 0) {
			time = weaponParamStatVal2;
		}
		this.hit = hit;
		Setup(owner, heal, time);
	}
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner"></param>
	public void Setup(Character owner, float heal, float time)
	{
		effectTime = time;

		healValue = (int)(owner.MaxHp * (heal / 100.0f));
		base.Setup(owner, hit, 24);
		// Set after base.Setup so the passed time is the one in force, whatever base.Setup writes.
		timer = time;
		statusId = 2;

		owner.Idle(false);
		ResetCharge();
	}

	/// <summary>
	/// 破棄時
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		//ステータス終了時攻撃状態が継続していたら待機状態に遷移させる
		IState state = owner.StateContext.CurrentState;
		if (state != null && state.GetID() == (int)Character.StateID.Attack) {
			owner.Idle(false);
		}
	}

	/// <summary>
	/// デフォルト持続時間
	/// </summary>
	/// <returns>持続時間[s]</returns>
	protected override float GetDefaultTime()
	{
		return (effectTime < 1.0f) ? effectTimeDefault : effectTime;
	}

	private void ResetCharge() {
		// Only user-controlled owners have charge and combo state to clear.
		UserController userController = owner.controller as UserController;
		if (userController != null) {
			userController.ResetCharge();
			userController.NormalAttackIndex = 0;
		}
	}
}

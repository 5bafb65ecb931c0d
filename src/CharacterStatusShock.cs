/*
 * Stuns the owner for a fixed time, 3 seconds by default. Setup picks the time from the hit, from
 * weapon parameters or from the default. It then forces the owner idle and resets any charge and
 * combo. On destroy, an owner still in the attack state is sent back to idle.
 */
using UnityEngine;
/// <summary>
/// Shockステータスゲーム動作クラス
/// </summary>
public class CharacterStatusShock : CharacterStatus
{
	/// <summary>硬直時間のデフォルト値</summary>
	private const float effectTimeDefault = 3.0f;
	/// <summary>硬直時間</summary>
	private float effectTime;

#region PublicFunctions
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner">オーナー</param>
	/// <param name="hit">攻撃テーブル</param>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// Priority is Num1, then statVal2, then the 3 s default; a null hit uses the default.
		float time = effectTimeDefault;
		if (hit != null) {
			if (hit.Num1 > 0.0f) {
				time = (float)hit.Num1;
			} else if (hit.statVal2 > 0) {
				time = hit.statVal2;
			}
		}
		this.hit = hit;
		Setup(owner, time);
	}


	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner"></param>
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		float time = effectTimeDefault;
		if (weaponParamStatVal2 > 0) {
			time = weaponParamStatVal2;
		}
		this.hit = hit;
		Setup(owner, time);
	}

#endregion

#region PrivateFunctions

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner">オーナー</param>
	/// <param name="time">硬直時間</param>
	private void Setup(Character owner, float time)
	{
		effectTime = time;
		base.Setup(owner, hit, 401);
		statusId = 19;

		// Interrupts the current action, and for user-controlled owners also clears charge and the
		// normal-attack combo index.
		this.owner.Idle(false);
		UserController userController = owner.controller as UserController;
		if (userController != null) {
			userController.ResetCharge();
			userController.NormalAttackIndex = 0;
		}
	}

	/// <summary>
	/// 持続時間を取得
	/// </summary>
	/// <returns>持続時間[s]</returns>
	protected override float GetEffectTime()
	{
		// Times below one second fall back to the default, e.g. 0.5 becomes 3.
		return (effectTime < 1.0f) ? effectTimeDefault : effectTime;
	}

	/// <summary>
	/// デフォルト持続時間
	/// </summary>
	/// <returns>持続時間[s]</returns>
	protected override float GetDefaultTime()
	{
		return (effectTime < 1.0f) ? effectTimeDefault : effectTime;
	}

	/// <summary>
	/// エフェクト発動処理
	/// </summary>
	/// <param name="id">エフェクトID</param>
	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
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
#endregion
}

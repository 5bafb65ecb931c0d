/*
 * Slows the owner's movement for a time, 15 seconds by default. The rate and time come from the
 * hit, or from weapon parameters scaled by 0.01. The coefficient is written again after every base
 * update and set back to 1.0 on destroy. Stage enemies also get an AI think delay that grows as
 * the slowdown gets stronger.
 */
using UnityEngine;

/// <summary>
/// SpeedDownステータス動作クラス
/// </summary>
public class CharacterStatusSpeedDown : CharacterStatus
{
	/// <summary>持続時間のデフォルト値</summary>
	private const float effectTimeDefault = 15.0f;
	/// <summary>遅延の倍率</summary>
	private const float SLOW_SCALE = 0.01f;
	/// <summary>本来の移動速度倍率</summary>
	private float baseSpeed;
	private float effectTime;

	private float thinkDelayCount;
	private float thinkDelayCountDefault;
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner">オーナー</param>
	/// <param name="hit">攻撃テーブル</param>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		float rate = 1.0f;
		float time = effectTimeDefault;

		// A nonzero stat uses statVal1 and statVal2, otherwise Num0 and Num1; e.g. 50 gives a 0.5
		// speed multiplier.
		if(hit.stat != 0)
		{
			rate = hit.statVal1 * SLOW_SCALE;
			if(hit.statVal2 > 0) {
				time = hit.statVal2;
			}
		}
		else
		{
			rate = hit.Num0 * SLOW_SCALE;
			if(hit.Num1 > 0) {
				time = (float)hit.Num1;
			}
		}
		
		Setup(owner, rate, time);
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner"></param>
	public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
	{
		float rate = 1.0f;
		float time = effectTimeDefault;

		// This overload has no time parameter, so the duration is always the 15 s default.
		rate= weaponParamStatVal1 * SLOW_SCALE;

		Setup(owner, rate, time);
	}
	
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner"></param>
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		float rate = 1.0f;
		float time = effectTimeDefault;
		
		rate = weaponParamStatVal1 * SLOW_SCALE;
		
		if (weaponParamStatVal2 > 0) {
			time = weaponParamStatVal2;
		}
		
		Setup(owner, rate, time);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="owner">オーナー</param>
	/// <param name="speedScale">速度倍率</param>
	/// <param name="time">継続時間</param>
	private void Setup(Character owner, float speedScale, float time)
	{
		base.Setup(owner, hit, 27);
		statusId = 5;
		// Kept so Update can re-apply it after the base update each frame.
		owner.MoveSpeedCoefficient = this.baseSpeed = speedScale;
		owner.SetStatusColor(this, Color.cyan);
		this.effectTime = time;
		this.timer = time;

		if (owner.stageEnemyData != null) {
			// A stronger slowdown gives a longer delay: a rate of 0.5 gives half of
			// slowThinkDelayTime.
			this.thinkDelayCount = (1f - speedScale) * Singleton<GlobalDataManager>.I.m_Player.info.slowThinkDelayTime;
		}
		else {
			this.thinkDelayCount = 0f;
		}
	}

	public float ThinkDelayTime {
		get {
			if (!Singleton<GlobalDataManager>.I.m_Player.info.IsActiveSlowThinkDelay) {
				return 0f;
			}
			// Zero when the global switch is off; otherwise the computed delay, or the default
			// field if that is not positive.
			return (thinkDelayCount > 0f)
				? thinkDelayCount
				: thinkDelayCountDefault;
		}
	}
	/// <summary>
	/// 持続時間を取得
	/// </summary>
	/// <returns>持続時間[s]</returns>
	protected override float GetEffectTime()
	{
		// Durations under one second fall back to the 15 s default.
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
	/// 更新処理
	/// </summary>
	protected override void Update()
	{
		base.Update();
		// Written after base.Update so this value takes effect for the frame.
		owner.MoveSpeedCoefficient = baseSpeed;
	}

	/// <summary>
	/// 破棄時
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		//移動速度を1.0倍にする
		owner.MoveSpeedCoefficient = 1.0f;
		owner.RemoveStatusColor(this);
	}
}

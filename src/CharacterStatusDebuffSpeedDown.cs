/*
 * Slows the owner by Num0 percent, so Num0 30 gives a coefficient of 0.7. Update re-applies it
 * every frame, and OnDestroy resets it to 1.
 */
using UnityEngine;

public class CharacterStatusDebuffSpeedDown : CharacterStatus
{
	private const int EFFECT_ID = 1495;
	
	public float BaseSpeed;

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void	Setup( Character owner, AttackTable.HitData hit )
	{
		base.Setup( owner, hit, EFFECT_ID );
		
		statusId			= StatusEffectID.DEBUFF_SPEED_DOWN;
		owner.MoveSpeedCoefficient = BaseSpeed = 1f - ( (float)hit.Num0 * 0.01f );
	}

	protected override void Update()
	{
		base.Update();
		// Re-applied each frame so the slowdown outlasts other writes to the coefficient.
		owner.MoveSpeedCoefficient = BaseSpeed;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		owner.MoveSpeedCoefficient	= 1f;
	}
}

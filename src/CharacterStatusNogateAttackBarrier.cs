using UnityEngine;

public class CharacterStatusNogateAttackBarrier : CharacterStatus 
{
	private const int		Damage	= 1;
	private	float			ThresholdHpRate;
	
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void	Setup( Character owner, AttackTable.HitData hit )
	{
		int	resId	= 0;		// VFXのリソースID
		if( 0 < hit.num2 )
		{
			resId		= hit.num2;
		}

		// Num0 is in thousandths of current HP: 200 gives 0.2, so HP 5000 gives 1000.
		ThresholdHpRate = (float)hit.Num0 * 0.001f;

		base.Setup( owner, hit, resId );

		statusId = StatusEffectID.NOGATE_ATTACK_BARRIER;
	}
	
	/// <summary>
	/// ダメージ効果時の処理.
	/// </summary>
	/// <param name="damage">ダメージ</param>
	public bool OnDamage( int damage )
	{
		// Uses HP at call time, so the threshold drops as HP falls. The result is true for damage
		// at or under it.
		int	specifiedHpValue = Util.Ftoi( owner.Hp * ThresholdHpRate );
		return (damage <= specifiedHpValue);
	}

	/// <summary>
	///	ダメージを取得.
	/// </summary>
	/// <returns></returns>
	public int GetDamage()
	{
		return Damage;
	}

	/// <summary>
	/// 状態異常系攻撃や効果かどうか.
	/// </summary>
	/// <returns><c>true</c> 状態異常系攻撃や効果です.. <c>false</c> 状態異常系攻撃や効果ではありません.</returns>
	public override bool IsBad()
	{
		return false;
	}
	
	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float	GetEffectTime()
	{
		float time	= base.GetEffectTime();
		
		// The base duration is scaled by the owner's buff time.
		return owner.GetBuffTime( time );
	}

}

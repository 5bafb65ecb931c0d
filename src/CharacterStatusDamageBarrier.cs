using UnityEngine;

public class CharacterStatusDamageBarrier : CharacterStatus 
{
	/// <summary>
	/// Remaining hits. It stays 0 when Num0 is not positive, and then hits never end the barrier.
	/// </summary>
	private int	hitCount;										// 回数.

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void	Setup( Character owner, AttackTable.HitData hit )
	{
		int	resId	= 1493;		// VFXのリソースID
		if( 0 < hit.num2 )
		{
			resId		= hit.num2;
		}

		base.Setup( owner, hit, resId );

		statusId = StatusEffectID.DAMAGE_BARRIER;
		int	c	= (int)hit.Num0;
		if( 0 < c )
		{
			hitCount	= c;
		}
	}

	/// <summary>
	/// ダメージ効果時の処理.
	/// </summary>
	/// <param name="damage">ダメージデータ</param>
	public virtual bool OnDamage( DamageData damage = null )
	{
		// Each call uses one hit and the last one calls End(). The result is true whatever the
		// count.
		if( 0 < hitCount )
		{
			hitCount--;
			
			if( 0 >= hitCount )
			{
				End();
			}
		}
		
		return true;
	}

	/// <summary>
	/// タイマー処理更新.
	/// </summary>
	protected override void	UpdateTimer()
	{
		// 効果時間が0以下なら.
		if ( 0 >= timer )
		{
			return;
		}
		
		base.UpdateTimer();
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

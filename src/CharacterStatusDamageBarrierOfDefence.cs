/*
 * A damage barrier that ignores hits no larger than a share of the owner's defence. It reuses the
 * base barrier setup, then sets its own status id, rate and cap. OnDamage returns false for an
 * absorbed hit without using up a charge. Otherwise it defers to the base, which consumes one hit.
 */
using UnityEngine;

public class CharacterStatusDamageBarrierOfDefence : CharacterStatusDamageBarrier
{
	private float	invalidDamageRate;												// 無効ダメージ割合.
	private	int		limitInvalidDamage;												// 強制発動ダメージ量.
	
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void	Setup( Character owner, AttackTable.HitData hit )
	{
		base.Setup( owner , hit );
		
		statusId				= StatusEffectID.DAMAGE_BARRIER_OF_DEFENCE;										// ステータスIDの設定.
		// statVal1 is per mille: 250 becomes 0.25.
		invalidDamageRate		= (float)hit.statVal1 * 0.001f;													// 割合の設定.
		limitInvalidDamage		= hit.statVal2;																	// 最低ダメージ量の設定.
	}

	/// <summary>
	/// ダメージ効果時の処理.
	/// </summary>
	/// <param name="damage">ダメージデータ</param>
	public override bool OnDamage( DamageData damage )
	{
		// ダメージがあるなら.
		if( damage != null )
		{
			// 無効にするダメージ量を取得
			int	invalidDamage	= Util.Ftoi( owner.defence.DefenseValue * invalidDamageRate );
			
			// 強制ダメージかけるダメージ量が指定されていて、強制ダメージ量の方が小さいなら.
			if( limitInvalidDamage > 0 )
			{
				// Example: defence 400 at rate 0.25 gives 100, capped by a limit of 80 to 80;
				// damage 80 is absorbed, damage 81 goes to the base.
				invalidDamage		= Mathf.Min( limitInvalidDamage, invalidDamage );
			}
			
			int	damageValue		= owner.GetDamageDataValue( damage );
			// 無効にするダメージ量の方が大きければ.
			if( invalidDamage >= damageValue )
			{
				// An absorbed hit leaves hitCount unchanged.
				return false;
			}
		}
		
		// ダメージが無いか、無効化できないならヒット数計算して終わり.
		return base.OnDamage();
	}
}

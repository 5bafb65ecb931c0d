/*
 * Counts a player's hits that are not action skills. When the count reaches a per-weapon
 * threshold, it applies a MentalUpsage status to the player and restarts the count. The threshold
 * comes from the player's global info, indexed by weapon type minus one. Init must run before any
 * hit is reported. While the status is present, further hits only reset the count.
 */
using UnityEngine;


/// <summary>
/// メンダルアップセージ使用判定に必要な武器情報を持つクラス
/// </summary>
public class MentalUpsageParam
{
	private Player			owner					= null;		//プレーヤー情報
	private int				attack_hit_count		= 0;		//攻撃ヒット回数
	private int				attack_hit_count_max	= 0;		//攻撃ヒット回数の上限値
	/// <summary>
	/// Stays negative when the weapon type yields no index, and all hit handling is then skipped.
	/// </summary>
	private int				weaponIndex				= -1;		//武器のCSVのID

	// 初期化
	public void Init( Player player )
	{
		owner = player;
		attack_hit_count = 0;
		//CSVのIDと武器種別の照合から情報を引っ張りだす
		this.weaponIndex = ( int )owner.unit.Card.WeaponType - 1;
		//プレイヤーインフォからginiで読み込んだ武器情報を引き出す
		if( this.weaponIndex >= 0 && Singleton<GlobalDataManager>.I.m_Player.info.mentalUpsage.Count > this.weaponIndex )
		{
			// Read only when the index is inside the list. Otherwise the threshold keeps its
			// earlier value, which is zero on a new instance, so IsEnableMentalUpsage reports
			// false.
			this.attack_hit_count_max = Singleton<GlobalDataManager>.I.m_Player.info.mentalUpsage[ this.weaponIndex ].ahc;
		}
	}

	/// <summary>
	/// メンダルアップセージ発動可能か
	/// </summary>
	/// <returns>攻撃ヒット回数の上限値が１以上なら発動可能と判断</returns>
	public bool IsEnableMentalUpsage()
	{
		return attack_hit_count_max > 0;
	}

	/// <summary>
	/// メンダルアップセージのステータスが付与されているか調べる
	/// </summary>
	/// <returns> 現在のステータスリストにメンダルアップセージのステータスが
	/// 存在するならTrue、無いならFalse</returns>
	public bool IsMentalUpsage()
	{
		CharacterStatusMentalUpsage status = null;
		status = this.owner.GetStatus( Refer.Status.MentalUpsage ) as CharacterStatusMentalUpsage;
		if( status != null )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 攻撃HIT
	/// </summary>
	/// <param name="skillId">スキルＩＤ</param>
	public void	OnHitAttack( int skillId )
	{
		if( this.weaponIndex < 0 )
		{
			return;
		}
		// 必殺技命中なら
		if( this.owner.IsActionSkill(skillId) )
		{
			// Action-skill hits never count toward the threshold.
			return;
		}
		this.updateAtkHitCount();
	}

	/// <summary>
	/// 攻撃ヒット回数を更新
	/// </summary>
	private void updateAtkHitCount()
	{
		if( this.weaponIndex < 0 )
		{ return; }
		// A hit while the status is active resets the count, so progress toward the next status
		// starts only once the status is gone.
		if( IsMentalUpsage() == true )
		{
			this.ResetMentalUpSageAtkHitCount();
			return;
		}
		this.attack_hit_count++;
		
		// With a threshold of 3, the third counted hit applies the status. A threshold of zero
		// triggers on the first counted hit.
		if( this.attack_hit_count_max <= this.attack_hit_count )
		{
			//メンダルアップセージのステータスを作り出してタタキつける
			CharacterStatusMentalUpsage status = owner.SetupMentalUpsage( null );
			this.owner.SetStatusList( status );
			// 攻撃ヒット回数をゼロに戻しておく
			this.ResetMentalUpSageAtkHitCount();
		}
	}

	/// <summary>
	/// 攻撃ヒット回数
	/// </summary>
	/// <returns>ヒットカウント</returns>
	public int GetAtkHitCount()
	{
		return this.attack_hit_count;
	}

	/// <summary>
	/// 攻撃ヒット回数をゼロに戻す
	/// </summary>
	public void ResetMentalUpSageAtkHitCount()
	{
		this.attack_hit_count = 0;
	}
}

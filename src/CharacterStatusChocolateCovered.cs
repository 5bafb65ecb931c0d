/*
 * Applies a status that draws enemies onto its owner. A public Setup picks the attract range and
 * duration from the hit data or from weapon parameters, then the private Setup registers the
 * status id, the brown tint and the timer. Each OnSlipAction runs Attract, which makes nearby
 * enemies with no target target the owner. It also adds the owner to the hate map of every enemy
 * that has a target. OnDestroy removes the tint.
 */
using UnityEngine;


/// <summary>
///	チョコがけ.
/// </summary>
public class CharacterStatusChocolateCovered : CharacterStatusSpaceTimeEffectBase
{

	private float	effectTime;						// 持続時間

	/// <summary>
	/// Default radius; only positive master or weapon values replace it.
	/// </summary>
	private float	attractRange = 20f;				// 吸引範囲
	/// <summary>
	/// Written as the accumulation of each hate entry that Attract adds for the owner, with
	/// volatilization 0.
	/// </summary>
	private float	hateAccumulation = float.PositiveInfinity;	// 吸引する敵を対象にする場合のヘイト

	private readonly Color	statusColor = new Color( 0.627f, 0.392f, 0.235f );

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">ヒットデータ.</param>
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		// Start from the default so that a missing or non-positive time value leaves it in place.
		effectTime = GetDefaultTime();

		// サーバーマスタ用（女神の加護）
		if( hit.stat != 0 )
		{
			// Two master layouts: a nonzero hit.stat reads range from statVal1 and time from
			// statVal2, otherwise from Num0 and Num1. Example: stat=1, statVal1=0, statVal2=12
			// gives range 20 and time 12.
			if( 0 < hit.statVal1 ){
				attractRange = hit.statVal1;
			}
			if( 0 < hit.statVal2 ){
				effectTime = hit.statVal2;
			}
		}
		// 今のマスタ用(アブサン危険地帯)
		else
		{
			if (0 < hit.Num0)
			{
				attractRange = hit.Num0;
			}
			if( 0 < hit.Num1 )
			{
				effectTime = (float)hit.Num1;
			}
		}

		Setup( owner );
	}
	/// <summary>
	/// ウェポンステータス効果で来た場合のセットアップ.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">ヒットデータ.</param>
	/// <param name="weaponParamStatVal1">ウェポンパラメータのステータス値1.</param>
	/// <param name="weaponParamStatVal2">ウェポンパラメータのステータス値2.</param>
	public void Setup( Character owner , AttackTable.HitData hit , int weaponParamStatVal1 , int weaponParamStatVal2 )
	{
		effectTime		= GetDefaultTime();
		if (0 < weaponParamStatVal1)
		{
			attractRange = weaponParamStatVal1;
		}
		if (0 < weaponParamStatVal2)
		{
			effectTime = weaponParamStatVal2;
		}

		Setup( owner );
	}
	// 共通のセットアップ処理.
	private void Setup( Character owner )
	{
		// Receives the base class's hit field, since this overload has no hit parameter.
		base.Setup( owner , hit , 4156 );

		statusId = StatusEffectID.CHOCOLATE_COVERED;
		owner.SetStatusColor( this , statusColor );
		// Assigned after base.Setup, so the chosen effectTime is what timer holds whatever
		// base.Setup wrote.
		timer = effectTime;
	}

	/// <summary>
	/// 周囲にいる敵を吸引する.
	/// </summary>
	private void Attract()
	{
		// The first check retargets only enemies with no target and strictly closer than
		// attractRange.
		foreach( Character enemy in Singleton<CharacterManager>.I.GetEnemies() )
		{
			// ターゲットがまだ設定されていなくて距離が近い場合は.
			if( enemy.targetObject == null && Vector3.Distance( enemy.transform.position , owner.transform.position ) < attractRange )
			{
				// ターゲットにセットしちゃう.
				enemy.SetTargetObject( owner );
			}

			// ターゲットが設定されていてヘイトマップに自分がいないなら.
			if( enemy.targetObject != null && !enemy.ContainsHateMap( owner ) )
			{
				// ヘイトマップにねじこんじゃう.
				enemy.HateMap.Add( new Character.HateWrapper( owner , new Hate { Accumulation = hateAccumulation , Volatilization = 0 } ) );
			}
		}
	}

	/// <summary>
	/// エフェクト再生処理.
	/// </summary>
	/// <param name="id">エフェクトID.</param>
	protected override void	PlayEffect( int id )
	{
		PlayEffectGround( id );
	}

	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float	GetEffectTime()
	{
		// A non-positive effectTime falls back to the default time.
		return ( 0f < effectTime ) ? effectTime : GetDefaultTime();
	}

	/// <summary>
	/// スリップ時のアクション用.
	/// </summary>
	protected override void OnSlipAction()
	{
		Attract();
	}

	/// <summary>
	/// 破棄時.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		owner.RemoveStatusColor( this );
	}
}

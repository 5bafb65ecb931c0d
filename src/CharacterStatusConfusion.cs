using UnityEngine;

/// <summary>
/// 混乱.
/// </summary>
public class CharacterStatusConfusion : CharacterStatus
{
	private const float		effectTimeDefault	= 10f;					// デフォルトのエフェクトの持続時間.
	
	private	float			effectTime;										// エフェクトの持続時間.

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void Setup( Character owner , AttackTable.HitData hit)
	{
		// 効果時間の設定.
		float	time	= effectTimeDefault;
		// hit may be null. Num1 takes priority over statVal2, and if neither is positive the
		// duration is 10 seconds.
		if( hit != null )
		{
			if( hit.Num1 > 0 )
			{
				time	= (float)hit.Num1;
			}
			else if( hit.statVal2 > 0 )
			{
				time	= (float)hit.statVal2;
			}
		}

		Setup( owner, time );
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
		float	time	= effectTimeDefault;
		if( weaponParamStatVal2 > 0 )
		{
			time = (float)weaponParamStatVal2;
		}

		Setup( owner , time );
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="time">効果時間.</param>
	private void Setup( Character owner , float time)
	{
		// Stored before base.Setup, so any duration lookup made during it already sees the new
		// value.
		effectTime	= time;
		
		// 汎化.
		base.Setup( owner , hit , 3325 );
		
		statusId			= StatusEffectID.CONFUSION;										// ステータスIDの設定.
		// Sends the owner to idle when the effect starts, as Freeze does.
		this.owner.Idle( false );
	}

	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float	GetEffectTime()
	{
		// Times under 1 second, such as 0.5, fall back to 10. GetDefaultTime uses the same rule,
		// so both always agree.
		return ( effectTime >= 1f ) ? effectTime : effectTimeDefault;
	}

	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float	GetDefaultTime()
	{
		return ( effectTime >= 1f ) ? effectTime : effectTimeDefault;
	}


	/// <summary>
	/// 破棄時.
	/// </summary>
	protected override void	OnDestroy()
	{
		base.OnDestroy();
	}
}

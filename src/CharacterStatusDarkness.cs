/*
 * Darkness status with a black tint and, for a user-controlled owner, a screen overlay. The
 * duration comes from Num1, then statVal2 or the weapon parameter, with a default of 15 seconds.
 * The private Setup sets the timer and tint, creates the overlay under the UI, and tweens a value
 * from 30 to 1.5. OnEnable and OnDisable show or hide the overlay. OnDestroy removes the tint and
 * tweens back to 30 before the overlay removes itself.
 */
using UnityEngine;

/// <summary>
/// 闇.
/// </summary>
public class CharacterStatusDarkness : CharacterStatus
{
	/// <summary>
	/// Used when no positive time is given, or when the stored time is below 1.
	/// </summary>
	private const float		effectTimeDefault	= 15f;					// デフォルトのエフェクトの持続時間.

	private	float			effectTime;										// エフェクトの持続時間.
	
	private DarknessScreenEffect	screenEffect;
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		// 効果時間の設定.
		float	time	= effectTimeDefault;
		// Num1 takes priority over statVal2; if both are non-positive the time stays 15.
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
	private void Setup( Character owner , float time )
	{
		effectTime	= time;
		// Set before base.Setup; a time below 1, such as 0.5, becomes 15 here.
		timer		= GetEffectTime();
		
		// 汎化.
		base.Setup( owner , hit , 232 );
		
		statusId			= StatusEffectID.DARKNESS;										// ステータスIDの設定.
		owner.SetStatusColor( this , Color.black ); // ステータスの色を黒色に設定.

		SetupScreenEffect();

	}
	
	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float	GetDefaultTime()
	{
		// Same rule as GetEffectTime: 20 stays 20, 0 becomes 15.
		return ( effectTime >= 1f ) ? effectTime : effectTimeDefault;
	}
	
	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float	GetEffectTime()
	{
		return ( effectTime >= 1f ) ? effectTime : effectTimeDefault;
	}

	/// <summary>
	/// 演出を設定する.
	/// </summary>
	private	void	SetupScreenEffect()
	{
		// Only a user-controlled owner gets the overlay; owners controlled by AI skip it.
		if( owner == null ){	return;	}
		if( owner.controller == null ){	return;	}
		if( owner.controller.IsUser() == false ){	return;	}

		// An existing overlay is reused, so a repeated Setup doesn't stack a second one.
		if( screenEffect == null )
		{
			// スクリーンエフェクトの作成.
			screenEffect	= ((GameObject)GameObject.Instantiate( Resources.Load( "Common/Prefabs/DarknessScreenEffect" ) )).GetComponent<DarknessScreenEffect>();
			// Placed under the UI screen-effect layer at local z 2 with identity rotation and unit
			// scale.
			screenEffect.transform.parent			= Singleton<UIManager>.I.UIScreenEffect.transform;
			screenEffect.transform.localPosition	= new Vector3( 0, 0, 2 );
			screenEffect.transform.localRotation	= Quaternion.identity;
			screenEffect.transform.localScale		= Vector3.one;
			screenEffect.parentPanel				= Singleton<InGameManager>.I.InGameUI.panel;
			screenEffect.owner						= owner;

			// Drives a value from 30 to 1.5 through OnUpdateDarkness on the overlay object.
			iTween.ValueTo( screenEffect.gameObject, iTween.Hash(
				"from", 	30f,
				"to", 		1.5f,
				"easetype",	iTween.EaseType.easeOutQuad,
				"onupdate", "OnUpdateDarkness",
				"onupdatetarget", screenEffect.gameObject
			) );
		}
	}
	
	/// <summary>
	/// 演出を初期化する.
	/// </summary>
	private	void	CleanupScreenEffect()
	{
		// Unity doesn't update an inactive object, so a fade-out tween there would not advance;
		// the overlay is destroyed directly instead.
		if( screenEffect != null && screenEffect.gameObject.activeInHierarchy == false )
		{
			GameObject.Destroy( screenEffect.gameObject );
			screenEffect	= null;
		}
		if( screenEffect != null )
		{
			// Reverse tween, 1.5 to 30; OnCompleteRemove on the overlay runs when it finishes.
			iTween.ValueTo( screenEffect.gameObject, iTween.Hash(
				"from", 	1.5f,
				"to", 		30f,
				"easetype",	iTween.EaseType.easeOutQuad,
				"onupdate", "OnUpdateDarkness",
				"onupdatetarget", screenEffect.gameObject,
				"oncomplete", "OnCompleteRemove",
				"oncompletetarget", screenEffect.gameObject
			));

			// The reference is dropped at once while the overlay finishes fading on its own.
			screenEffect	= null;
		}
	}

	/// <summary>
	/// GameObjectがアクティブになる時.
	/// </summary>
	protected override void	OnEnable()
	{
		base.OnEnable();
		
		if( screenEffect != null )
		{
			screenEffect.gameObject.SetActive( true );
		}
		// 一応代替処理を入れておく.
		else
		{
			// If no overlay exists yet, try to create one now.
			SetupScreenEffect();
		}
	}
	
	/// <summary>
	/// GameObjectがアクティブでなくなる時.
	/// </summary>
	protected override void	OnDisable()
	{
		base.OnDisable();
		
		if( screenEffect != null )
		{
			// Hidden, not destroyed, so OnEnable can show it again.
			screenEffect.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// 破棄時.
	/// </summary>
	protected override void	OnDestroy()
	{
		base.OnDestroy();

		owner.RemoveStatusColor( this );
		
		// Tint removal and overlay fade both happen after base cleanup.
		CleanupScreenEffect();
	}
}

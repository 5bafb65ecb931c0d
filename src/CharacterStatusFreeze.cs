/*
 * A freeze broken by duration or by tapping. The duration comes from Num1, statVal2 or the weapon
 * parameter, with a default of 10, and 10 taps are always required. The private Setup idles the
 * owner and, for a UserController, hooks OnShortTap and resets the charge and the normal attack
 * index. Each single-finger tap lowers the remaining count, and Update destroys the status at 0. A
 * character change moves the tap hook to the new controller; OnDestroy unhooks it and re-idles an
 * owner that is in Idle.
 */
using UnityEngine;

public class CharacterStatusFreeze : CharacterStatus
{
	/// <summary>
	/// Used only by GetDefaultTime, for owners with stageEnemyData.
	/// </summary>
	private const float effectTimeDefaultEnemy = 8f;
	private const float effectTimeDefaultPlayer = 10f;
	
	private UserController controller;
	
	/// <summary>
	/// Taps left to break free; it is only lowered through OnShortTap.
	/// </summary>
	private int	remainTouchCount;
	/// <summary>
	/// エフェクトの効果時間.
	/// </summary>
	private	float	effectTime;
	
	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void Setup( Character owner , AttackTable.HitData hit )
	{
		float time = effectTimeDefaultPlayer;

		// 効果時間の設定.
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

		// Both public setups pass 10 taps; only the time varies.
		Setup( owner , time , 10 );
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
		float	time	= effectTimeDefaultPlayer;
		if( weaponParamStatVal2 > 0 )
		{
			time = (float)weaponParamStatVal2;
		}

		Setup( owner , time , 10 );
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="time">効果時間.</param>
	private void Setup(Character owner , float time , int touchCount = 10)
	{
		effectTime = time;
		this.timer = time;

		// 汎化.
		base.Setup( owner, hit, 400 );
		
		statusId = StatusEffectID.FREEZE; // ステータスIDの設定.
		remainTouchCount = touchCount;

		// 待機状態に遷移.
		this.owner.Idle( false );

		// 自分の行動コントローラー取得.
		controller = owner.controller as UserController;
		// Owners without a UserController get no tap handler, so remainTouchCount stays at 10 for
		// them.
		if ( controller != null )
		{
			controller.OnShortTapDelegate += OnShortTap;
			controller.ResetCharge();
			controller.NormalAttackIndex = 0;
		}
	}

	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float GetEffectTime()
	{
		// Unlike GetDefaultTime, this falls back to the player default even for enemies.
		return ( effectTime >= 1f ) ? effectTime : effectTimeDefaultPlayer;
	}

	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float GetDefaultTime()
	{
		if ( owner.stageEnemyData != null )
		{
			return ( effectTime >= 1f ) ? effectTime : effectTimeDefaultEnemy;
		}
		else
		{
			return ( effectTime >= 1f ) ? effectTime : effectTimeDefaultPlayer;
		}
	}

	/// <summary>
	/// エフェクト再生処理.
	/// </summary>
	/// <param name="id">エフェクトID.</param>
	protected override void PlayEffect( int id )
	{
		PlayEffectGround( id );
	}
	
	/// <summary>
	/// 更新処理.
	/// </summary>
	protected override void Update()
	{
		// 基底のアップデート処理.
		base.Update();
		
		// 行動系ステータスなら.
		if( remainTouchCount <= 0 )
		{
			// 破棄.
			GameObject.Destroy( this );
		}
	}

	/// <summary>
	/// キャラチェンジの完了時コールバック.
	/// </summary>
	public override void OnCompleteCharaChangeApper()
	{
		base.OnCompleteCharaChangeApper();
		
		// Moves the handler from the old controller to the new one so taps keep reaching this
		// status after the swap.
		if( owner != null )
		{
			if ( controller != null )
			{
				controller.OnShortTapDelegate -= OnShortTap;
			}
			// 自分の行動コントローラー取得.
			controller = owner.controller as UserController;
			if ( controller != null )
			{
				controller.OnShortTapDelegate += OnShortTap;
			}
		}
	}

	/// <summary>
	/// 破棄時.
	/// </summary>
	protected override void OnDestroy()
	{
		// Unhooked first so the controller holds no delegate to this destroyed component.
		if ( controller != null )
		{
			controller.OnShortTapDelegate -= OnShortTap;
		}

		base.OnDestroy();

		// 待機状態に遷移.
		IState state = this.owner.StateContext.CurrentState;
		if ( state != null && state.GetID() == (int)Character.StateID.Idle )
		{
			this.owner.Idle( false );
		}
	}

	private void OnShortTap( Vector2 pos )
	{
		// Taps made with more than one finger are ignored.
		if ( Input.touchCount > 1 )
		{
			return;
		}
		
		// Stops at 0; Update then destroys the status.
		if ( remainTouchCount > 0 )
		{
			remainTouchCount--;
			
			Transform tr = owner.statusTransform;
			
			Singleton<EffectManager>.I.Create( EffectManager.Effect.FreezeTap, tr );
		}
	}
}

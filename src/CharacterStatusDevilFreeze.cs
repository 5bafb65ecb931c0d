/*
 * A freeze that ends on a timer or after a set number of counted hits. Setup takes time and count
 * from the item master (nonzero stat: statVal2, statVal1) or the weapon master (num0, num1). A
 * separate overload takes weapon parameters. OnDamageCount skips its first call after setup and
 * then decrements the count, and Update destroys the component once counting is on and the count
 * reaches 0. OnDestroy re-idles an owner that is in the Idle state.
 */
using UnityEngine;

public class CharacterStatusDevilFreeze : CharacterStatus
{
	/// <summary>
	/// Enemy fallback, chosen when stageEnemyData is set; the player fallback is 10 seconds.
	/// </summary>
	private const float effectTimeDefaultEnemy = 8f;
	private const float effectTimeDefaultPlayer = 10f;

	/// <summary>
	/// エフェクトの効果時間.
	/// </summary>
	private float effectTime;

	/// <summary>
	/// ダメージカウントするかどうか.
	/// </summary>
	private bool isDamageCount;
	/// <summary>
	/// 最初の被ダメージかどうか.
	/// </summary>
	private bool isFirstAttack;

	/// <summary>
	/// ダメージカウント.
	/// </summary>
	private int damageCount = -1;

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="hit">攻撃テーブルのヒットデータ.</param>
	public override void Setup( Character owner , AttackTable.HitData hit )
	{
		float time = effectTimeDefaultPlayer;
		// Starts from the current field, -1 on a fresh component, which leaves counting off unless
		// a positive count is given.
		int count = damageCount;

		// アイテムのマスターなら.
		if( hit.stat != 0 )
		{
			// アイテムマスタの方から指定されている場合は有効にする.
			if ( hit.statVal2 > 0 )
			{
				time = (float)hit.statVal2;
			}
			else
			{
				// Falls back through GetDefaultTime, which reads the effectTime left by a previous
				// setup; a fresh enemy gets 8 and a fresh player 10.
				time = GetDefaultTime();
			}
			if( hit.statVal1 > 0 )
			{
				count = hit.statVal1;
			}
		}
		// 武器の特殊のマスターなら.
		else
		{
			if ( hit.num0 > 0 )
			{
				time = (float)hit.num0;
			}
			else
			{
				// GetEffectTime returns GetDefaultTime, so this fallback matches the item-master
				// branch.
				time = GetEffectTime();
			}
			if( hit.num1 > 0 )
			{
				count = hit.num1;
			}
		}

		Setup( owner , time , count );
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
		float time = effectTimeDefaultPlayer;
		int count = damageCount;
		if ( 0 < weaponParamStatVal2 )
		{
			time = weaponParamStatVal2;
		}
		else
		{
			time = GetEffectTime();
		}
		if( 0 < weaponParamStatVal1 )
		{
			count = weaponParamStatVal1;
		}
		
		Setup( owner , time , count );
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="owner">ステータスの所有者.</param>
	/// <param name="time">効果時間.</param>
	private void Setup(Character owner, float time , int count)
	{
		effectTime = time;
		this.timer = time;
		damageCount = count;
		// isDamageCount is only ever set here, never cleared, so counting stays on across later
		// setups.
		if( 0 < damageCount ){
			isDamageCount = true;
		}
		// Reset so that the first OnDamageCount after each setup is ignored.
		isFirstAttack = false;

		// 汎化.
		base.Setup( owner, hit, 3601 );
		
		statusId = StatusEffectID.DEVIL_FREEZE; // ステータスIDの設定.

		this.owner.Idle( false );
	}

	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float GetEffectTime()
	{
		return GetDefaultTime();
	}

	/// <summary>
	/// 持続時間取得処理.
	/// </summary>
	/// <returns>持続時間</returns>
	protected override float GetDefaultTime()
	{
		// An owner with stageEnemyData falls back to 8 seconds, any other owner to 10; an
		// effectTime of 1 or more wins in both cases.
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
		if( isDamageCount && damageCount <= 0 )
		{
			// 破棄.
			GameObject.Destroy( this );
		}
	}
	
	/// <summary>
	/// 破棄時.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// 待機状態に遷移.
		IState state = this.owner.StateContext.CurrentState;
		// Re-idles only an owner whose current state is Idle.
		if ( state != null && state.GetID() == (int)Character.StateID.Idle )
		{
			this.owner.Idle( false );
		}
	}
	
	public void OnDamageCount()
	{
		// Example with count 3: the first call only sets the flag, the next three bring the count
		// to 0, and Update then destroys the status.
		if( !isFirstAttack )
		{
			isFirstAttack	= true;
			return;
		}

		// The hit effect plays even when counting is off.
		Singleton<EffectManager>.I.Create( EffectManager.Effect.StatusDevilFreezeDamage, owner.statusTransform );
		
		if( !isDamageCount )
		{
			return;
		}
		if( damageCount <= 0 )
		{
			return;
		}
		damageCount--;
	}
}

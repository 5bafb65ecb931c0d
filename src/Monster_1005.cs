/*
 * Runs a monster whose AI flags "IsTackle" and "IsTackled" drive a timed knockdown. Start caches
 * both flags, and Update repeats that lookup while no EnemyAIController is cached, resetting flags
 * and timer when it succeeds. With IsTackled true, Update accumulates scaled 3D time to 2.5
 * seconds, then clears it and idles the monster if it is alive. OnActionEnd cancels an unfinished
 * countdown. MoveTurning sets a random 0.5 to 1 second turn at speed 1. OnActionEndAfter releases
 * attack collisions and effects left by an action.
 */
using UnityEngine;

/// <summary>
/// クリオネ.
/// </summary>
public class Monster_1005 : MiddleMonster
{
	/// <summary>ステートID.</summary>
	public enum StateID
	{
		/// <summary>ガード.</summary>
		Guard = 31,
		/// <summary>最大数.</summary>
		Max
	}

	/// <summary>Tackle時間.</summary>
	private const float TackleTime = 2.5f;

	/// <summary>EnemyのAI.</summary>
	private EnemyAIController aiController = null;

	/// <summary>ノックダウンフラグ.</summary>
	private AISystem.BoolParameter isTackledParameter = null;

	/// <summary>タックルフラグ.</summary>
	private AISystem.BoolParameter isTackleParameter = null;

	/// <summary>タックルタイマー.</summary>
	private float tackleTimer = 0.0f;

	/// <summary>Character開始.</summary>
	protected override void Start()
	{
		base.Start();

		// Cache parameters.
		aiController = controller as EnemyAIController;
		if( null != aiController && null != aiController.aiRuntimeController ){
			isTackledParameter = ( AISystem.BoolParameter )aiController.aiRuntimeController.controller.GetParameter( "IsTackled" );
			isTackleParameter = ( AISystem.BoolParameter )aiController.aiRuntimeController.controller.GetParameter( "IsTackle" );
		}
	}

	/// <summary>左右いずれかに回転移動の処置.</summary>
	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning stateTurning = new CharacterStateMoveTurning( this );

		// 回転時間.
		stateTurning.timer = Random.Range( 0.5f, 1.0f );

		// 移動速度等速.
		stateTurning.speed = 1.0f;

		StateContext.SetState( stateTurning );

		return stateTurning;
	}

	/// <summary>更新関数.</summary>
	protected override void Update()
	{
		base.Update();

		// Search AI component.
		if( null == aiController ){
			// Because the block is gated on a null aiController, its reset of flags and timer runs
			// at most once.
			aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController ){
				// Cache parameters.
				isTackledParameter = ( AISystem.BoolParameter )aiController.aiRuntimeController.controller.GetParameter( "IsTackled" );
				isTackleParameter = ( AISystem.BoolParameter )aiController.aiRuntimeController.controller.GetParameter( "IsTackle" );
				// Init parameters.
				tackleTimer = 0.0f;
				isTackledParameter.Value = false;
				isTackleParameter.Value = false;
				if( IsAlive() ){
					Idle( false );
				}
			}
		}

		// Tackled timer update.
		if( null != isTackledParameter && isTackledParameter.Value == true && TackleTime > tackleTimer ){
			// Example: DeltaTime3D of 0.02 per frame needs 125 frames to reach 2.5.
			tackleTimer += TimeManager.I.DeltaTime3D;
			if( TackleTime <= tackleTimer ){
				tackleTimer = 0.0f;
				isTackledParameter.Value = false;
				if( IsAlive() ){
					Idle( false );
				}
			}
		}
	}

	/// <summary>連続行動の各アクション終了待ち.</summary>
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );

		// The timer is non-zero only during an unfinished IsTackled countdown, so a tackle is
		// cancelled only then.
		if( null != isTackleParameter && isTackleParameter.Value == true && 0.0f != tackleTimer && tackleTimer < TackleTime ){
			isTackleParameter.Value = false;
			tackleTimer = 0.0f;

			if( null != isTackledParameter ){
				isTackledParameter.Value = false;
			}
		}
	}

	/// <summary>アクション終了後の処理.</summary>
	public override void OnActionEndAfter( IState state )
	{
		// Outside an action nothing is cleaned up. During one, every AttackCollision under this
		// object, inactive ones included, is released, and if the state is a CharacterStateAction
		// its effects are destroyed.
		if( !IsActingAction() ){
			return;
		}

		// 攻撃判定を解放.
		foreach( AttackCollision ac in GetComponentsInChildren<AttackCollision>( true ) ){
			ac.Release();
		}

		// エフェクトを破棄.
		CharacterStateAction stateAction = state as CharacterStateAction;
		if( null != stateAction ){
			stateAction.DestroyAllEffects();
		}
	}
}

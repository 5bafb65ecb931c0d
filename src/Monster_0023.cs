/*
 * Makes a mimic whose actionMode 0 is a disguise. In that mode it uses the stage cut shader, plays
 * Action1 for both idle and stun, is hidden from the minimap and cannot be pushed. IsMimicry also
 * answers true to any finder whose controller is not a UserController. Other modes fall back to
 * the base behaviour. OnModeChange is the one place the mode changes: it mirrors the value into
 * the AI's ActionMode parameter and reapplies the default shader, so the look follows the mode.
 */
using UnityEngine;


/// <summary>
/// ミミック：宝箱のようなもの
/// </summary>
public class Monster_0023 : LowMonster
{
	// モード
	private int actionMode = 0;

	// AIコントロール
	private AIRuntimeController aiRuntimeController = null;

	// AIパラメタ
	private AISystem.IntParameter actionModeParameter;

	public Monster_0023()
	{
	}

	//-------------------------------------------------------
	// Awake.
	//-------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
	}

	//-------------------------------------------------------
	// Start.
	//-------------------------------------------------------
	protected override void Start()
	{
		base.Start();
		
		// Called while actionMode is still 0, so GetDefaultShader returns the cut shader and the
		// enemy starts disguised.
		SetupDefaultShader();
		
		EnemyAIController EnemyController = controller as EnemyAIController;
		if ( null != EnemyController )
		{
			aiRuntimeController = EnemyController.aiRuntimeController;
			if ( null != aiRuntimeController )
			{
				AISystem.Controller aiController = aiRuntimeController.controller;

				// ActionMode
				actionModeParameter = aiController.GetParameter("ActionMode") as AISystem.IntParameter;
				if ( null != actionModeParameter )
				{
					actionModeParameter.Value = actionMode;
				}
			}
		}

		// Started directly; with actionMode 0 this plays Action1 through Motion.Play.
		PlayMotionIdle();
	}
	
	//-------------------------------------------------------
	// Update.
	//-------------------------------------------------------
	protected override void Update()
	{
		base.Update();
		
		// Retried every frame until the controller supplies an AI runtime controller. On success,
		// the mode is pushed and the enemy is shown, SetHitMode(true) is called and it goes idle.
		if ( null == aiRuntimeController )
		{
			EnemyAIController EnemyController = controller as EnemyAIController;
			if ( null != EnemyController )
			{
				aiRuntimeController = EnemyController.aiRuntimeController;
				if ( null != aiRuntimeController )
				{
					AISystem.Controller aiController = aiRuntimeController.controller;
				
					// ActionMode
					actionModeParameter = aiController.GetParameter("ActionMode") as AISystem.IntParameter;
					if ( null != actionModeParameter )
					{
						actionModeParameter.Value = actionMode;
					}

					// 再生成
					SetShowRender( true );
					SetHitMode( true );
					Idle( false );
				}
			}
		}
	}
	
	//--------------------------------------------------------------------------
	// デフォルトシェーダーを返す.
	//--------------------------------------------------------------------------
	public override Shader GetDefaultShader()
	{
		if ( 0 == actionMode )
		{
			// Only mode 0 swaps in the CharacterManager's cut shader.
			return Singleton<CharacterManager>.I.stageObjectCutShader;
		}
		return base.GetDefaultShader();
	}

	// Motion
	// --------------------------------------------------------

	//--------------------------------------------------------------------------
	public override void PlayMotionIdle()
	{
		if ( 0 == actionMode )
		{
			currentAnimationName = GetMotionName( Refer.EnemyAnimationType.Action1 );
			Motion.Play( animation, currentAnimationName );
		}
		else
		{
			base.PlayMotionIdle();
		}
	}

	//--------------------------------------------------------------------------
	public override void PlayMotionIdleStun()
	{
		if ( 0 == actionMode )
		{
			// In disguise, a stun keeps playing the idle Action1 motion, so its look does not
			// change.
			PlayMotionIdle();
		}
		else
		{
			base.PlayMotionIdleStun();
		}
	}

	//--------------------------------------------------------------------------
	public override void PlayMotionRun()
	{
		// Running reuses the walk motion in every mode.
		PlayMotionWalk();
	}
	
	//--------------------------------------------------------------------------
	public void ModeChange(int mode)
	{
		MonsterStateModeChange state = new MonsterStateModeChange( this );
		// The id from enemy skill slot 0 is handed to the state together with the requested mode.
		state.Setup( mode, GetEnemySkillId(0), 0.0f );
		StateContext.SetState( state );
	}

	//--------------------------------------------------------------------------
	public override void OnModeChange( int id )
	{
		actionMode = id;
		if ( null != actionModeParameter )
		{
			actionModeParameter.Value = actionMode;
		}
		// Reapplied on every change so the shader switches between the cut shader and the base
		// shader along with the mode.
		SetupDefaultShader();
	}

	//--------------------------------------------------------------------------
	public override bool IsMimicry( Character finder ) {
		// Checks run in order: no finder, a finder without a controller, or a UserController
		// finder all get false; only then does mode 0 answer true.
		if ( null == finder ) {
			return false;
		}

		if ( null == finder.controller )
		{
			return false;
		}
		if ( finder.controller is UserController )
		{
			return false;
		}

		if ( 0 == actionMode ) {
			return true;
		}
		return base.IsMimicry( finder );
	}

	//--------------------------------------------------------------------------
	public override bool IsDisplayMinimap()
	{
		// Hidden from the minimap only in mode 0; every other mode shows it.
		if ( 0 == actionMode ) {
			return false;
		}
		return true;
	}
	
	//--------------------------------------------------------------------------
	///	動かせるか.
	//--------------------------------------------------------------------------
	public override bool IsEnablePush()
	{
		// Cannot be pushed in mode 0; other modes defer to the base.
		if ( 0 == actionMode ) {
			return false;
		}
		return base.IsEnablePush();
	}
	
	//--------------------------------------------------------------------------
	/// 敵がプレイヤーを見つけた場合.
	//--------------------------------------------------------------------------
	public override void ShowExplamationMark() {
	}
};

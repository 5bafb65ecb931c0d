/*
 * Runs the tail enemy that belongs to a burrowing head and lives only as long as that head. Start
 * finds the head's stage data (same group, val1 one lower) and looks up the live Monster_1007 for
 * it. The head drives burrowing and surfacing through this class's ModeChange, and this class
 * applies the same mode rules to itself. The tail starts underground. On the host or a standalone
 * game, it dies as soon as the head is missing or dead.
 */
using UnityEngine;

public class Monster_1008 : MiddleMonster {	
	#region private memebers
	
	private AISystem.IntParameter modeTypeParameter;
	
	private InGameManager.Enemy headEnemyData;
	private Monster_1007 headMonster;
	
	/// <summary>
	/// 0 is on the surface and anything else is underground. The head reads this before sending the
	/// tail down.
	/// </summary>
	public int ModeType { get; private set; }
	#endregion
	
	#region constructor
	
	
	#endregion
	
	#region MonoBehaviour functions
	
	protected override void Awake(){
		base.Awake();
		RotateSpeed = 1f;
		// Starts underground, matching the underground idle clip reset in Start.
		ModeType = 1;
	}

	protected override void Start () {
		base.Start();
		
		// Only the current stage is searched for the head's data.
		InGameManager.Stage gameStage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
		if( gameStage != null ){
			headEnemyData = gameStage.enemies.Find(
				(o)=>{return (o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1-1);}
			);
			
			headMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(
				(o)=>{return o.stageEnemyData == headEnemyData;}
			) as Monster_1007;
		}
		
		Motion.ResetAnimation( base.animation, "anm_11008000_u" );
		
		EnemyAIController enemyController = controller as EnemyAIController;
		if( null != enemyController && null != enemyController.aiRuntimeController ){
			modeTypeParameter = (AISystem.IntParameter)enemyController.aiRuntimeController.controller.GetParameter("ModeType");
			if( null != modeTypeParameter ){
				modeTypeParameter.Value = ModeType;
			}
		}
	}
	
	protected override void Update () {
		base.Update();
		
		EnemyAIController enemyController = controller as EnemyAIController;
		if( null != enemyController && null != enemyController.aiRuntimeController ){
			if( null == modeTypeParameter ){
				modeTypeParameter = (AISystem.IntParameter)enemyController.aiRuntimeController.controller.GetParameter("ModeType");
				if( null != modeTypeParameter ){
					modeTypeParameter.Value = ModeType;
				}
				
				// After the controller is fetched again, the tail is brought to the surface, or
				// restored in place if it is already there.
				if( ModeType != 0 ){
					ModeChange(0);
				}else{
					SetHitMode(true);
					IsTargetable = true;
					Idle(false);
				}
			}
		}
		
		// ゲストは、ホストがのみ生成することを想定して、実行しない
		if( !IsOriginal && !IsStandalone ){
			return;
		}
		
		// If the head cannot be found or is dead, the tail dies too. IsDead is checked so Death is
		// not started on a tail that is already dead.
		if( null == headMonster ){
			headMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(
				(o)=>{return o.stageEnemyData == headEnemyData;}
			) as Monster_1007;
			if( null == headMonster ){
				if( !IsDead() ){
					Death();
				}
			}
		}else if( headMonster.IsDead() ){
			if( !IsDead() ){
				Death();
			}
		}
	}
	#endregion
	#region public functions
	
	#region DerivedfromCharacter
	public override void PlayMotionIdle ()
	{
		if( ModeType != 0 ){
			string motionName = "anm_11008000_u";
			if( base.animation.GetClip(motionName) != null ){
				currentAnimationName = motionName;
				Motion.CrossFade(animation, currentAnimationName);
			}
		}else{
			base.PlayMotionIdle();
		}
	}

	public override void PlayMotionIdleStun ()
	{
		if( ModeType != 0 ){
			string motionName = "anm_11008000_u";
			if( base.animation.GetClip(motionName) != null ){
				currentAnimationName = motionName;
				Motion.CrossFade(animation, currentAnimationName);
			}
		}else{
			base.PlayMotionIdleStun();
		}
	}
	
	public override void PlayMotionRun(){
		PlayMotionWalk();
	}
	#endregion
	
	private void SendMoguri()
	{
		// Plays the same action as ModeChange(1) directly, without a mode-change state and without
		// touching ModeType.
		PlayActionPath("act_11008005", Character.ActingActionMode.Normal);
	}
	
	#region edit action function
	
	#endregion
	
	public void ModeChange(int mode){
		// Unlike the head, this does not pass the change on to anything else.
		if( ModeType == mode ) return;
		string actionPath = string.Empty;
		if( mode == 0 ){
			actionPath = "act_11008203";
		}else{
			actionPath = "act_11008005";
		}
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(mode, actionPath, 0f);
		StateContext.SetState(state);
	}	
	
	public override void OnPreModeChange (int id)
	{
		if( id == 0 ){
			SetShowRender(true);
		}
	}
	
	public override void OnModeChange (int id)
	{
		// Uses the same mode rules as the head. Mode 0 makes the tail targetable and hittable on
		// the ground. Any other mode hides it and its HP bar and puts it into the ground.
		ModeType = id;
		if( null != modeTypeParameter ){
			modeTypeParameter.Value = id;
		}
		
		if( id == 0 ){
			IsTargetable = true;
			SetHitMode(true);
			if( null != controller ){
				controller.OnSetOnGround();
			}
		}else{
			IsTargetable = false;
			SetHitMode(false);
			HideHpBar();
			SetShowRender(false);
			if( null != controller ){
				controller.OnSetIntoGround();
			}
		}
	}

	public override void OnActionEnd (ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);
		
		// Rendering is only restored on the surface.
		if( ModeType == 0 ) SetShowRender(true);
	}

	public override bool IsDisplayMinimap ()
	{
		if( ModeType != 0 ) return false;
		return base.IsDisplayMinimap ();
	}
	#endregion
}

/*
 * Runs a burrowing head enemy that grabs players and keeps a separate tail enemy in step with it.
 * Start finds the tail's stage data: the enemy in the same group whose val1 is one higher. PopTail
 * later finds or spawns the matching Monster_1008, and ModeChange passes every surface or
 * underground switch on to it. Each frame, Update fetches the AI parameters again when they are
 * lost, runs the catch check while a catch radius is set, and reports through IsTail whether the
 * tail is still in the enemy list. Catching and releasing keep the AI's Hold parameter pointing at
 * the held character.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster_1007 : MiddleMonster {
	#region private params
	
	/// <summary>
	/// Tail stage data, found once in Start. PopTail compares live enemies against it to find the
	/// tail or spawn a new one.
	/// </summary>
	private InGameManager.Enemy tailEnemyData;
	private Monster_1008 tailMonster;
	
	/// <summary>
	/// Catching is active only while this is above zero. StartCatch sets it, and EndCatch and
	/// ReleaseAllCatchCharacter set it back to zero.
	/// </summary>
	private float catchRadius;
	
	/// <summary>
	/// 0 means on the surface and any other value means underground. OnModeChange mirrors it into
	/// the ModeType AI parameter.
	/// </summary>
	private int modeType = 0;
	
	private AISystem.IntParameter modeTypeParam;
	
	private AISystem.BoolParameter isValidTailParam;
	
	#endregion
	
	#region constructor
	#endregion
	
	#region MonoBehaviour functions
	
	protected override void Awake(){
		base.Awake();
		RotateSpeed = 1f;
    }
	
	protected override void Start() {
		base.Start();

		InGameManager.Stage inGameStage = null;
		// The tail is searched for only in the stage whose enemy list contains this enemy's own
		// data.
		foreach( var pair in Singleton<InGameManager>.I.stages ){
			if( pair.Value.enemies.Contains(stageEnemyData) ){
				inGameStage = pair.Value;
				break;
			}
		}
		tailEnemyData = inGameStage.enemies.Find(
			(o)=>{return (o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1+1);}
		);

		EnemyAIController enemyController = controller as EnemyAIController;
		if( null != enemyController && null != enemyController.aiRuntimeController ){
			isValidTailParam = (AISystem.BoolParameter)enemyController.aiRuntimeController.controller.GetParameter("IsTail");
			modeTypeParam = (AISystem.IntParameter)enemyController.aiRuntimeController.controller.GetParameter("ModeType");
			if( null != modeTypeParam ){
				modeTypeParam.Value = modeType;
			}
			UpdateTailState();
		}
	}
	
	protected override void Update () {
		base.Update();
		
		EnemyAIController enemyController = controller as EnemyAIController;
		if( null != enemyController && null != enemyController.aiRuntimeController ){
			// A null parameter means the controller was fetched again, so both parameters are
			// looked up once more. The enemy is then either sent back to mode 0 or restored in
			// place.
			if( null == isValidTailParam ){
				isValidTailParam = (AISystem.BoolParameter)enemyController.aiRuntimeController.controller.GetParameter("IsTail");
				modeTypeParam = (AISystem.IntParameter)enemyController.aiRuntimeController.controller.GetParameter("ModeType");
				if( null != modeTypeParam ){
					modeTypeParam.Value = modeType;
				}
				
				if( modeType != 0 ){
					ModeChange(0);
				}else{
					SetHitMode(true);
					IsTargetable = true;
					Idle(false);
				}
			}
		}
		
		UpdateCatch();
		
		UpdateTailState();
	}
	
	protected void UpdateCatch() {
		if( catchRadius <= 0f || null == CatchTransform ){
			return;
		}

		Character[] characters = GetCatchCharacters();
		if( characters == null ){
			return;
		}

		// Nothing new is caught while at least one character is already held.
		if( 0 < characters.Length ){
			return;
		}
		
		// The search point is the midpoint of body and catch bone. For example, a body at (0,0,0)
		// and a bone at (2,0,4) give (1,0,2).
		Vector3 searchPos = (myTransform.position + CatchTransform.position) * 0.5f;
		List<Character> charas = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach( Character chara in charas ){
			// Only characters that are IsOriginal or IsStandalone are candidates, and characters
			// already in CharacterStatePredation are skipped.
			if( !chara.IsOriginal && !chara.IsStandalone ){
                continue;
            }
			if( chara.StateContext.CurrentState is CharacterStatePredation ){
				continue;
			}
			
			// The check compares squared distances. With catchRadius 3, a character 2.5 away is
			// caught (6.25 < 9), and the loop stops at the first character CatchCharacter accepts.
			if( (chara.GetCenterPosition() - searchPos).sqrMagnitude < catchRadius * catchRadius ){
				if( CatchCharacter(chara) ){
					break;
				}
			}
		}
	}
	
	protected void UpdateTailState(){
		if( tailMonster != null ){
			// The tail reference is dropped once the tail leaves the enemy list, so IsTail turns
			// false after it is gone.
			if( !Singleton<CharacterManager>.I.GetEnemies().Contains(tailMonster) ){
				tailMonster = null;
			}
		}
		if( null != isValidTailParam ){
			isValidTailParam.Value = (tailMonster != null);
		}
	}
	
	#endregion
	#region public functions
	
	#region DerivedfromCharacter
	public override void PlayMotionIdle ()
	{
		// Underground, the underground idle clip is played only if the animation has it. Otherwise
		// the current animation keeps running.
		if( modeType != 0 ){
			string motionName = "anm_11007000_u";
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
		if( modeType != 0 ){
			string motionName = "anm_11007000_u";
			if( base.animation.GetClip(motionName) != null ){
				currentAnimationName = motionName;
				Motion.CrossFade(animation, currentAnimationName);
			}
		}else{
			base.PlayMotionIdleStun();
		}
	}
	
	public override void PlayMotionRun(){
		// Running uses the walk motion.
		PlayMotionWalk();
	}
	#endregion

	
	public void SetTailIntoTheGround(bool isInto) {
		if( tailMonster != null && tailMonster.IsDead() == false ){
			// Only a live tail that is on the surface is sent underground.
			if( tailMonster.ModeType != 0 ) return;
			tailMonster.ModeChange(1);
		}
	}
	
	public void ModeChange(int mode){
		// Asking for the current mode does nothing.
		if( modeType == mode ) return;
		string actionPath = string.Empty;
		if( mode == 0 ){
			actionPath = "act_11007203";
		}else{
			actionPath = "act_11007005";
		}
		// The switch is played as a MonsterStateModeChange that replaces the current state.
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(mode, actionPath, 0f);
		StateContext.SetState(state);
		
		// A living tail is told to switch to the same mode, so head and tail burrow and surface
		// together.
		if( tailMonster != null && tailMonster.IsDead() == false ){
			tailMonster.ModeChange(mode);
		}
	}
	
	public override void OnPreModeChange (int id)
	{
		if( id == 0 ){
			// Rendering is turned on for mode 0 at this pre-change point, before OnModeChange
			// applies the rest of the mode.
			SetShowRender(true);
		}
	}
	
	public override void OnModeChange (int id)
	{
		// Stores the mode and copies it into the AI parameter.
		modeType = id;
		if( null != modeTypeParam ){
			modeTypeParam.Value = id;
		}
		
		// Mode 0 makes the enemy targetable and hittable and tells the controller it is on the
		// ground. Any other mode hides the body, HP bar and hits, and tells the controller it is
		// in the ground.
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
	
	private void PopTail(){
		// In co-op, only the room owner finds or spawns the tail. Outside co-op, the local game
		// always does.
		bool isCoopMode = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isHost = isCoopMode && Singleton<CoopManager>.I.IsRoomOwner();
		if( isCoopMode && !isHost ){
			return;
		}
		// An existing tail is one of this group's enemies whose stage data is the tail data found
		// in Start.
		tailMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(
			(o)=>{return o.stageEnemyData == tailEnemyData;}
		) as Monster_1008;
		if( tailMonster != null ){
			tailMonster.ModeChange(1);
		}else{
			QuestGenerateModel.Stage.Enemy data = ((InGameManager.Enemy)baseData).data;
			if( data == null ) return;
			EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(data.spawnId);
			if( null == spawnPoint ) return;
			Dictionary<int, List<InGameManager.Enemy>> spawnData = new Dictionary<int, List<InGameManager.Enemy>>();
			if( !spawnData.ContainsKey( tailEnemyData.data.spawnId) ){
				spawnData.Add( tailEnemyData.data.spawnId, new List<InGameManager.Enemy>() );
			}
			// The spawned tail gets a new enemy record built from the tail's param and data,
			// marked as item-dropped and given the head's boss flag.
			InGameManager.Enemy newData = new InGameManager.Enemy(tailEnemyData.param, tailEnemyData.data);
			newData.isItemDroped = true;
			newData.data.boss = stageEnemyData.data.boss;
			spawnData[newData.data.spawnId].Add(newData);
			
			foreach( var pair in spawnData ){
				int[] spawnIds = Singleton<StageManager>.I.SpawnEnemies(pair, false);
				if( spawnIds == null ) continue;
				float scale = 1f;
				if( stageEnemyData != null ){
					scale = stageEnemyData.param.scale;
				}
				// The tail goes behind the head at twice the scaled controller radius. For
				// example, scale 1.5 and radius 1 put it 3 units back.
				float radius = scale * characterController.radius;
				foreach( int id in spawnIds ){
					tailMonster = Singleton<StageManager>.I.GetStageObject(id) as Monster_1008;
					if( tailMonster == null ){
						continue;
					}
					if( stageEnemyData != null ){
						scale = stageEnemyData.param.scale;
					}
					tailMonster.myTransform.position = myTransform.position + myTransform.rotation * Vector3.back * (radius * 2f);
					// みみず釣りモードの地面下になるように
					Vector3 dir = tailMonster.myTransform.TransformDirection(Vector3.down);
					// If no Stage-layer surface lies below that point, the tail is placed at the
					// head's own position instead.
					if( !Physics.Raycast(new Ray(tailMonster.myTransform.position, dir), Mathf.Infinity, 1 << LayerMask.NameToLayer("Stage")) ) {
						tailMonster.myTransform.position = myTransform.position;
					}
					tailMonster.myTransform.rotation = spawnPoint.myTransform.rotation;
					if( isCoopMode ){
						Coop_Model_Position model = new Coop_Model_Position();
						// The packet carries the tail's position and the spawn point's yaw,
						// addressed to the tail's stage object id.
						model.position = tailMonster.myTransform.position;
						model.direction = spawnPoint.myTransform.rotation.eulerAngles.y;
						model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(tailMonster);
						Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
					}
					// Only the first spawned id that is a Monster_1008 becomes the tail.
					break;
				}
			}
		}
	}
	
	public override void Status(StatusData status){
		EnemyAIController enemyController = controller as EnemyAIController;
		if( null != enemyController && null != enemyController.aiRuntimeController ){
			AISystem.GameObjectParameter param = (AISystem.GameObjectParameter)enemyController.aiRuntimeController.controller.GetParameter("Hold");
			// While the Hold parameter points at a game object, incoming status is ignored.
			if( null != param && null != param.Value ){
				return;
			}
		}
		
		base.Status(status);
	}
	
	#region edit action function
	
	private void StartCatch(object[] args){
		// The arguments are a transform name and a base radius, scaled by the stage scale. For
		// example, radius 2 at scale 1.5 gives catchRadius 3. If the transform is not found,
		// nothing changes.
		string catchOriginName = (string)args[0];
		float radius = (float)args[1];
		Transform tf = SearchTransform( catchOriginName );
		if( null != tf ){
			SetCatchTransform(tf);
			
			float scale = 1f;
			if( stageEnemyData != null ){
				scale = stageEnemyData.param.scale;
			}
			catchRadius = scale * radius;
		}
	}
	
	private void EndCatch(){
		catchRadius = 0f;
	}
	
	private void CatchDamage(int attackId){
		AttackCollision collision = AttackCollision.CreateAttackBoxCollision(
			this, gameObject, currentAttack, attackId);
		
		// Every held character is hurt at its weak point by one box collision built from the
		// current attack and attackId.
		Character [] characters = GetCatchCharacters();
		if( null != characters ){
			foreach( Character chara in characters ){
				chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, collision);
			}
		}
	}
	
	private void CatchRelease(int attackId){		
		// Damage is dealt before the release, while the characters are still held.
		CatchDamage(attackId);
		
		ReleaseAllCatchCharacter(true);
	}
	
	#endregion
	
	#endregion
	
	#region protected functions
	
	/// <summary>
	/// 保持解除す
	/// </summary>
	protected override void ReleaseAllCatchCharacter (bool isLast = false)
	{
		// Setting the radius to zero first stops UpdateCatch from grabbing again right after the
		// release.
		EndCatch();
		catchRadius = 0f;
		
		base.ReleaseAllCatchCharacter (isLast);
	}

	protected override void OnCatchCharacter (Character target)
	{
		base.OnCatchCharacter (target);

		EnemyAIController enemyController = controller as EnemyAIController;
		if( null != enemyController && null != enemyController.aiRuntimeController ){
			AISystem.GameObjectParameter param = (AISystem.GameObjectParameter)enemyController.aiRuntimeController.controller.GetParameter("Hold");
			if( null != param ){
				// InvokeVariableSet runs after Hold is set, so the AI is notified of the grab. The
				// release below clears Hold without that call.
				param.Value = target.gameObject;
				enemyController.aiRuntimeController.InvokeVariableSet();
			}
		}
	}
	
	protected override void OnReleaseCatchCharacter (Character target)
	{
		base.OnReleaseCatchCharacter (target);

		EnemyAIController enemyController = controller as EnemyAIController;
		if( null != enemyController && null != enemyController.aiRuntimeController ){
			AISystem.GameObjectParameter param = (AISystem.GameObjectParameter)enemyController.aiRuntimeController.controller.GetParameter("Hold");
			if( null != param ){
				param.Value = null;
			}
		}
	}

	#endregion
	
	public override void OnActionEnd (ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);	
		// Rendering is only restored on the surface, so the body stays hidden after underground
		// actions.
		if( modeType == 0 ) SetShowRender(true);
	}
	
	public override bool IsDisplayMinimap ()
	{
		// Hidden from the minimap while underground.
		if( modeType != 0 ) return false;
		return base.IsDisplayMinimap ();
	}
	
}

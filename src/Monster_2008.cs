/*
 * Drives a boss with two stances, mode 0 and any other mode, and writes the stance and a
 * per-stance action count into the AI parameters "AttackMode" and "ActionCount" so the AI graph
 * can branch on them. Entering mode 0 launches three satellite bullets spaced 120 degrees apart,
 * and every mode change releases the old ones first. A grab runs in three steps: StartCatch sets a
 * radius, Update catches friendly characters near the midpoint between the boss and the catch
 * transform while that radius is positive, and CatchDamage hurts the targets and releases them.
 * Each motion method picks the first or second variant of its motion by stance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Monster_2008 : BossMonster
{
	/// <summary>
	/// Mirrors attackMode for the AI graph; stays null until the AI controller exposes it, and
	/// Update keeps retrying until then.
	/// </summary>
	private AISystem.IntParameter attackModeParameter;
	private AISystem.IntParameter actionCountParametert;
	/// <summary>
	/// Grab radius already multiplied by the enemy scale; 0 means no grab is active and turns off
	/// the capture loop in Update.
	/// </summary>
	private float catcherRadius = 0.0f;
	
	private int attackMode = 0;
	
	/// <summary>
	/// Satellites launched for mode 0; OnModeChange releases and clears them every time, so at most
	/// three exist at once.
	/// </summary>
	private List<SatelliteBulletController> sateliteBullets = new List<SatelliteBulletController>();
	
	
	//----- method -----
	protected override void Awake()
	{
		base.Awake();
	}
	
	
	protected override void Start()
	{
		base.Start();

		EnemyAIController controller = this.controller as EnemyAIController;
		if(null != controller && null != controller.aiRuntimeController) {
			const string AttackModeParaName = "AttackMode";
			attackModeParameter = controller.aiRuntimeController.controller.GetParameter(AttackModeParaName) as AISystem.IntParameter;
			if(null != attackModeParameter) {
				attackModeParameter.Value = attackMode;
			}
			
			const string ActionCountParaName = "ActionCount";
			actionCountParametert = controller.aiRuntimeController.controller.GetParameter(ActionCountParaName) as AISystem.IntParameter;
			if(null != actionCountParametert) {
				actionCountParametert.Value = 0;
			}
		}
		
		// Runs the mode setup once at start, so mode 0 begins with its satellites and both
		// parameters reset.
		this.OnModeChange(attackMode);
	}
	
	
	protected override void Update()
	{
		base.Update();
		
		//---- effect attached motion is could not finish
		EnemyAIController controller = this.controller as EnemyAIController;
		// Retries only while attackModeParameter is still null; on the frame the lookup succeeds,
		// it also restores hit mode, drops any grab and returns the boss to idle.
		if(null != controller && null != controller.aiRuntimeController && null == attackModeParameter) {
			const string AttackModeParaName = "AttackMode";
			attackModeParameter = controller.aiRuntimeController.controller.GetParameter(AttackModeParaName) as AISystem.IntParameter;
			if(null != attackModeParameter) {
				attackModeParameter.Value = attackMode;
			}
			
			const string ActionCountParaName = "ActionCount";
			actionCountParametert = controller.aiRuntimeController.controller.GetParameter(ActionCountParaName) as AISystem.IntParameter;
			if(null != actionCountParametert) {
				actionCountParametert.Value = 0;
			}
			
			this.SetHitMode(true);
			this.ReleaseAllCatchCharacter(false);
			this.Idle();
		}
		
		
		if(0 < catcherRadius && null != CatchTransform) {
			// The capture centre is the midpoint, e.g. boss at (0,0,0) and catch transform at
			// (4,0,2) give (2,0,1).
			Vector3 pos = (myTransform.position + CatchTransform.position) * 0.5f;

			List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach(Character character in friends) {
				if(!character.IsOriginal && !character.IsStandalone)
					continue;
				// Skips characters already in CharacterStatePredation, so a held character is not
				// caught again each frame.
				if(character.StateContext.CurrentState is CharacterStatePredation)
					continue;

				Vector3 characterPos = character.GetCenterPosition();
				// Compares squared distances, e.g. a radius of 2 is tested against 4.
				if((characterPos - pos).sqrMagnitude < (catcherRadius * catcherRadius)) {
					CatchCharacter(character );
				}
			}
		}
	}
	
	
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		
		// Counts finished actions in the current stance; OnModeChange resets it to 0.
		if(null != actionCountParametert) {
			actionCountParametert.Value += 1;
		}
		
		SetHitMode(true);
	}
	
	
	/// <summary>
	/// Expects args[0] as the transform name string and args[1] as a float radius; other types
	/// throw InvalidCastException. Existing grabs are released first, and if the transform is
	/// missing, no grab starts.
	/// </summary>
	private void StartCatch(object[] args)
	{
		string targetTransformName = (string)args[0];
		float catchRadius = (float)args[1];
		
		ReleaseAllCatchCharacter(false);
		
		Transform startTransform = SearchTransform(targetTransformName);
		if(null == startTransform) {
			return;
		}
		
		SetCatchTransform(startTransform);
		// For example, scale 1.5 and radius 2 give a capture radius of 3.
		catcherRadius = stageEnemyData.param.scale * catchRadius;
	}
	
	
	private void EndCatch()
	{
		catcherRadius = 0.0f;
	}
	
	
	private void ReleaseChara()
	{
		EndCatch();
		ReleaseAllCatchCharacter(true);
	}
	
	
	/// <summary>
	/// Expects an int attack ID, a transform name and a float radius. Targets are every currently
	/// grabbed character plus any other character within the radius; if the transform is not found,
	/// nobody is hit, but the grab still ends.
	/// </summary>
	public void CatchDamage(object[] args)
	{
		int attackID = (int)args[0];
		string targetTransformName = (string)args[1];
		float catchRadius = (float)args[2];
		
		Transform startTransform = SearchTransform(targetTransformName);
		
		List<Character> targets = new List<Character>();
		if(null != startTransform) {
			Vector3 pos = (myTransform.position + startTransform.position) * 0.5f;
			Character[] catchers = GetCatchCharacters();
			List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach(Character character in friends) {
				if(!character.IsOriginal && !character.IsStandalone)
					continue;

				// Held characters are hit whatever their distance.
				if(catchers.Contains(character)) {
					targets.Add(character);
					continue;
				}

				Vector3 characterPos = character.GetCenterPosition();
				if((characterPos - pos).sqrMagnitude < (catchRadius * catchRadius)) {
					targets.Add(character);
				}
			}
		}
		
		// One box collision built from currentAttack and attackID is shared by all targets.
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackID, Vector3.zero, Vector3.one, string.Empty, 0.1f);
		foreach(Character target in targets) {
			target.BeHurt(target.GetWeakPointTransform(this).gameObject, ac);
		}

		ReleaseChara();
	}
	
	
	protected override void OnCatchCharacter(Character target)
	{
		base.OnCatchCharacter(target);
		// Zero scale hides the caught character's model while it is held.
		target.myTransform.localScale = Vector3.zero;
	}
	
	
	private SatelliteBulletController ShootSatelliteBullet(float rotateY)
	{
		BulletController bullet = Shoot(1, 49, 2f, 0.0f, string.Empty, Vector3.zero, false );
		// Only a SatelliteBulletController gets the start angle; any other result returns null and
		// is not tracked.
		SatelliteBulletController satellite = bullet as SatelliteBulletController;
		if(null != satellite) {
			satellite.DefaultAngle = rotateY;
		}
		
		return satellite;
	}
	
	
	/// <summary>
	/// Mode 0 starts with ChargeAction and any other mode with deefenceAction; asking for the
	/// current mode does nothing.
	/// </summary>
	public void ModeChange(int mode)
	{
		const string ChargeAction = "act_12008035";
		const string deefenceAction = "act_12008005";
		
		string startAction = string.Empty;
		if(0 == mode) {
			startAction = ChargeAction;
		}
		else {
			startAction = deefenceAction;
		}
		
		if(attackMode != mode) {
			MonsterStateModeChange newState = new MonsterStateModeChange(this);
			newState.Setup(mode, startAction, 0.0f);
			this.StateContext.SetState(newState, true);
		}
	}
	
	
	public override void OnModeChange(int id)
	{
		//---- 衛星の解放
		foreach(var satellite in sateliteBullets) {
			satellite.Release();
		}
		sateliteBullets.Clear();
		
		// Only mode 0 sets currentAttack to entry 12008003 and launches satellites at 0, 120 and
		// 240 degrees; other modes are left with none.
		if(0 == id) {
			currentAttack = AttackTable.Datas[12008003];

			var satellite = ShootSatelliteBullet(0.0f);
			if(null != satellite) {
				sateliteBullets.Add(satellite);
			}
			
			satellite = ShootSatelliteBullet(120.0f);
			if(null != satellite) {
				sateliteBullets.Add(satellite);
			}
			
			satellite = ShootSatelliteBullet(240.0f);
			if(null != satellite) {
				sateliteBullets.Add(satellite);
			}
		}
		
		
		attackMode = id;
		if(null != attackModeParameter) {
			attackModeParameter.Value = attackMode;
		}
		
		if(null != actionCountParametert) {
			actionCountParametert.Value = 0;
		}
	}
	
	
	public override void PlayMotionIdle()
	{
		base.PlayMotionIdle();

		currentAnimationName = GetMotionName((0==attackMode) ? MotionType.IDLE : MotionType.IDLE2);
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	
	public override void PlayMotionWalk()
	{
		base.PlayMotionWalk();
		
		string motionName = GetMotionName((0==attackMode) ? MotionType.WALK : MotionType.WALK2);
		// The walk is switched only if the clip exists; otherwise the current animation keeps
		// playing.
		if(null != animation.GetClip(motionName)) {
			currentAnimationName = motionName;
			Motion.CrossFade(animation, currentAnimationName);
		}
	}
	
	
	public override void PlayMotionDamage()
	{
		base.PlayMotionDamage();
		
		currentAnimationName = GetMotionName((0==attackMode) ? MotionType.DAMAGE : MotionType.DAMAGE2);
		animation.CrossFade(currentAnimationName);
	}
	
	
	public override void PlayMotionIdleStun()
	{
		base.PlayMotionIdleStun();

		currentAnimationName = GetMotionName((0==attackMode) ? MotionType.IDLE_STUN : MotionType.IDLE_STUN2);
		Motion.CrossFade(animation, currentAnimationName);
	}
	
	
	public override void PlayMotionDie()
	{
		// Unlike the other motion methods, this does not call the base version.
		currentAnimationName = GetMotionName((0==attackMode) ? MotionType.DEAD : MotionType.DEAD2);
		Motion.CrossFade(animation, currentAnimationName);
	}
	
}

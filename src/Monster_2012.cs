/*
 * Drives a leaping, fire-breathing, grabbing boss and the minions it summons. Each frame, Update
 * first acquires the AI runtime controller if it is missing, then runs the grab check and the
 * summon bookkeeping. Summon bookkeeping keeps the AI's PopCount and IsValidPop parameters
 * current. StartCatch and EndCatch open and close a grab window through catcherRadius.
 * CreateFireBreath and the erase paths share fireBreathArea, whose null state ends the repeating
 * FireDamage coroutine. PopEnemy spawns copies of a stage enemy entry, places them near the boss,
 * broadcasts their positions in co-op, and restarts the 30-second summon cooldown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using AISystem;

/// <summary>
/// Monster_2012
/// </summary>
public class Monster_2012 : BossMonster
{
	/// <summary>
	/// Stateç³»ID
	/// </summary>
	public enum StateID
	{
		/// <summary>
		/// Numbering starts at 31, so IdleTired is 32 and Max is 33.
		/// </summary>
		SideJump = 31,
		IdleTired,
		Max,
	}

	/// <summary>
	/// Summon cooldown in seconds, counted down by UpdatePopMonster with TimeManager's DeltaTime3D.
	/// </summary>
	private const float WaitPopMonsterTime = 30.0f;

	/// <summary>
	/// Stage enemy entry copied when summoning; it stays null if Start finds no match, which
	/// disables both PopEnemy and the PopCount update.
	/// </summary>
	private InGameManager.Enemy popMonsterData = null;
	/// <summary>
	/// Index 0 and 1 place the first and second spawned minion; further minions keep their spawn
	/// position.
	/// </summary>
	private Transform[] popPosTransform = new Transform[2];
	private float popMonsterTimer = 0f;

	/// <summary>
	/// The active breath area; null means no breath, and FireDamage stops repeating once it sees
	/// null.
	/// </summary>
	private AngleArea fireBreathArea = null;
	/// <summary>
	/// Grab radius; zero or below disables UpdateCatch, so EndCatch closes the grab window by
	/// zeroing it.
	/// </summary>
	private float catcherRadius = 0f;

	private AIRuntimeController aiRuntimeController = null;
	private IntParameter popCountParameter = null;
	private BoolParameter isValidPopParameter = null;

	/// <summary>
	/// 影設定
	/// </summary>
	protected override void SetupShadow()
	{
		// Shadow transforms are searched only while the list is empty, so repeated setups reuse
		// the first result.
		if (shadows.Count == 0) {
			string[] transformNames = {
				"Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head"
			};
			SearchShadows (transformNames, myTransform, ref shadows);
		}
		base.SetupShadow (0.75f);
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake() 
	{
		base.Awake ();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start ();

		popPosTransform[0] = StageObject.FindTransformInChildren (myTransform, "Summon_L_pos");
		popPosTransform[1] = StageObject.FindTransformInChildren (myTransform, "Summon_R_pos");

		// The summon entry must share the boss's group, have val1 one greater than the boss's, and
		// have appear equal to 6.
		if (Singleton<InGameManager>.I.stages.ContainsKey (Singleton<InGameManager>.I.currentStageId)) {
			InGameManager.Stage stage = Singleton<InGameManager>.I.stages [Singleton<InGameManager>.I.currentStageId];
			if (stage != null) {
				popMonsterData = stage.enemies.Find (delegate(InGameManager.Enemy o) {
					return (o.data.group == stageEnemyData.data.group &&
						o.data.val1 == stageEnemyData.data.val1 + 1 &&
							o.data.appear == 6);
				});
			}
		}

		// The AI controller may not exist yet; Update repeats this lookup until it succeeds.
		if (null != controller as EnemyAIController) {
			EnemyAIController ctrl = controller as EnemyAIController;
			aiRuntimeController = ctrl.aiRuntimeController;
			if (null != aiRuntimeController) {
				popCountParameter = aiRuntimeController.controller.GetParameter("PopCount") as IntParameter;
				if (null != popCountParameter) {
					// Parameters start at zero and false, so the AI will not summon until
					// UpdatePopMonster raises IsValidPop.
					popCountParameter.Value = 0;
				}

				isValidPopParameter = aiRuntimeController.controller.GetParameter("IsValidPop") as BoolParameter;
				if (null != isValidPopParameter) {
					isValidPopParameter.Value = false;
				}
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update ();

		// Retries the lookup Start may have missed; on success it also drops any grab, shows the
		// model, enables hits and idles, so the AI starts from a known state.
		if (null == aiRuntimeController) {
			if (null != controller as EnemyAIController) {
				EnemyAIController ctrl = controller as EnemyAIController;
				aiRuntimeController = ctrl.aiRuntimeController;
				if (null != aiRuntimeController) {
					popCountParameter = aiRuntimeController.controller.GetParameter("PopCount") as IntParameter;
					if (null != popCountParameter) {
						popCountParameter.Value = 0;
					}

					isValidPopParameter = aiRuntimeController.controller.GetParameter("IsValidPop") as BoolParameter;
					if (null != isValidPopParameter) {
						isValidPopParameter.Value = false;
					}

					ReleaseAllCatchCharacter (false);
					SetShowRender (true);
					SetHitMode (true);
					Idle (false);
				}
			}
		}

		UpdateCatch ();
		UpdatePopMonster ();
	}

	/// <summary>
	/// キャッチ処理
	/// </summary>
	protected void UpdateCatch()
	{
		// Grabbing only happens between StartCatch and EndCatch, and only while a catch transform
		// is set.
		if (0.0f >= catcherRadius || null == CatchTransform) {
			return;
		}

		Character[] charas = GetCatchCharacters ();
		if (null == charas) {
			return;
		}
		// Nobody new is grabbed while someone is already held.
		if (0 < charas.Length) {
			return;
		}

		List<Character> allFriends = Singleton<CharacterManager>.I.SearchValidFriends ();
		foreach (Character it in allFriends) {
			// Characters that are neither original nor standalone are skipped, as are those
			// already in a predation state.
			if (!it.IsOriginal && !it.IsStandalone) {
				continue;
			}
			if (it.StateContext.CurrentState as CharacterStatePredation != null) {
				continue;
			}
			// Squared distances avoid a square root; radius 1.5 grabs within a squared distance of
			// 2.25.
			if ((it.GetCenterPosition () - CatchTransform.position).sqrMagnitude < catcherRadius * catcherRadius) {
				// Stops at the first successful catch, so at most one character is grabbed per
				// frame.
				if (CatchCharacter (it)) {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Pop Monster
	/// </summary>
	private void UpdatePopMonster()
	{
		if (null != popMonsterData && null != popCountParameter) {
			// Counts live enemies matching the summon entry each frame and publishes the number to
			// the AI as PopCount.
			List<Character> characterList = Singleton<CharacterManager>.I.GetEnemies ().FindAll (delegate(Character o) {
				return (o.stageEnemyData.data.group == popMonsterData.data.group &&
				        o.stageEnemyData.data.val1 == popMonsterData.data.val1 &&
				        o.stageEnemyData.data.appear == popMonsterData.data.appear);
			});
			popCountParameter.Value = characterList.Count;
		}

		if (null != isValidPopParameter) {
			// While the cooldown runs, IsValidPop is false. After PopEnemy sets it to 30, it
			// clamps at 0, and the next frame sets the flag true.
			if (0.0f < popMonsterTimer) {
				isValidPopParameter.Value = false;
				popMonsterTimer -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0.0f >= popMonsterTimer) {
					popMonsterTimer = 0.0f;
				}
			}
			else {
				isValidPopParameter.Value = true;
			}
		}
	}

	/// <summary>
	/// Erase FireBresth Area
	/// </summary>
	/// <param name="time">Time.</param>
	public void ErasefireBreathArea(float time)
	{
		// Nulling the field also ends the FireDamage loop at its next check.
		if (fireBreathArea != null) {
			EraseAngleArea (fireBreathArea, time);
			fireBreathArea = null;
		}
	}

	#region State
	/// <summary>
	/// Return to creature tired
	/// </summary>
	/// <param name="time">Time.</param>
	protected void IdleTired(float time)
	{
		JaggerStateIdleTired state = new JaggerStateIdleTired (this);
		// The elapsed time is set before the state is entered, so the state starts with that time
		// already counted.
		state.elapsedTime = time;
		StateContext.SetState (state);
	}

	// 移動
	/// <summary>
	/// Is Enable jump to dir
	/// </summary>
	/// <param name="dir">Dir.</param>
	public bool IsEnableJump(JaggerStateJump.TargetDirection dir, out Vector3 targetPosition)
	{
		bool isRight = false;
		targetPosition = Vector3.zero;

		switch (dir) {
		case JaggerStateJump.TargetDirection.Front:
			if (TargetObject != null) 
			{
				// Front lands 8 units from the target's weak point on the boss's side, flattened.
				// With the boss at (10,0,0) and the weak point at the origin, this gives (8,0,0).
				Vector3 normal = myTransform.position - TargetObject.GetWeakPointTransform (null).position;
				normal.y = 0;
				targetPosition = TargetObject.GetWeakPointTransform (null).position + (normal.normalized * 8.0f);
				isRight = true;
			}
			break;

		case JaggerStateJump.TargetDirection.Back:
			if (TargetObject != null)
			{
				// Back lands 6 units from the boss, directly away from the target; the same
				// example gives (16,0,0).
				Vector3 normal = TargetObject.GetWeakPointTransform (null).position - myTransform.position;
				normal.y = 0;
				targetPosition = myTransform.position + (normal.normalized * -6.0f);
				isRight = true;
			}
			break;

		case JaggerStateJump.TargetDirection.Left:
			if (TargetObject != null) 
			{
				Vector3 normal = myTransform.position - TargetObject.GetWeakPointTransform (null).position;
				// The flip sides land 2 units from the weak point, rotated a quarter turn about
				// the up axis; the example gives (0,0,-2) for Left and (0,0,2) for Right. Unlike
				// Front and Back, y is not flattened here.
				targetPosition = TargetObject.GetWeakPointTransform (null).position + (Quaternion.AngleAxis (90.0f, Vector3.up) * normal.normalized * 2.0f);
				isRight = true;
			}
			break;

		case JaggerStateJump.TargetDirection.Right:
			if (TargetObject != null) 
			{
				Vector3 normal = myTransform.position - TargetObject.GetWeakPointTransform (null).position;
				targetPosition = TargetObject.GetWeakPointTransform (null).position + (Quaternion.AngleAxis (-90.0f, Vector3.up) * normal.normalized * 2.0f);
				isRight = true;
			}
			break;
		}

		if (!isRight) {
			return false;
		}

		// The jump is allowed only if a horizontal ray from the boss's centre to the target point
		// hits nothing on any layer.
		Vector3 version = targetPosition - GetCenterPosition ();
		version.y = 0;

		Ray shieldRay = new Ray (GetCenterPosition (), version.normalized);
		if (!Physics.Raycast (shieldRay, version.magnitude)) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// ジャンプ
	/// </summary>
	public void Jump()
	{
		JaggerStateJump.TargetDirection[][] DirList = 
		{
			new JaggerStateJump.TargetDirection[]{ JaggerStateJump.TargetDirection.Right, JaggerStateJump.TargetDirection.Left },
			new JaggerStateJump.TargetDirection[]{ JaggerStateJump.TargetDirection.Left, JaggerStateJump.TargetDirection.Right }
		};

		// Random.Range with ints excludes its upper bound, so this picks 0 or 1. That sets whether
		// Right or Left is tried first.
		JaggerStateJump.TargetDirection[] dirs = DirList[ UnityEngine.Random.Range(0,2) ];

		Vector3 targetPosition = Vector3.zero;
		bool lookFront = true;
		bool isEnableJump = false;

		// Tries both flips, then falls back to Back; only Back lands facing away. If all three are
		// blocked, no state change occurs.
		if (IsEnableJump (dirs [0], out targetPosition)) {
			lookFront = true;
			isEnableJump = true;
		} else if (IsEnableJump (dirs [1], out targetPosition)) {
			lookFront = true;
			isEnableJump = true;
		} else if (IsEnableJump (JaggerStateJump.TargetDirection.Back, out targetPosition)) {
			lookFront = false;
			isEnableJump = true;
		}

		if (isEnableJump) {
			JaggerStateJump state = new JaggerStateJump (this);
			state.Setup (targetPosition, lookFront);
			state.animationName = "anm_12012005";

			StateContext.SetState (state);
		}
	}

	/// <summary>
	/// バックジャンプ
	/// </summary>
	private void BackJump()
	{
		JaggerStateJump state = new JaggerStateJump (this);

		Vector3 targetPosition;
		// Unlike Jump, the jump is set up whatever IsEnableJump returns.
		IsEnableJump (JaggerStateJump.TargetDirection.Back, out targetPosition);

		state.Setup (targetPosition, false);
		state.animationName = "anm_12012005";

		StateContext.SetState (state);
	}

	/// <summary>
	/// 撹乱ダッシュ
	/// </summary>
	private void DisturbanceDash()
	{
		if (TargetObject == null) {
			Idle (false);
			return;
		}

		// The forward vector points away from the target, so the dash zigzags outward.
		Vector3 forward = myTransform.position - TargetObject.myTransform.position;
		forward.y = 0;
		forward.Normalize ();

		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths (this);

		if (UnityEngine.Random.Range (0, 2) == 0)
		{
			// Three legs turned +30, -60 and +60 degrees from forward with lengths 2, 4 and 2.
			// With forward (0,0,1) the legs are about (1,0,1.73), (-3.46,0,2) and (1.73,0,1),
			// ending about (-0.73,0,4.73) from the start. Each leg starts where the previous one
			// was clamped.
			Vector3 pos_0 = ClumpMovePos (myTransform.position, myTransform.position + Quaternion.Euler (0.0f, 30.0f, 0.0f) * forward * 2);
			state.paths.Add (pos_0);
			Vector3 pos_1 = ClumpMovePos (pos_0, pos_0 + Quaternion.Euler (0.0f, 300.0f, 0.0f) * forward * 4);
			state.paths.Add (pos_1);
			Vector3 pos_2 = ClumpMovePos (pos_1, pos_1 + Quaternion.Euler (0.0f, 60.0f, 0.0f) * forward * 2);
			state.paths.Add (pos_2);
		} 
		else 
		{
			// Mirror image of the other branch: -30, +60, -60 degrees.
			Vector3 pos_0 = ClumpMovePos (myTransform.position, myTransform.position + Quaternion.Euler (0.0f, 330.0f, 0.0f) * forward * 2);
			state.paths.Add (pos_0);
			Vector3 pos_1 = ClumpMovePos (pos_0, pos_0 + Quaternion.Euler (0.0f, 60.0f, 0.0f) * forward * 4);
			state.paths.Add (pos_1);
			Vector3 pos_2 = ClumpMovePos (pos_1, pos_1 + Quaternion.Euler (0.0f, 300.0f, 0.0f) * forward * 2);
			state.paths.Add (pos_2);
		}


		StateContext.SetState (state);
	}

	/// <summary>
	/// Clump move position
	/// </summary>
	/// <returns>The move position.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	private Vector3 ClumpMovePos(Vector3 start, Vector3 end)
	{
		Vector3 normal = end - start;
		Ray ray = new Ray (start, normal);
		RaycastHit hit = new RaycastHit ();

		// The ray uses every layer, so a blocked leg ends exactly on the first surface hit.
		if (Physics.Raycast (ray, out hit, normal.magnitude)) {
			return hit.point;
		}

		return end;
	}
	#endregion
	#region 攻撃

	/// <summary>
	/// Create the fire breath.
	/// </summary>
	/// <param name="args">Arguments.</param>
	private void CreateFireBreath(object[] args)
	{
		// Unboxing casts need exact types: args[0] a bool, args[1] to args[3] floats, args[4] an
		// int and args[5] a float; a boxed double would throw. When erasing, args[3] is the fade
		// time.
		bool create = (bool)args [0];
		if (create) {
			fireBreathArea = CreateAngleArea (
				                (float)args [1], 
				                (float)args [2], 
				                (float)args [3], 
				                Color.red
			                );

			// The first hit lands after half of args[5] seconds.
			StartCoroutine (FireDamage ((int)args [4], (float)args [5]));
		} else {
			if (fireBreathArea != null) {
				EraseAngleArea (fireBreathArea, (float)args [3]);
				fireBreathArea = null;
			}
		}
	}

	/// <summary>
	/// Fires the damage.
	/// </summary>
	/// <returns>The damage.</returns>
	/// <param name="attackID">Attack I.</param>
	/// <param name="spaceTime">Space time.</param>
	private IEnumerator FireDamage(int attackID, float spaceTime)
	{
		// With spaceTime 1.0, hits land at 0.5, 1.5, 2.5 seconds and so on, until fireBreathArea
		// is null or another area at a check.
		AngleArea area = fireBreathArea;
		yield return new WaitForSeconds (spaceTime * 0.5f);

		if (fireBreathArea != null && fireBreathArea == area) {
			List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			List<StageObject> objs = fireBreathArea.GetStageObjectsInside(fireBreathArea.FilterOtherTeamId);

			// The hit is built on a collision component added to the area's object, using the
			// current attack's hit data for attackID when an attack is active.
			AttackCollision ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker (this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1.0f, AttackValue, Hit);
			if (currentAttack != null)
			{
				ac.hit = currentAttack.hitDatas [attackID];
			}

			foreach (Character chara in charas) {
				chara.BeHurt (chara.gameObject, ac);
			}

			foreach (StageObject obj in objs) {
				// Stage objects get damage computed against their own defence instead of BeHurt.
				DamageData damageData = ac.CreateDamageData(obj.defence, false);
				obj.Damage(damageData);
			}

			yield return new WaitForSeconds (spaceTime * 0.5f);

			// Repeats by starting a new coroutine rather than looping, after the second
			// half-interval wait.
			if (fireBreathArea != null && fireBreathArea == area) {
				StartCoroutine (FireDamage (attackID, spaceTime));
			}
		}
	}
	#endregion

	/// <summary>
	/// Raises the complete dead event.
	/// </summary>
	public override void OnCompleteDead()
	{
		base.OnCompleteDead ();

		if (fireBreathArea != null) {
			// Removes any breath left when the boss dies, fading over 0.25 seconds.
			EraseAngleArea (fireBreathArea, 0.25f);
			fireBreathArea = null;
		}
	}

	/// <summary>
	/// Gets the run speed.
	/// </summary>
	/// <returns>The run speed.</returns>
	public override float GetRunSpeed()
	{
		// With a coefficient of 0.5, this gives 2.0.
		return 4.0f * MoveSpeedCoefficient;		
	}
	
	/// <summary>
	/// Sets the state caution idle.
	/// </summary>
	private void SetStateCautionIdle()
	{
		StateContext.SetState( new MonsterStateCautionIdle( this, 1.5f, 2.0f, 1.0f, true ) );
	}

	/// <summary>
	/// Plays the walk stealthily.
	/// </summary>
	/// <param name="isRight">If set to true is right.</param>
	public override void PlayWalkStealthily(bool isRight)
	{
		base.PlayWalkStealthily (isRight);

		string anim = isRight ? "anm_12012012_right" : "anm_12012012_left";
		// The crossfade only happens if the clip exists; otherwise only the base behaviour runs.
		if (null != animation.GetClip (anim)) {
			currentAnimationName = anim;
			Motion.CrossFade (animation, currentAnimationName, -1f);
		}
	}

	/// <summary>
	/// Raises the action end event.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);

		// Ending any action also removes the breath area at once.
		ErasefireBreathArea (0f);
	}

	/// <summary>
	/// Raises the action end after event.
	/// </summary>
	/// <param name="state">State.</param>
	public override void OnActionEndAfter(IState state)
	{
		// Effects are destroyed only while an action is still running and the state is a
		// CharacterStateAction.
		if (IsActingAction ()) {
			CharacterStateAction stAction = state as CharacterStateAction;
			if (stAction != null) {
				stAction.DestroyAllEffects ();
			}
		}
	}

	/// <summary>
	/// Start the catch.
	/// </summary>
	/// <param name="args">Arguments.</param>
	private void StartCatch(object[] args)
	{
		string pos = (string)args [0];
		float radius = (float)args [1];

		// Any held character is released before the new grab point is set.
		ReleaseAllCatchCharacter (false);
		Transform tr = SearchTransform(pos);
		if (null == tr) {
			return;
		}
		SetCatchTransform (tr);
		float scale = 1f;
		if (null != stageEnemyData) {
			scale = stageEnemyData.param.scale;
		}
		// The radius scales with the enemy's stage scale; radius 2 at scale 1.2 gives 2.4.
		catcherRadius = scale * radius;
	}

	/// <summary>
	/// End the catch.
	/// </summary>
	private void EndCatch()
	{
		catcherRadius = 0f;
	}

	/// <summary>
	/// Release the chara.
	/// </summary>
	private void ReleaseChara()
	{
		EndCatch ();
		ReleaseAllCatchCharacter (true);
	}

	/// <summary>
	/// Catch the damage.
	/// </summary>
	/// <param name="attackId">Attack identifier.</param>
	public void CatchDamage(int attackId)
	{
		Character[] charas = GetCatchCharacters ();
		if (null != charas) {
			// One box collision built from the current attack and attackId is shared by every held
			// character, each hurt at its weak point.
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision (
									(StageObject)this,
									this.gameObject,
									currentAttack, 
				                attackId,
									Vector3.zero, Vector3.one, string.Empty, 
				                0.1f
								);
			foreach (Character ch in charas) {
				ch.BeHurt (ch.GetWeakPointTransform (this).gameObject, ac);
			}
		}
	}

	/// <summary>
	/// Releases the catch.
	/// </summary>
	/// <param name="attackId">Attack identifier.</param>
	private void CatchRelease(int attackId)
	{
		// Damage is dealt first, then the grab window closes and characters are released with
		// true.
		CatchDamage (attackId);
		ReleaseChara ();
	}

	private void PopEnemy(int count)
	{
		if (null == popMonsterData) {
			return;
		}

		// Offline play or the co-op room owner spawns; other clients receive positions through the
		// broadcast below.
		bool isCoop = Singleton<CoopManager>.IsValid () && Singleton<CoopManager>.I.IsCoop;
		bool isServer = isCoop && Singleton<CoopManager>.I.IsRoomOwner ();
		if (isCoop && !isServer) {
			return;
		}

		InGameManager.Enemy currentEnemyData = baseData as InGameManager.Enemy;
		if (null == currentEnemyData) {
			return;
		}
		QuestGenerateModel.Stage.Enemy currentEnemy = currentEnemyData.data;
		if (null == currentEnemy) {
			return;
		}

		EnemySpawnPoint popPoint = Singleton<StageManager>.I.GetEnemySpawnPoint (currentEnemy.spawnId);
		
		if (null == popPoint) {
			return;
		}
		
		// Keyed by the summon entry's spawnId, so every copy goes into one SpawnEnemies call.
		Dictionary<int, List<InGameManager.Enemy>> spawnParameters = new Dictionary<int, List<InGameManager.Enemy>>();
		if (!spawnParameters.ContainsKey (popMonsterData.data.spawnId)) {
			spawnParameters.Add (popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}

		for (int cnt = 0; cnt < count; cnt++) {
			InGameManager.Enemy setupEnemy = new InGameManager.Enemy (popMonsterData.param, popMonsterData.data);
			// Each copy is marked isItemDroped = true.
			setupEnemy.isItemDroped = true;
			
			spawnParameters [setupEnemy.data.spawnId].Add (setupEnemy);
		}
		
		foreach (KeyValuePair<int, List<InGameManager.Enemy>> spawnParam in spawnParameters) {
			int[] spawnedCharaObjIds = Singleton<StageManager>.I.SpawnEnemies (spawnParam, false);
			if (null == spawnedCharaObjIds) {
				continue;
			}
			// Select's index overload pairs each spawned id with its position in the returned
			// array; that position picks the summon transform.
			IEnumerable<WithIndex<int, int>> ids = spawnedCharaObjIds.Select( (System.Func<int, int, WithIndex<int, int>>)((v, i) => new WithIndex<int,int>(v,i)) );
			foreach (WithIndex<int,int> id in ids) {
				Character chara = Singleton<StageManager>.I.GetStageObject (id.v) as Character;
				if (null == chara) {
					continue;
				}
				
				if (null != TargetObject) {
					chara.AddHate (TargetObject, 0f, 1f);
				}

				if (popPosTransform.Length <= id.i) {
					continue;
				}
				
				Vector3 pos = popPosTransform [id.i].position;

				if (null != chara.characterController) {
					int mask = 0;
					// The & 0x1F keeps each shift within 0 to 31; an unknown layer name gives -1,
					// which sets bit 31.
					mask |= 1 << (LayerMask.NameToLayer ("Stage") & 0x1F);
					mask |= 1 << (LayerMask.NameToLayer ("StageAction") & 0x1F);
					mask |= 1 << (LayerMask.NameToLayer ("StageObject") & 0x1F);
					mask |= 1 << (LayerMask.NameToLayer ("BreakableStageObject") & 0x1F);
					mask |= 1 << (LayerMask.NameToLayer ("StageCharaHit") & 0x1F);
					mask |= 1 << (LayerMask.NameToLayer ("HitStageOnly") & 0x1F);

					Vector3 normal = (pos - myTransform.position);
					Ray shieldRay = new Ray (myTransform.position, normal);
					RaycastHit hit = new RaycastHit ();
					// If stage geometry lies between the boss and the minion's point, the minion
					// is placed at the hit point. It is pulled back toward the boss by four
					// controller radii, so a radius of 0.5 gives 2 units, and y is kept at 0 or
					// above.
					if (Physics.Raycast (shieldRay, out hit, normal.magnitude, mask)) {
						Vector3 targetPosition = hit.point + ((normal * -1.0f).normalized * (chara.characterController.radius * 4.0f));
						if (0.0f > targetPosition.y) {
							targetPosition.y = 0;
						}
						pos = targetPosition;
					}

				}
				
				{
					int mask = 0;
					mask |= 1 << (LayerMask.NameToLayer ("Stage") & 0x1F);
					mask |= 1 << (LayerMask.NameToLayer ("StageCharaHit") & 0x1F);
					// The point needs stage below it and stage in all four horizontal directions;
					// otherwise the minion is put at the boss's position.
					if( !Physics.Raycast(new Ray(pos, Vector3.down), float.PositiveInfinity, mask) ) {
						pos = myTransform.position;
					}
					else if( !(Physics.Raycast(new Ray(pos, Vector3.forward), float.PositiveInfinity, mask) &&
					         Physics.Raycast(new Ray(pos, Vector3.back), float.PositiveInfinity, mask) &&
					           Physics.Raycast(new Ray(pos, Vector3.right), float.PositiveInfinity, mask) &&
					           Physics.Raycast(new Ray(pos, Vector3.left), float.PositiveInfinity, mask)) ) {
						pos = myTransform.position;
					}
				}
				
				chara.myTransform.position = pos;
				chara.myTransform.rotation = myTransform.rotation;

				// Only the owner broadcasts position, yaw and object id, so clients see the same
				// placement.
				if (isServer) {
					Coop_Model_Position packet = new Coop_Model_Position ();

					packet.position = chara.myTransform.position;
					packet.direction = chara.myTransform.rotation.eulerAngles.y;
					packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId (chara);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast( packet );
				}
			}
		}

		// The cooldown is restarted after every summon that gets past the early returns, even if
		// SpawnEnemies returned nothing.
		popMonsterTimer = WaitPopMonsterTime;
	}
}

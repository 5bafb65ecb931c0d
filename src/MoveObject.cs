/*
 * Runs a pushable block as a four-state machine. While an eligible player's pusher collider stays
 * in its trigger and the player faces the block from one side, it shows an arrow effect and
 * becomes attackable. A normal attack from that player with a clear path moves it moveDist along
 * moveDir using iTween. It then returns to Idle and refreshes its A* obstacles. The position is
 * kept in the shared MoveObjectData. In coop the room owner performs the move, while mirrors enter
 * Wait. Wait carries the sender's position and direction, and the receiving owner checks them in
 * PositionCheck.
 */
using System.Collections.Generic;

using UnityEngine;

public class MoveObject : PlacementObject
{
	public enum StateID
	{
		Idle = 3,
		Wait = 4,
		Moving = 5,
		Reset = 6,

		Max,
	}

	public class MoveObjectStateIdle : PlacementObject.PlacementObjectStateIdle
	{
		public override int GetID() { return (int)StateID.Idle; }

		public MoveObjectStateIdle(MoveObject mo) : base(mo) { }
	}

	/// <summary>
	/// Snapshot of the sender's position and direction. On entry it applies the direction and
	/// leaves the decision to PositionCheck.
	/// </summary>
	public class MoveObjectStateWait : PlacementObject.PlacementObjectStateIdle
	{
		public Vector3 CurrentPos;
		public Vector3 MoveDir;

		public override int GetID() { return (int)StateID.Wait; }

		public MoveObjectStateWait(MoveObject mo) : base(mo) { }

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);

			var moverObject = this.owner as MoveObject;
			moverObject.moveDir = MoveDir;

			moverObject.PositionCheck(CurrentPos);
		}
	}

	/// <summary>
	/// Carries the push direction so that a state received over coop moves the block the same way.
	/// </summary>
	public class MoveObjectStateMove : PlacementObject.PlacementObjectStateIdle
	{
		public Vector3 MoveDir;

		public override int GetID() { return (int)StateID.Moving; }

		public MoveObjectStateMove(MoveObject mo) : base(mo) { }

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);

			var moverObject = this.owner as MoveObject;
			moverObject.moveDir = MoveDir;

			moverObject.Move();
		}
	}

	public class MoveObjectStateReset : PlacementObject.PlacementObjectStateIdle
	{
		public override int GetID() { return (int)StateID.Reset; }

		public MoveObjectStateReset(MoveObject mo) : base(mo) { }

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);

			var moverObject = this.owner as MoveObject;
			moverObject.ResetPosition();
		}
	}

	private StateID currentStateId = StateID.Idle;

	/// <summary>
	/// Taken from generateData atk and truncated to a whole number; it is 1 when there is no
	/// generate data.
	/// </summary>
	private float moveDist;

	private EffectController ableMoveEffect;

	private Animator animator;

	public Vector3 moveDir;

	private List<DynamicGridObstacle> dgos = new List<DynamicGridObstacle>();

	private InGameManager.MoveObjectData moveObjectData { get { return (this.baseData as InGameManager.MoveObjectData); } }

	/// <summary>
	/// DefaultPos is the map placement. CurrentPos is the position stored in the quest data, and
	/// Move updates it before the tween runs.
	/// </summary>
	public Vector3 DefaultPos
	{
		get
		{
			var data = moveObjectData;
			return data.mapData.position;
		}
	}

	public Vector3 CurrentPos
	{
		get
		{
			var data = moveObjectData;
			return data.currentPosition;
		}

		set
		{
			var data = moveObjectData;
			data.currentPosition = value;
		}
	}

	/// <summary>
	/// Wait can only be entered from Idle, and Moving is not re-entered while moving, so hits
	/// during a tween are ignored. Idle and Reset always apply.
	/// </summary>
	private void ChangeState(StateID nextStateId)
	{
		switch (nextStateId)
		{
		case StateID.Idle:
			{
				var state = new MoveObjectStateIdle(this);
				StateContext.SetState(state);
				currentStateId = nextStateId;
				break;
			}
		case StateID.Wait:
			{
				if (currentStateId != StateID.Idle) {
					return;
				}

				var state = new MoveObjectStateWait(this);
				state.CurrentPos = CurrentPos;
				state.MoveDir = moveDir;
				StateContext.SetState(state);
				currentStateId = nextStateId;
				break;
			}
		case StateID.Moving:
			{
				if (currentStateId == StateID.Moving) {
					return;
				}

				var state = new MoveObjectStateMove(this);
				state.MoveDir = moveDir;
				StateContext.SetState(state);
				currentStateId = nextStateId;
				break;
			}
		case StateID.Reset:
			{
				var state = new MoveObjectStateReset(this);
				StateContext.SetState(state);
				currentStateId = nextStateId;
				break;
			}
		default: break;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		StateContext = new MoveObjectStateContext();
		animator = GetComponent<Animator>();
	}
	
	/// <summary>
	/// Hp and MaxHp are set to int.MaxValue.
	/// </summary>
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		MaxHp = Hp = int.MaxValue;

		if (moveObjectData.generateData == null)
		{
			moveDist = 1f;
		}
		else
		{
			moveDist = moveObjectData.generateData.atk;
		}

		// A block that has already moved is placed at its stored position. Otherwise the stored
		// position is reset to the map default.
		if (moveObjectData.isMove)
		{
			gameObject.transform.position = CurrentPos;
		}
		else
		{
			CurrentPos = DefaultPos;
		}
	}

	/// <summary>
	/// Adds a DynamicGridObstacle to every solid child collider that lacks one. Trigger colliders
	/// are skipped. Start calls this before its own loop, so that loop finds every obstacle.
	/// </summary>
	public void SetupDynamicGridObstacle()
	{
		foreach (var collider in GetComponentsInChildren<Collider>())
		{
			if (collider.isTrigger)
			{
				continue;
			}

			DynamicGridObstacle dgo = collider.gameObject.GetComponent<DynamicGridObstacle>();
			if (dgo == null)
			{
				collider.gameObject.AddComponent<DynamicGridObstacle>();
			}
		}
	}

	protected override void Start()
	{
		SetupDynamicGridObstacle();
		base.Start();
		// In coop the room owner becomes ORIGINAL and everyone else MIRROR. Outside coop the mode
		// stays as the base left it.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			if (Singleton<CoopManager>.I.IsRoomOwner()) {
				CoopMode = CoopModeType.ORIGINAL;
			} else {
				CoopMode = CoopModeType.MIRROR;
			}
		}

		foreach (var collider in GetComponentsInChildren<Collider>())
		{
			DynamicGridObstacle dgo = collider.gameObject.GetComponent<DynamicGridObstacle>();
			if (dgo == null)
			{
				continue;
			}

			dgo.updateError = 0.01F;
			dgos.Add(dgo);
		}
	}

	/// <summary>
	/// Only a hit that passes MoveCheck gets the base reaction. Outside coop the block moves at
	/// once. In coop, the original or standalone copy moves unless the original is already in Wait,
	/// and a mirror enters Wait instead. The arrow is removed in every accepted case.
	/// </summary>
	protected override void HitReaction(Collider collider)
	{
		if (MoveCheck(collider)) {
			base.HitReaction(collider);

			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
				if ((CoopMode == CoopModeType.ORIGINAL) || (CoopMode == CoopModeType.STANDALONE)) {
					if ((currentStateId == StateID.Wait) && (CoopMode == CoopModeType.ORIGINAL)) {
						return;
					} 
					ChangeState(StateID.Moving);
				} else {
					ChangeState(StateID.Wait);
				}
			} else {
				ChangeState(StateID.Moving);

			}
			DestroyAbleMoveEffect();
		}
	}
	
	/// <summary>
	/// Called every physics step while the collider stays inside. CreateAbleMoveEffect refreshes
	/// moveDir each time but creates the arrow only once.
	/// </summary>
	protected void OnTriggerStay(Collider collider)
	{
		CreateAbleMoveEffect(collider);
	}

	protected void OnTriggerExit(Collider collider)
	{
		DestroyAbleMoveEffect(collider);
	}

	public void DoUpdateDynamicGridObstacle()
	{
		bool isAstarValid = Singleton<PathFindingManager>.I.IsAstarValid;
		if (isAstarValid == false)
		{
			return;
		}

		dgos.ForEach(dgo => dgo.DoUpdateGraphs());
	}

	/// <summary>
	/// Ignored while moving or for colliders outside the CharacterPusher layer. The arrow sits on
	/// the face the block would move toward. For example, with the block at z 0 with z scale 2 and
	/// the player at z -1.5 inside its x span, moveDir is (0,0,1) and the arrow is placed at z 1
	/// with no rotation.
	/// </summary>
	private void CreateAbleMoveEffect(Collider collider)
	{
		if (currentStateId == StateID.Moving)
		{
			return;
		}

		if (collider.gameObject.layer != LayerMask.NameToLayer("CharacterPusher"))
		{
			return;
		}

		Player player = GetPlayer(collider);
		if (player == null)
		{
			return;
		}
		
		moveDir = GetMoveDir(player.gameObject.transform.position);

		if (!CheckPlayerDir(player))
		{
			DestroyAbleMoveEffect(collider);
			return;
		}

		// A player who is targeting a different object gets no arrow.
		if (player.TargetObject != null && player.TargetObject.gameObject != gameObject)
		{
			DestroyAbleMoveEffect(collider);
			return;
		}

		Vector3 effectPos = CurrentPos;
		if (ableMoveEffect == null)
		{
			Quaternion effectRot;

			if (moveDir.z == 1)
			{
				effectRot = Quaternion.Euler(0, 0, 0);
				effectPos.z = effectPos.z + gameObject.transform.lossyScale.z / 2;
			}
			else if (moveDir.x == 1)
			{
				effectRot = Quaternion.Euler(0, 90, 0);
				effectPos.x = effectPos.x + gameObject.transform.lossyScale.x / 2;
			}
			else if (moveDir.z == -1)
			{
				effectRot = Quaternion.Euler(0, 180, 0);
				effectPos.z = effectPos.z - gameObject.transform.lossyScale.z / 2;
			}
			else if (moveDir.x == -1)
			{
				effectRot = Quaternion.Euler(0, 270, 0);
				effectPos.x = effectPos.x - gameObject.transform.lossyScale.x / 2;
			}
			else
			{
				return;
			}

			ableMoveEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Arrow, effectPos, effectRot);

			animator.SetBool("enable", true);
			SetAttackable(true);
		}
	}

	/// <summary>
	/// With a collider, only an eligible player on the pusher layer can clear the arrow. Without
	/// one, the arrow is cleared unconditionally. Clearing also resets the animator flag and
	/// attackability.
	/// </summary>
	private void DestroyAbleMoveEffect(Collider collider = null)
	{
		if (collider != null)
		{
			if (collider.gameObject.layer != LayerMask.NameToLayer("CharacterPusher"))
			{
				return;
			}

			Player player = GetPlayer(collider);
			if (player == null)
			{
				return;
			}
		}

		if (ableMoveEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(ableMoveEffect, true);
			ableMoveEffect = null;

			animator.SetBool("enable", false);
			SetAttackable(false);
		}
	}

	/// <summary>
	/// Expects a CharacterPushListener on the collider. Enemies, dead, returning, appearing and
	/// puppet players are rejected, as are helpers and standalone players during coop.
	/// </summary>
	private Player GetPlayer(Collider collider)
	{
		CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
		Character chara = listener.parentChara;

		Player player = chara as Player;
		if (player == null)
		{
			return null;
		}

		if (player.IsEnemy())
		{
			return null;
		}

		if (player.IsDead())
		{
			return null;
		}

		if (player.IsReturning || player.IsAppearing) {
			return null;
		}

		if (player.IsPuppet)
		{
			return null;
		}

		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && player.IsStandalone) {
			return null;
		}

		if (Singleton<CharacterManager>.I.IsHelper(chara)) {
			return null;
		}

		return player;
	}
	
	/// <summary>
	/// The player's yaw must fall in a 90-degree window around the push direction. For example,
	/// with moveDir x 1, a yaw of 100 passes and a yaw of 150 fails. A zero moveDir matches no
	/// branch and returns false.
	/// </summary>
	private bool CheckPlayerDir(Player player)
	{
		float playerDir = player.gameObject.transform.localEulerAngles.y;

		if (moveDir.x == 1) //right
		{
			if (playerDir >= 45 && playerDir <= 135)
			{
				return true;
			}
		}
		else if (moveDir.z == -1) //down
		{
			if (playerDir >= 135 && playerDir <= 225)
			{
				return true;
			}
		}
		else if (moveDir.x == -1) //left
		{
			if (playerDir >= 225 && playerDir <= 315)
			{
				return true;
			}
		}
		else if (moveDir.z == 1) //up
		{
			if ((playerDir >= 315 && playerDir <= 360) || (playerDir >= 0 && playerDir <= 45))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Requires the arrow to be showing and an attack collision on the PlayerAction layer. The
	/// attacker must be a player facing the right way who is not using an action skill. The path
	/// must also be clear.
	/// </summary>
	private bool MoveCheck(Collider collider)
	{
		if (ableMoveEffect == null)
		{
			return false;
		}

		var go = collider.gameObject;
		if (go.layer != LayerMask.NameToLayer("PlayerAction")) {
			return false;
		}
		
		AttackCollision attackCol = go.GetComponent<AttackCollision>();
		if (attackCol == null) {
			return false;
		}

		StageObject attacker = attackCol.Attacker;
		Player player = attacker as Player;

		if (player == null) {
			return false;
		}

		if (!CheckPlayerDir(player)) {
			return false;
		}

		if (player.IsActionSkill(attackCol.skillId)) {
			return false;
		}

		float radius;
		// A zero x means movement along z, so the half-depth is used; otherwise the half-width.
		if (moveDir.x == 0) {
			radius = gameObject.transform.lossyScale.z / 2;
		} else {
			radius = gameObject.transform.lossyScale.x / 2;
		}
		
		Vector3 objPos = CurrentPos;
		// The cast starts at half the block's height above y 0.
		objPos.y = gameObject.transform.lossyScale.y / 2;

		// The sphere is 0.01 smaller than the half-extent so faces flush with the block's sides
		// are not reported. Any hit blocks the move except helpers, standalone coop players and
		// press switches.
		RaycastHit[] hits = Physics.SphereCastAll(objPos, radius - 0.01f, moveDir, moveDist);
		foreach (var hit in hits)
		{
			var p = hit.collider.gameObject.GetComponent<Player>();
			if (p != null) {
				if (Singleton<CharacterManager>.I.IsHelper(p)) {
					continue;
				}
				if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && p.IsStandalone) {
					continue;
				}
			}

			var presssw = hit.collider.gameObject.GetComponent<PressSwitch>();
			if (presssw != null) {
				continue;
			}

			return false;
		}
		return true;
	}

	/// <summary>
	/// If the point is within the block's x span, the push runs along z, away from the point.
	/// Otherwise, if it is within the z span, the push runs along x. Outside both spans the result
	/// is zero. For example, with the block at the origin, scale 2 and the player at (0.5, 0,
	/// -1.5), x is inside [-1, 1] and -1.5 is below 0, so the result is (0,0,1).
	/// </summary>
	private Vector3 GetMoveDir(Vector3 colPos)
	{
		float left, right, up, down;

		left = gameObject.transform.lossyScale.x / 2;
		right = gameObject.transform.lossyScale.x / 2;
		up = gameObject.transform.lossyScale.z / 2;
		down = gameObject.transform.lossyScale.z / 2;

		var dir = new Vector3(0, 0, 0);

		if ((CurrentPos.x + right >= colPos.x) && (CurrentPos.x - left <= colPos.x))
		{
			if (CurrentPos.z <= colPos.z)
			{
				dir.z = dir.z - 1;
			}
			else
			{
				dir.z = dir.z + 1;
			}
		}
		else if ((CurrentPos.z + up >= colPos.z) && (CurrentPos.z - down <= colPos.z))
		{
			if (CurrentPos.x <= colPos.x)
			{
				dir.x = dir.x - 1;
			}
			else
			{
				dir.x = dir.x + 1;
			}
		}

		return dir;
	}

	/// <summary>
	/// Sets isMove so SetupQuestData restores the stored position later. The target is stored
	/// before the 0.2-second x/z tween starts, and MoveEnd runs when the tween completes.
	/// </summary>
	private void Move()
	{
		if (moveObjectData.isMove == false)
		{
			moveObjectData.isMove = true;
		}

		Vector3 pos = CurrentPos + moveDir * moveDist;
		CurrentPos = pos;

		iTween.MoveTo(gameObject, iTween.Hash(		"x", pos.x,
		                                      	"z", pos.z,
		                                    	"time", 0.2f,
		                                   		"oncomplete", "MoveEnd",
		                                   		"oncompletetarget", gameObject	));
	}

	/// <summary>
	/// Obstacles are refreshed only after the block has arrived, so the path graph matches its
	/// resting place.
	/// </summary>
	private void MoveEnd()
	{
		ChangeState(StateID.Idle);
		DoUpdateDynamicGridObstacle();
	}

	private void SetAttackable(bool canAttack)
	{
		IsAttackable = canAttack;
	}

	public void Reset()
	{
		ChangeState(StateID.Reset);
	}

	/// <summary>
	/// Clears attackability, stores DefaultPos as the current position and places the block there,
	/// then goes Idle and refreshes the obstacles.
	/// </summary>
	private void ResetPosition()
	{
		SetAttackable(false);
		CurrentPos = this.DefaultPos;
		gameObject.transform.position = CurrentPos;
		MoveEnd();
	}
	
	/// <summary>
	/// Only the original or standalone copy acts on a Wait. It moves when the sender's position
	/// equals its own, using Unity's tolerant Vector3 equality, and otherwise returns to Idle,
	/// dropping the request.
	/// </summary>
	public void PositionCheck(Vector3 pos)
	{
		if ((CoopMode == CoopModeType.ORIGINAL) || (CoopMode == CoopModeType.STANDALONE)) {
			if (pos == CurrentPos) {
				ChangeState(StateID.Moving);
				DestroyAbleMoveEffect();
			} else {
				ChangeState(StateID.Idle);
			}
		}
	}

	private void OnDestroy()
	{
		DestroyAbleMoveEffect();
	}

	/// <summary>
	/// Each packet's state is applied without being re-sent. Unknown packets go to the base
	/// handler.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
		case PACKET_TYPE.MOVEOBJECT_IDLE:
			{
				Coop_Model_MoveObjectIdle _model = model as Coop_Model_MoveObjectIdle;
				IState state = _model.ToState();

				StateContext.SetState(state, false);
			}
			break;
		case PACKET_TYPE.MOVEOBJECT_WAIT:
			{
				Coop_Model_MoveObjectWait _model = model as Coop_Model_MoveObjectWait;
				IState state = _model.ToState();

				StateContext.SetState(state, false);
			}
			break;
		case PACKET_TYPE.MOVEOBJECT_MOVE:
			{
				Coop_Model_MoveObjectMove _model = model as Coop_Model_MoveObjectMove;
				IState state = _model.ToState();

				StateContext.SetState(state, false);
			}
			break;
		case PACKET_TYPE.MOVEOBJECT_RESET:
			{
				Coop_Model_MoveObjectReset _model = model as Coop_Model_MoveObjectReset;
				IState state = _model.ToState();

				StateContext.SetState(state, false);
			}
			break;
		default:
			{
				return base.HandleCoopEvent(model);
			}
		}

		return true;
	}
}

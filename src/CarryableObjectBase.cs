/*
 * Runs a placement object that a player can pick up and drop through four states: Idle, Wait,
 * Carryed and Lose. A trigger contact that passes IsValidCarrying records who touched it.
 * Standalone or coop-owner copies then enter Carried, which parents the object above that player.
 * Coop mirrors instead send the local position and enter Wait, which a carried packet in
 * HandleCoopEvent can turn into Carried. OnLoseObject enters Lose, which reparents the object to
 * the stage, drops it with a tween, and may apply m_loseDamage when forceDamage is set. From Lose,
 * the object returns to Idle when the carrier walks away or dies, or when another character
 * touches it.
 */
using UnityEngine;

/// 持ち運びアイテムの基底クラス.
public class CarryableObjectBase : BreakableObjectBase {
	
	/// <summary>
	/// Set from the Player whose contact passed IsValidCarrying, or from a carried packet. Entering
	/// Idle resets this and m_carryPlayerId to 0.
	/// </summary>
	private int m_touchPlayerId;
	/// <summary>
	/// Copied from m_touchPlayerId on entering Carried. Update in Lose and Death look up the
	/// carrier with it.
	/// </summary>
	private int m_carryPlayerId;
	private Vector3 moveTransformPosition;
	private AttackTable.Data attackData;
	private bool forceDamage = false;
	/// <summary>
	/// This and m_enableTouchType come from the first hit data and stay 0 unless that value is
	/// positive. With m_enableTouchType at 0, no case in IsValidCarrying matches, so nothing can be
	/// carried.
	/// </summary>
	private int m_loseDamage;
	private int m_enableTouchType;
	private float m_distance;
	
	private StateID currentStateId = StateID.Idle;
	
	/// <summary>
	/// Values start at 3 to match what the state classes' GetID returns.
	/// </summary>
	public enum StateID {
		Idle = 3,
		Wait,
		Carryed,
		Lose
    }
	
	public enum EnableTouchType {
		Player = 1,
		Friend = 2,
		DefenceTarget = 3,
	}
	
	/// <summary>
	/// Start replaces this with half the collider's bounds width. A width of 2.0 gives 1.0, the
	/// horizontal distance the carrier must reach before Lose returns to Idle.
	/// </summary>
	private float idleDistance = 1f;
	private Vector3 defaultScale;

	
	public Vector3 MoveTransformPosition {
		get { return moveTransformPosition; }
		set { moveTransformPosition = value; }
	}
	
	public AttackTable.Data AttackData {
		get { return attackData; }
	}
	
	public bool ForceDamage {
		get { return forceDamage; }
		set { forceDamage = value; }
	}
	
	//********************************
    // 初期化
    //********************************
	// 破壊エフェクト再生.
	public override void PlayBreakEffect() { }
	// 破壊SE再生.
	public override void PlayBreakSE() { }
	
	/// Awake.
	protected override void Awake() 
	{
		base.Awake();
	}
	
	/// Start.
	protected override void Start() 
	{
		base.Start();
		
		// ステートのコンテキストは構築する.
		StateContext = new CarryingStateContext();
		
		// Coop関係の処理.
		// CoopMode.
		var is_coop = Singleton<CoopManager>.IsValid() 
				&& Singleton<CoopManager>.I.IsCoop;
		// Outside coop, CoopMode is left as it was. In coop, the room owner becomes ORIGINAL and
		// everyone else MIRROR, and OnTriggerEnter branches on that.
		if (is_coop) {
			if (Singleton<CoopManager>.I.IsRoomOwner()) {
				CoopMode = CoopModeType.ORIGINAL;
			} else {
				CoopMode = CoopModeType.MIRROR;
			}
		}
		
		this.idleDistance = GetComponent<Collider>().bounds.size.x / 2;
		this.defaultScale = myTransform.localScale;

	}
	
	/// Update.
	protected override void Update() 
	{
		base.Update();
		
		if(this.currentStateId == StateID.Lose) {
			Player p = (Player)Singleton<StageManager>.I.GetStageObject(m_carryPlayerId);
			
			// プレイヤー死んでたらDamageできないのでIdleに変更
			if(p != null && !p.IsDead()) {
				Vector3 enemyPos = myTransform.position;
				Vector3 playerPos = p.myTransform.position;
				// Zeroing y measures horizontal distance only. An object at (3, 0, 0) and a player
				// at (0, 2, 0) are 3 apart.
				enemyPos.y = 0;
				playerPos.y = 0;
				m_distance = Vector3.Distance(enemyPos, playerPos);
				// Requiring collider.enabled means that, once OnPickedUpObject has disabled it,
				// Idle waits for OnLoseAnimationEnd to re-enable it.
				if(collider.enabled && m_distance >= this.idleDistance) {
					ChangeState(StateID.Idle);
				}
			} else {
				// A carrier that can't be found or is dead sends the object straight back to Idle.
				ChangeState(StateID.Idle);
			}
		} else if(this.currentStateId == StateID.Wait && CoopMode == CoopModeType.STANDALONE) {
			// 万が一対象がLoseにならないまま放置された場合の対処:単体プレイ中の時のみ
			//   持ち込みの処理で呼んでるがつかんだ瞬間だと外れる可能性もあるので
			ChangeState(StateID.Idle);
		}
	}
	
	public void ResetCarryingUser()
	{
		m_touchPlayerId = 0;
		m_carryPlayerId = 0;
	}
	
	#region Setup
    //********************************
    // セットアップ
    //********************************
	/// クエストのデータを設定.
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		var placement = baseData as InGameManager.PlacementObject;
		if (placement == null) { return; }
		if (placement.generateData == null) { return; }

		int _atkId = placement.generateData.atkId;
		// If atkId is not in the table, the method returns here and attackData stays unset.
		if(!AttackTable.Datas.ContainsKey(_atkId)) {
			return;
		}
		attackData = AttackTable.Datas[_atkId];

		if(attackData.hitDatas[0].num1 > 0) {
			m_loseDamage = attackData.hitDatas[0].num1;
		}

		if(attackData.hitDatas[0].statVal1 > 0) {
			m_enableTouchType = attackData.hitDatas[0].statVal1;
		}

	}
	#endregion
	
	#region Carying
	
	/// <summary>
	/// CheckLoseToIdle runs first and may put a dropped object back into Idle. The same contact can
	/// then pass IsValidCarrying's Idle check and pick it up.
	/// </summary>
	protected override void OnTriggerEnter(Collider collider) { 
		CheckLoseToIdle(collider);
		
		if(IsValidCarrying(collider)) {
			// listener is non-null here, because IsValidCarrying only returns true when a listener
			// matched.
			CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
			Player p = listener.parentChara.gameObject.GetComponent<Player>();
			this.m_touchPlayerId = Singleton<StageManager>.I.GetStageObjectId(p);
			
			// もちもちポジション
			if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
				// The coop owner or a standalone copy takes the object directly. A mirror sends
				// its local player's position and enters Wait.
				if(this.CoopMode == CoopModeType.ORIGINAL ||this.CoopMode == CoopModeType.STANDALONE) {
					if(this.currentStateId == StateID.Wait && CoopMode == CoopModeType.ORIGINAL) {
						// オリジナルのでWait期間中に衝突発生する場合は無視しておく
						return;
					}
					ChangeState(StateID.Carryed);
				} else {
					SendOnTouchEventPacket(collider);
					ChangeState(StateID.Wait);
				}
			} else {
               ChangeState(StateID.Carryed);
            }
		} else {
			base.OnTriggerEnter(collider); 
		}
	}
	
	/// <summary>
	/// In Lose, contact by any character other than the last toucher returns the object to Idle.
	/// </summary>
	private void CheckLoseToIdle(Collider collider) {
		CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
		if(listener != null &&  this.currentStateId == StateID.Lose) {
			
			Player p = listener.parentChara.gameObject.GetComponent<Player>();
			int _objectId = Singleton<StageManager>.I.GetStageObjectId(p);
			if(this.m_touchPlayerId != _objectId) {
				ChangeState(StateID.Idle);
			}
		}
	}
	
	private bool IsValidCarrying(Collider collider) {
		// バリデートステート
		bool validate = true;
		
		// The checks below can only clear validate, so all of them must hold: Idle state, a
		// matching touch type, a Player component that accepts carrying, and HP other than 0.
		if(this.currentStateId != StateID.Idle) {
			validate = false;
		}
		
		CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();		
		// 持てるエネミーのID
		bool isValidTouch = false;
		switch(m_enableTouchType) {
			// とりまプレイヤーのみ上げれる前提で
			case (int)EnableTouchType.Player:
				// For example, an m_enableTouchType of 2 needs the Friend layer, and the character
				// still needs a Player component further down.
				if(listener != null && listener.parentChara.gameObject.layer == LayerMask.NameToLayer("Player")) {
					isValidTouch = true;
				}
				break;
			// とりま仲間も上げれる前提で
			case (int)EnableTouchType.Friend:
				if(listener != null && listener.parentChara.gameObject.layer == LayerMask.NameToLayer("Friend")) {
					isValidTouch = true;
				}
				break;
			// ターゲットだったらもてる
			case (int)EnableTouchType.DefenceTarget:
				 if(listener != null ) {
					Character c = listener.parentChara;
					// Any character whose TargetId is 1 qualifies, whatever its layer; only a player can carry.
					if (c != null && c.TargetId == 1) {
						isValidTouch = true;
					}
				}
				break;
		}
		
		// 誰かモテた場合は、もってるかもってないかを判定
		if(isValidTouch) {
			Player p = listener.parentChara.gameObject.GetComponent<Player>();
			if(p == null || !p.IsValidCarrying()) {
				validate = false;
			}
		} else {
			validate = false;
		}
		
		// HP ZEROな場合につかむバグが発生したので回避目的
		if(Hp == 0) {
			validate = false;
		}

		return validate;
	}
	
	private void OnPlayerEnter() {
		this.m_carryPlayerId = this.m_touchPlayerId;		
		Player p = (Player)Singleton<StageManager>.I.GetStageObject(m_touchPlayerId);
		// If the player is already carrying something, m_carryPlayerId is still updated, but the
		// object is not attached.
		if(!p.isCarrying()) {
			myTransform.parent = p.myTransform;
			// Held 1.3 units above the player's origin, in the player's local space.
			myTransform.localPosition = new Vector3(0, 1.3f, 0);
			p.PickUpCarryableObject(this);
		}
	}
	
	/// <summary>
	/// Called from Death before base.Death. It does nothing when the carrier is gone or is no
	/// longer carrying.
	/// </summary>
	private void ForcePlayerLoseEnter() {
		
		Player p = (Player)Singleton<StageManager>.I.GetStageObject(m_carryPlayerId);
		
		if(p != null && p.isCarrying()) {
			p.setCarryingLoseFoceIdele(true);
			p.RemoveCarrying();
		}
		
	}
	
	public override void Death() {
		ForcePlayerLoseEnter();
		base.Death();
	}
	
	/// <summary>
	/// Hides the object while it is held. OnLoseObjectImpl shows the renderer again, and
	/// OnLoseAnimationEnd re-enables the collider.
	/// </summary>
	public virtual void OnPickedUpObject() {
		renderer.enabled = false;
		collider.enabled = false;
	}

	
	public virtual void OnLoseObject() {
		ChangeState(StateID.Lose);
	}
	
	public virtual void OnLoseObjectImpl() {
		
		// Reparented to the stage manager's transform and given back the scale saved in Start.
		myTransform.parent = Singleton<StageManager>.I.gameObject.transform;
		myTransform.localScale = defaultScale;
		// Lands at MoveTransformPosition with y forced to 0. MoveFrom then animates down from y 1
		// over one second and calls OnLoseAnimationEnd on this game object.
		Vector3 movePosition = new Vector3(MoveTransformPosition.x, 0, moveTransformPosition.z);
		myTransform.position = movePosition;
		renderer.enabled = true;
		
		iTween.MoveFrom(gameObject, iTween.Hash(
				"y", 1 , "time" , 1,  "oncomplete", "OnLoseAnimationEnd", "oncompletetarget", gameObject
		));
		
	}
	
	public virtual void OnLoseAnimationEnd() {
		
		// Only the non-coop side, or a coop ORIGINAL or STANDALONE copy, applies the drop damage.
		// A mirror never does.
		bool isSend = false;
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			if(this.CoopMode == CoopModeType.ORIGINAL ||this.CoopMode == CoopModeType.STANDALONE) {
				isSend = true;
			}
		} else {
			isSend = true;
		}
		
		if(forceDamage && m_loseDamage >= 1 && isSend) {
			Damage (CreateDamageData());
		}
		// Cleared on every drop, so forceDamage must be set again before each drop that should
		// deal damage.
		forceDamage = false;
		collider.enabled = true;
	}
	
	/// <summary>
	/// Used only by OnLoseAnimationEnd, with m_loseDamage as the attack value. It is separate from
	/// the three-argument CreateDamageData the base uses for hits.
	/// </summary>
	protected virtual DamageData CreateDamageData()
	{
		AttackCollision.Attack a = new AttackCollision.Attack();
		a.AttackValue = m_loseDamage;
		DamageData data = new DamageData();
		data.Setup(a, null, -1, defence, null, false, true, false, DamageFont.ColorType.ToUser ,true);
		return data;
	}
	
	
    //********************************
    // ステートチェンジ
    //********************************
	private void ChangeState(StateID nextStateId) {
		
		// Idle and Lose are always entered. Wait and Carryed are entered only from Idle and are
		// silently ignored otherwise. Every change made here is sent with sync.
		switch(nextStateId) {
		case StateID.Idle:
		{
			// Idleステート
			var s = new CarryableObjectIdle(this);
			StateContext.SetState(s, true);
			currentStateId = StateID.Idle;
			break;
		}
		case StateID.Wait:
		{
			if(this.currentStateId != StateID.Idle ) {
				return;
			}
			var s = new CarryableObjectWait(this);
			StateContext.SetState(s, true);
			currentStateId = StateID.Wait;
			break;
		}
		case StateID.Carryed:
		{
			if(this.currentStateId != StateID.Idle ) {
				return;
			}
			var s = new CarryableObjectCarried(this);
			s.touchPlayerId = m_touchPlayerId;
			StateContext.SetState(s, true);
			currentStateId = StateID.Carryed;
			break;
		}
		case StateID.Lose:
		{
			var s = new CarryableObjectLose(this);
			StateContext.SetState(s, true);
			currentStateId = StateID.Lose;
			break;
		}
		}
		
	}
	
	
	
    //********************************
    // 同期処理
    //********************************
	/// 通信受信処理.
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{

		// 同期したい処理をする. 
		switch (model.packet_type)
		{
		case PACKET_TYPE.CARRYABLE_OBJECT_CARRIED :
		{
			var m = model as Coop_Model_CarryableObjectCarried;
			var state = m.ToState();
			// オリジナルとして提供
			m_touchPlayerId = m.touchPlayerId;
			StateContext.SetState(state, false);
			currentStateId = StateID.Carryed;
			break;
		}
		default :
			{
				// 自分で処理できないなら親に回す.
				return base.HandleCoopEvent(model);
			}
		}
		return true;
	}
	
	/// <summary>
	/// Sends only when in coop and connected, when this client is not the room owner, and when the
	/// collider belongs to the local character. Any exception from the send is caught and dropped.
	/// </summary>
	private void SendOnTouchEventPacket(Collider collider) {
		
		// coop中じゃなかったら非同期で動作するが・・・その時にこれ呼ぶぜ？.
		if (!Singleton<CoopManager>.I.IsCoop)
		{
			return;
		}
		
		// 自分がオーナーでない場合は送信するよ.
		if (Singleton<CoopManager>.I.IsRoomOwner())
		{
			return;
		}
		
		// 接続されていなければ送信しない.
		if(!Singleton<ValnetixWebSocket>.I.IsConnected()){
			return;
		}
		
		StageObject so = collider.gameObject.GetComponent<StageObject>();
		
		// StageObjectが取れない = ありえない.
		if (so == null) {
			return;
		}
		
		// 主人公じゃないのに、処理誰が踏むの?.
		if (Singleton<CharacterManager>.I.myChara != so)
			return;
		
		var model = new Coop_Model_Position();
		// Posを入れ込んで送信するだけ.
		{
			model.position = so.myTransform.position;
			// Only the yaw of the rotation is sent.
			model.direction = so.myTransform.rotation.eulerAngles.y;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(so);
		}
		
		try
		{
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType());
		}
		catch (System.Exception)
		{
		}
		return;
	}
	
	#region CarryableObject State
	
	public class CarryableObjectIdle : PlacementObjectStateIdle
	{
		public CarryableObjectIdle(CarryableObjectBase p) : base(p) {}
		
		/// ID登録.
		public override int GetID() { 
			return (int)StateID.Idle; 
		}
		
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			
			var o = owner as CarryableObjectBase;
			o.ResetCarryingUser();
		}

		/// <summary>
		/// The four state classes override OnExit with empty bodies and never call base.OnExit.
		/// </summary>
		public override void OnExit(IState next_state) {
		}
	}
	
	public class CarryableObjectWait : PlacementObjectStateIdle
	{
		public CarryableObjectWait(CarryableObjectBase p) : base(p) {}
		
		/// ID登録.
		public override int GetID() { 
			return (int)StateID.Wait; 
		}
		
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			var obj = owner as CarryableObjectBase;
		}
		
		public override void OnExit(IState next_state) {
		}
	}
	
	public class CarryableObjectCarried : PlacementObjectStateIdle
	{
		public int touchPlayerId;
		public CarryableObjectCarried(CarryableObjectBase p) : base(p) {}
		
		/// ID登録.
		public override int GetID() { 
			return (int)StateID.Carryed; 
		}
		
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			var obj = owner as CarryableObjectBase;
			// Entering Carried attaches the object to the touching player, unless that player is
			// already carrying something.
			obj.OnPlayerEnter();
		}
		
		public override void OnExit(IState next_state) {
		}
	}
	
	public class CarryableObjectLose : PlacementObjectStateIdle
	{
		public CarryableObjectLose(CarryableObjectBase p) : base(p) {}
		
		/// ID登録.
		public override int GetID() { 
			return (int)StateID.Lose; 
		}
		
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			var obj = owner as CarryableObjectBase;
			// Entering Lose places the object and starts its drop animation.
			obj.OnLoseObjectImpl();
		}
		
		public override void OnExit(IState next_state) {
		}
	}
	#endregion
	#endregion
}

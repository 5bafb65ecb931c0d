/*
 * Runs a surveillance camera as a two-state machine. In the monitoring state it owns a fan-shaped
 * ScalableAngleArea, and each frame it checks whether the local player is inside that area. On the
 * first valid sighting it switches to the stop state. The stop state removes the area, plays a
 * sound and the spawn animation, sets IsTouchTrigger one frame later and spawns the enemies whose
 * spawn id lies in a configured range. The current state id is kept in the shared quest data when
 * there is any, so coop packets and local changes both update the same value. Subclasses move the
 * camera by overriding UpdateAngleArea, which runs before every sighting check.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class MonitoringCameraObjectBase : PlacementObject
{
	/// <summary>
	/// These values are what the state classes return from GetID, and they are cast to and from the
	/// int stored in the quest data and in received states.
	/// </summary>
	public enum StateID
	{
		MONITORING = 3,
		STOP_MONITORING = 4,

		Max,
	}

	private const string ANIMATOR_PARAM_SPAWN = "Spawn";
	/// <summary>
	/// Seconds the Spawn animator flag stays true before PlaySpawnAnim clears it.
	/// </summary>
	private const float ANIMATOR_LENGTH_SPAWN = 2.083f;

	/// <summary>
	/// Lower and upper spawn ids, both inclusive, of the enemies this camera releases.
	/// SetupQuestData overwrites them from generateData atk and def.
	/// </summary>
	[SerializeField]
	private int		minSpawnId;
	[SerializeField]
	private int		maxSpawnId;

	/// <summary>
	/// Fan angle and radius of the area. Generate data lv and di replace them only when those
	/// values are positive.
	/// </summary>
	[SerializeField]
	private float	degree = 60.0f;

	[SerializeField]
	private float	radius = 5.0f;

	/// <summary>
	/// Sweep speed. Generate data hp replaces it only when positive. Subclasses scale their
	/// per-frame rotation step by it.
	/// </summary>
	[SerializeField]
	protected float speed  = 3.5f;

	[SerializeField]
	protected ScalableAngleArea angleArea;

	[SerializeField]
	private float debugRotate = 0.0f;

	protected Animator			animator;
	protected Quaternion		startRotation;

	/// <summary>
	/// Without quest data the getter reports MONITORING and the setter does nothing, so the state
	/// then lives only in StateContext.
	/// </summary>
	protected StateID CurrentStateId
	{
		get
		{
			var data = this.monitoringCameraObjectData;
			if (data == null) {
				return StateID.MONITORING;
			}
			return (StateID)data.stateId;
		}

		set
		{
			var data = this.monitoringCameraObjectData;
			if (data == null) {
				return;
			}
			data.stateId = (int)value;
		}
	}

	private InGameManager.MonitoringCameraObjectData monitoringCameraObjectData { get { return (this.baseData as InGameManager.MonitoringCameraObjectData); } }

	/// <summary>
	/// Advanced every frame by Update using 3D delta time, and set back to zero only through
	/// ResetTimer.
	/// </summary>
	[SerializeField]
	private	float		_timer;

	protected float timer { get { return _timer; } }

	protected void ResetTimer()
	{
		_timer = 0f;
	}

	protected override void Awake()
	{
		base.Awake();
		StateContext = new MonitoringCameraObjectStateContext();
		animator = this.GetComponentInChildren<Animator>();
	}

	/// <summary>
	/// spawn ids are copied even when they are zero. The other fields keep their serialized
	/// defaults unless the data value is positive; for example, hp 0 leaves speed at 3.5.
	/// </summary>
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		var po = (this.baseData as InGameManager.PlacementObject);
		if (po == null) {
			return;
		}

		if (po.generateData == null) {
			return;
		}

		minSpawnId = po.generateData.atk;
		maxSpawnId = po.generateData.def;

		if (po.generateData.hp > 0) {
			speed = po.generateData.hp;
		}

		if (po.generateData.di > 0) {
			radius = po.generateData.di;
		}

		if (po.generateData.lv > 0) {
			degree = po.generateData.lv;
		}
	}

	/// <summary>
	/// Runs only the PlacementObject setup and skips this class's generateData mapping, so
	/// subclasses can bypass it.
	/// </summary>
	protected void BaseSetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);

	}

	protected override void Start()
	{
		base.Start();

		this.InitState();

		// Captured after the first state is entered. Subclasses rotate relative to this rest pose.
		this.startRotation = myTransform.rotation;
	}

	protected virtual void InitState() {
		// The first state is set with sync turned off, so each client starts it locally.
		this.ChangeState(StateID.MONITORING, false);
	}

	protected override void Update()
	{
		// Dispatch uses the stored state id, so a state applied from a coop packet also decides
		// which per-frame update runs.
		this._timer += Singleton<TimeManager>.I.DeltaTime3D;
		base.Update();

		switch (this.CurrentStateId) {
		case StateID.MONITORING:	this.UpdateStateMonitoring();		break;
		case StateID.STOP_MONITORING:	this.UpdateStateStopMonitoring();		break;
		}

	}

	public class McoStateMonitoring : PlacementObject.PlacementObjectStateIdle
	{
		public override int GetID() { return (int)StateID.MONITORING; }

		public McoStateMonitoring(MonitoringCameraObjectBase m) : base(m) { }

		/// <summary>
		/// Rebuilds the angle area on every entry, whether ChangeState or a coop packet set the
		/// state.
		/// </summary>
		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);

			var mco = (this.owner as MonitoringCameraObjectBase);
			mco.StartMonitoring();
		}

		public override IState Update()
		{
			var nextState = base.Update();
			return nextState;
		}
	}

	public class McoStateStop : PlacementObject.PlacementObjectStateIdle
	{
		public override int GetID() { return (int)StateID.STOP_MONITORING; }

		public McoStateStop(MonitoringCameraObjectBase m) : base(m) { }

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);

			var mco = (this.owner as MonitoringCameraObjectBase);
			mco.StopMonitoring();
		}

		public override IState Update()
		{
			var nextState = base.Update();

			return nextState;
		}
	}

	/// <summary>
	/// Only the local player's own character can trigger the camera. Untargetable, returning,
	/// appearing or rolling players are ignored. The first valid match counts one hit in the
	/// result, switches to STOP_MONITORING and ends the loop, so one sighting triggers only once.
	/// </summary>
	private void UpdateStateMonitoring()
	{
		// Runs before the null check, so the subclass sweep turns the camera even without an area.
		UpdateAngleArea();
		if (angleArea == null)
		{
			return;
		}

		List<Character> charaInAngleArea = this.angleArea.GetCharactersInside(this.angleArea.FilterOtherTeamId);
		foreach (Character ch in charaInAngleArea)
		{
			var p	= ch as Player;

			if (p == null) {
				continue;
			}

			if (p != Singleton<CharacterManager>.I.myChara) {
				continue;
			}

			if (p.IsTargetable == false) {
				continue;
			}

			if (p.IsReturning || p.IsAppearing) {
				continue;
			}

			CharacterStateAction sa = ch.StateContext.CurrentState as CharacterStateAction;
			if (sa != null && sa.IsRolling) {
				continue;
			}

			InGameManager.Result result = Singleton<InGameManager>.I.result;
			++result.TotalDamageNumFromPlacementObject;

			this.ChangeState(StateID.STOP_MONITORING);
			break;
		}
	}

	protected virtual void UpdateAngleArea()
	{

	}

	private void UpdateStateStopMonitoring()
	{

	}

	/// <summary>
	/// Each change builds a fresh state object and passes isRequiredSync to StateContext before
	/// storing the id. Ids other than the two listed are ignored.
	/// </summary>
	protected void ChangeState(StateID stateId, bool isRequiredSync = true)
	{
		switch (stateId)
		{
		case StateID.MONITORING:
			{
				var state = new McoStateMonitoring(this);
				StateContext.SetState(state, isRequiredSync);
				CurrentStateId = stateId;
			}
			break;
		case StateID.STOP_MONITORING:
			{
				var state = new McoStateStop(this);
				StateContext.SetState(state, isRequiredSync);
				CurrentStateId = stateId;
			}
			break;
		}
	}

	public virtual void StartMonitoring()
	{
		SetAngleArea(degree, radius, 1f, Color.red);
	}

	/// <summary>
	/// The area is destroyed first so the detection area disappears once the camera stops. The
	/// coroutines are started by name, and ChangeTrigger defers IsTouchTrigger to the end of the
	/// current frame.
	/// </summary>
	protected virtual void StopMonitoring()
	{
		if (angleArea != null)
		{
			Destroy(angleArea.gameObject);
			angleArea = null;
		}

		Singleton<SoundManager>.I.PlaySE(SoundManager.SE.MonitoringCameraSpawn.ToString());

		StartCoroutine("ChangeTrigger");
		SpawnEnemy();
		StartCoroutine("PlaySpawnAnim");
	}
	
	System.Collections.IEnumerator PlaySpawnAnim()
	{
		animator.SetBool(ANIMATOR_PARAM_SPAWN, true);

		yield return new WaitForSeconds(ANIMATOR_LENGTH_SPAWN);
		
		animator.SetBool(ANIMATOR_PARAM_SPAWN, false);
	}
	
	System.Collections.IEnumerator ChangeTrigger()
	{
		yield return new WaitForEndOfFrame();
		IsTouchTrigger = true;
	}

	/// <summary>
	/// Picks stage enemies whose spawnId is within the inclusive range and whose appear flag marks
	/// this camera, then refills their hp. It groups them by spawnId and spawns each group
	/// separately. For example, with min 2 and max 3, enemies with ids 2, 2 and 3 give two groups:
	/// 2 holding two enemies and 3 holding one.
	/// </summary>
	protected virtual void SpawnEnemy()
	{
		Dictionary<int, List<InGameManager.Enemy>> spawnDictionary = new Dictionary<int, List<InGameManager.Enemy>>();

		var enemies = Singleton<StageManager>.I.CurrentStage.enemies.Where(p => minSpawnId <= p.data.spawnId && p.data.spawnId <= maxSpawnId && p.data.appear == (int)StageManager.AppearFlag.MONITORING_CAMARA_OBJECT).ToArray();
		foreach (var e in enemies)
		{
			e.questData.hp = (int)e.questData.maxHp;

			if (!spawnDictionary.ContainsKey(e.data.spawnId))
			{
				spawnDictionary.Add(e.data.spawnId, new List<InGameManager.Enemy>());
			}
			spawnDictionary[e.data.spawnId].Add(e);
		}

		foreach (var kv in spawnDictionary)
		{
			Singleton<StageManager>.I.SpawnEnemies(kv, false);
		}

	}

	/// <summary>
	/// Three cases. With time 0 or less, the size is set at once. With an angle under 360, the size
	/// is also immediate and endValue holds the angle. With a full circle, the radius starts at 0,
	/// endValue holds the target radius, and iTween drives 0 to 1 over time, calling
	/// OnUpdateCreateRadius on the area. StartMonitoring passes time 1, so degree 60 and radius 5
	/// take the second case and give a scale of 10.
	/// </summary>
	protected virtual void SetAngleArea(float degree, float radius, float time, Color color)
	{
		GameObject scalableObj = (GameObject)(Instantiate(Resources.Load("Common/Prefabs/ScalableAngleArea")));
		angleArea = scalableObj.GetComponent<ScalableAngleArea>();
		angleArea.owner = this;
		angleArea.color = color;
		angleArea.GetComponent<Renderer>().enabled = true;
		angleArea.transform.parent = myTransform;
		angleArea.transform.localPosition = Vector3.zero;
		angleArea.transform.localRotation = Quaternion.identity;

		if (time <= 0)
		{
			angleArea.radius = radius;
			angleArea.degree = degree;
		}
		else if (degree < 360)
		{
			angleArea.radius = radius;
			angleArea.degree = degree;
			angleArea.endValue = degree;
		}
		else
		{
			angleArea.radius = 0.0f;
			angleArea.degree = 360.0f;
			angleArea.endValue = radius;

			iTween.ValueTo(angleArea.gameObject, iTween.Hash(	"from", 0f,
			                                                 	"to", 1f,
			                                                 	"time", time,
			                                                 	"easetype", iTween.EaseType.easeOutQuad,
			                                                 	"onupdate", "OnUpdateCreateRadius"
			                                                 	));
		}

		// The scale is the diameter, so for a full circle it starts at zero until the tween grows
		// it.
		angleArea.transform.localScale = Vector3.one * angleArea.radius * 2.0f;
		angleArea.GetComponent<Renderer>().material.color = color;

		var shader = Shader.Find("Custom/Stage/SearchLight/AreaFan");
		angleArea.GetComponent<Renderer>().material.shader = shader;
		angleArea.GetComponent<Renderer>().material.SetFloat("_Angle", angleArea.degree);
	}

	/// <summary>
	/// Applies the received state without re-sending it, then stores that state's id so Update
	/// dispatches to match. Returns true when handled, otherwise defers to the base.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
		case PACKET_TYPE.MONITORING_CAMERA_OBJECT_MONITORING:
			{
				Coop_Model_MonitoringCameraObjectMonitoring _model = model as Coop_Model_MonitoringCameraObjectMonitoring;
				IState state = _model.ToState();

				StateContext.SetState(state, false);

				CurrentStateId = (StateID)state.GetID();
			}
			break;
		case PACKET_TYPE.MONITORING_CAMERA_OBJECT_STOP:
			{
				Coop_Model_MonitoringCameraObjectStop _model = model as Coop_Model_MonitoringCameraObjectStop;
				IState state = _model.ToState();

				StateContext.SetState(state, false);

				CurrentStateId = (StateID)state.GetID();
			}
			break;
		default:
			{
				return base.HandleCoopEvent(model);
			}
		}

		return true;
	}

	/// <summary>
	/// Replaces the base Death behaviour with no action.
	/// </summary>
	public override void Death()
	{
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ステージマネージャー. Runs the stage flow through its states (StageManagerState*), keeps the
/// objects of the current stage under ids shared with the other coop players, spawns the
/// enemies of the spawn points and ends the mission.
/// </summary>
public class StageManager : Singleton<StageManager>
{
	/// <summary>
	/// ステートID. The ids that the StageManagerState classes return.
	/// </summary>
	public enum State
	{
		FirstSetting = 0,
		Setting = 1,
		StageIn = 2,
		Playing = 3,
		Talking = 4,
		StageChange = 5,
		QuestClear = 6,
		StageClear = 7,
		StageFail = 8,
		Continue = 9,
		TalkWaiting = 10,
	}

	public enum StateID
	{
		FirstSetting = State.FirstSetting,
		Setting = State.Setting,
		StageIn = State.StageIn,
		Playing = State.Playing,
		Talking = State.Talking,
		StageChange = State.StageChange,
		QuestClear = State.QuestClear,
		StageClear = State.StageClear,
		StageFail = State.StageFail,
		Continue = State.Continue,
		TalkWaiting = State.TalkWaiting,
	}

	/// <summary>
	/// 敵の出現条件 (the appear value of the stage's enemies).
	/// </summary>
	public enum AppearFlag
	{
		NONE = 0,
		FLAG_SWITCH = 1,
		MONITORING_CAMARA_OBJECT = 7,
	}

	public GameObject fieldRoot;
	public FieldCamera mainCamera;
	public StageEventListener StageEventListener;
	public float HpBarScale = 1f;

	public List<StageObject> stageObjects = new List<StageObject>();
	public List<DropItem> dropItems = new List<DropItem>();
	public List<SwitchBase> switchs = new List<SwitchBase>();
	public List<MoveObject> moveObjects = new List<MoveObject>();
	private List<PuzzleSwitchBase> puzzleSwitches = new List<PuzzleSwitchBase>();

	public bool IsUpdate = false;
	public bool IsFailed = false;
	public bool IsFirstStage = true;
	public bool IsWhileStageChange = false;
	public bool IsDuringWarp { get; private set; }
	public int StartEventId = -1;

	private StageManagerStateContext stateContext = new StageManagerStateContext();
	private Dictionary<int, StageObject> objectsById = new Dictionary<int, StageObject>();
	private Dictionary<StageObject, int> idsByObject = new Dictionary<StageObject, int>();
	private int nextObjectId = 1;
	private float stageStartTime = 0f;
	private Dictionary<int, StageEvent> eventsById = new Dictionary<int, StageEvent>();
	private HashSet<int> triggeredEventIds = new HashSet<int>();

	/// <summary>
	/// 今のステージの地面. Made by CreateAsyncStageRequest.
	/// </summary>
	public FieldModel FieldModel { get; private set; }

	public StageManagerStateContext StateContext
	{
		get { return stateContext; }
	}

	/// <summary>
	/// 今のステージ.
	/// </summary>
	public InGameManager.Stage CurrentStage
	{
		get
		{
			InGameManager.Stage stage;
			if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.stages.TryGetValue(Singleton<InGameManager>.I.currentStageId, out stage))
			{
				return stage;
			}
			return null;
		}
	}

	public StageData Map
	{
		get
		{
			InGameManager.Stage stage = CurrentStage;
			return (stage != null) ? stage.map : null;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		stateContext.SetState(new StageManagerStateFirstSetting(this), true);
	}

	void Update()
	{
		stateContext.Update();
	}

	protected override void OnDestroy()
	{
		stateContext.OnDestroy();
		base.OnDestroy();
	}

	public StateID GetStageStateId()
	{
		IState state = stateContext.CurrentState;
		return (state != null) ? (StateID)state.GetID() : StateID.FirstSetting;
	}

	/// <summary>
	/// 操作できるか. Input goes to the player only while the current state takes it.
	/// </summary>
	public bool IsUserControlable()
	{
		StageManagerStateBase state = stateContext.CurrentState as StageManagerStateBase;
		return state != null && state.IsInputEnable();
	}

	#region Objects

	/// <summary>
	/// オブジェクトの登録. Every stage object gets the next id; the ids are the same on every coop
	/// client as long as the objects are made in the same order. Switches and moving objects also go
	/// on their lists.
	/// </summary>
	public int AddStageObject(StageObject obj)
	{
		int id;
		if (idsByObject.TryGetValue(obj, out id))
		{
			return id;
		}
		id = nextObjectId++;
		idsByObject[obj] = id;
		objectsById[id] = obj;
		stageObjects.Add(obj);
		if (obj is SwitchBase)
		{
			switchs.Add((SwitchBase)obj);
		}
		if (obj is MoveObject)
		{
			moveObjects.Add((MoveObject)obj);
		}
		if (obj is PuzzleSwitchBase)
		{
			puzzleSwitches.Add((PuzzleSwitchBase)obj);
		}
		return id;
	}

	public void RemoveStageObject(StageObject obj)
	{
		int id;
		if (idsByObject.TryGetValue(obj, out id))
		{
			idsByObject.Remove(obj);
			objectsById.Remove(id);
		}
		stageObjects.Remove(obj);
		switchs.Remove(obj as SwitchBase);
		moveObjects.Remove(obj as MoveObject);
		puzzleSwitches.Remove(obj as PuzzleSwitchBase);
	}

	/// <summary>
	/// Answers -1 for null; an object not yet known is registered.
	/// </summary>
	public int GetStageObjectId(StageObject obj)
	{
		if (obj == null)
		{
			return -1;
		}
		return AddStageObject(obj);
	}

	public StageObject GetStageObject(int id)
	{
		StageObject obj;
		objectsById.TryGetValue(id, out obj);
		return obj;
	}

	/// <summary>
	/// 番号の揃え. The next object gets an id above maxId, as on the room owner's client.
	/// </summary>
	public void ForceFixStageObjectIds(int maxId)
	{
		nextObjectId = Mathf.Max(nextObjectId, maxId + 1);
	}

	public void DestroyObject(StageObject obj)
	{
		if (obj == null)
		{
			return;
		}
		RemoveStageObject(obj);
		Destroy(obj.gameObject);
	}

	public List<StageObject> GetObjects(int eventId)
	{
		return stageObjects.FindAll(obj => obj is StageEvent && ((StageEvent)obj).EventID == eventId);
	}

	public List<StageEvent> SearchEvents(int eventId)
	{
		List<StageEvent> events = new List<StageEvent>();
		foreach (StageObject obj in GetObjects(eventId))
		{
			events.Add((StageEvent)obj);
		}
		return events;
	}

	public EnemySpawnPoint GetEnemySpawnPoint(int spawnId)
	{
		foreach (StageObject obj in stageObjects)
		{
			EnemySpawnPoint point = obj as EnemySpawnPoint;
			if (point != null && point.SpawnId == spawnId)
			{
				return point;
			}
		}
		return null;
	}

	public List<StageObject> GetAliveBreakTargetObject()
	{
		return stageObjects.FindAll(obj => obj is PlacementObject && ((PlacementObject)obj).IsBreakTarget && !obj.IsDead());
	}

	public List<StageObject> GetAliveDefenceTargetObject()
	{
		return stageObjects.FindAll(obj => obj is PlacementObject && ((PlacementObject)obj).IsDefenceTarget && !obj.IsDead());
	}

	/// <summary>
	/// 開始位置: the stage's player start, or the field's root when the stage has none
	/// (isPlayerStart false).
	/// </summary>
	public Transform GetStartTransform(out bool isPlayerStart)
	{
		PlayerStart start = FindObjectOfType<PlayerStart>();
		isPlayerStart = start != null;
		if (start != null)
		{
			return start.transform;
		}
		return (fieldRoot != null) ? fieldRoot.transform : null;
	}

	public CarryableObjectBase GetCarryableObject(int objectId)
	{
		return GetStageObject(objectId) as CarryableObjectBase;
	}

	/// <summary>
	/// 配置オブジェクトの生成. The prefab named obj_ and typeId in 8 digits, of the placement table
	/// typeId / 10000, gets the script that the placement object master names for it, goes under
	/// the field (unless isWorld) and is registered.
	/// </summary>
	public PlacementObject PopPlacementObject(int typeId, Vector3 pos, Quaternion rot, Vector3 scale, int eventId = -1, int objectId = -1, bool isWorld = false)
	{
		string name = string.Format("obj_{0:D8}", typeId);
		GameObject prefab = Singleton<ResourceManager>.I.Load(string.Format("StagePlacementObject/{0:D4}/Prefabs/{1}.prefab", typeId / 10000, name)) as GameObject;
		if (prefab == null)
		{
			return null;
		}
		GameObject obj = Instantiate(prefab, pos, rot) as GameObject;
		obj.name = name;
		if (!isWorld)
		{
			obj.transform.parent = (fieldRoot != null) ? fieldRoot.transform : transform;
		}
		obj.transform.localScale = scale;
		PlacementObject placement = obj.GetComponent<PlacementObject>();
		GlobalDataManager.PlacementObjectData data = Singleton<GlobalDataManager>.I.GetPlacementObjectData(typeId);
		if (placement == null && data != null && !string.IsNullOrEmpty(data.script))
		{
			placement = obj.AddComponent(data.script) as PlacementObject;
		}
		if (placement == null)
		{
			placement = obj.AddComponent<PlacementObject>();
		}
		placement.typeId = typeId;
		placement.objectId = objectId;
		placement.EventID = eventId;
		AddStageObject(placement);
		return placement;
	}

	public List<SwitchBase> GetSwitchs(int id)
	{
		return GetSwitchs(id, id);
	}

	/// <summary>
	/// The switches with an objectId from min to max.
	/// </summary>
	public List<SwitchBase> GetSwitchs(int min, int max)
	{
		return switchs.FindAll(o => min <= o.objectId && o.objectId <= max);
	}

	public List<PuzzleSwitchBase> GetPuzzleSwitches(int id)
	{
		return GetPuzzleSwitches(id, id);
	}

	public List<PuzzleSwitchBase> GetPuzzleSwitches(int min, int max)
	{
		return puzzleSwitches.FindAll(o => min <= o.objectId && o.objectId <= max);
	}

	/// <summary>
	/// 残りのフラグ: the flag switches not yet pressed.
	/// </summary>
	public List<FlagSwitch> GetInvalidFlagSwitchObject()
	{
		return switchs.FindAll(o => o is FlagSwitch && !o.IsValid).ConvertAll(o => (FlagSwitch)o);
	}

	#endregion Objects

	#region Stage

	/// <summary>
	/// ステージデータの読み込み待ち. InGameManager loads the stages' data; onComplete runs once it
	/// has finished and lets the StageManager update.
	/// </summary>
	public void LoadAsyncStageDataRequest(System.Action onComplete)
	{
		StartCoroutine(WaitStageData(onComplete));
	}

	private IEnumerator WaitStageData(System.Action onComplete)
	{
		while (!IsUpdate)
		{
			yield return null;
		}
		onComplete();
	}

	/// <summary>
	/// ステージの生成. The objects of the previous stage go; the stage's ground and the objects
	/// placed on its map come, then onComplete runs.
	/// </summary>
	public void CreateAsyncStageRequest(InGameManager.Stage stage, System.Action onComplete)
	{
		StartCoroutine(CreateAsyncStage(stage, onComplete));
	}

	private IEnumerator CreateAsyncStage(InGameManager.Stage stage, System.Action onComplete)
	{
		// 塔攻略: each stage is the tower's next floor; the stage that counted it is kept, so one set up again counts once.
		if (Singleton<InGameManager>.I.IsTowerAttack && Singleton<InGameManager>.I.TowerAttackStageId != stage.data.stageId)
		{
			Singleton<InGameManager>.I.TowerAttackStageId = stage.data.stageId;
			Singleton<InGameManager>.I.TowerAttackFloorLevel++;
		}
		Cleanup(false);
		eventsById.Clear();
		triggeredEventIds.Clear();
		if (FieldModel != null)
		{
			Destroy(FieldModel.gameObject);
		}
		GameObject field = new GameObject("Field");
		field.transform.parent = (fieldRoot != null) ? fieldRoot.transform : transform;
		FieldModel = field.AddComponent<FieldModel>();
		if (stage.map != null && stage.map.MapChipID != 0)
		{
			FieldModel.Setup(Singleton<ResourceManager>.I.Load(AssetModel.FieldTable.GetAssetPath(stage.map.MapChipID)) as TextAsset);
		}
		yield return null;

		List<InGameManager.PlacementObject> placements = new List<InGameManager.PlacementObject>(stage.placementObjects);
		placements.AddRange(stage.switchs.ConvertAll(o => (InGameManager.PlacementObject)o));
		placements.AddRange(stage.puzzleswitchs.ConvertAll(o => (InGameManager.PlacementObject)o));
		placements.AddRange(stage.flowerSpRecoveries.ConvertAll(o => (InGameManager.PlacementObject)o));
		placements.AddRange(stage.monitoringCameraObjects.ConvertAll(o => (InGameManager.PlacementObject)o));
		placements.AddRange(stage.quickSands.ConvertAll(o => (InGameManager.PlacementObject)o));
		placements.AddRange(stage.moveObjects.ConvertAll(o => (InGameManager.PlacementObject)o));
		placements.AddRange(stage.recoverCapsules.ConvertAll(o => (InGameManager.PlacementObject)o));
		foreach (InGameManager.PlacementObject data in placements)
		{
			PlacementObject.SaveData map = data.mapData;
			PlacementObject obj = PopPlacementObject(map.typeId, map.position, map.rotation, map.scale, map.eventId);
			if (obj != null)
			{
				obj.SetupQuestData(data);
			}
		}
		foreach (InGameManager.Door door in stage.doors)
		{
			Door obj = PopPlacementObject(door.mapData.typeId, door.mapData.position, door.mapData.rotation, door.mapData.scale, door.mapData.eventId) as Door;
			if (obj != null)
			{
				obj.SetupQuestData(door);
				obj.SetupDynamicGridObstacle();
			}
		}
		if (stage.map != null)
		{
			foreach (StageEvent.SaveData data in stage.map.Events)
			{
				TouchWarpBox.SaveData warp = data as TouchWarpBox.SaveData;
				if (warp == null)
				{
					CreateStageEvent<StageEvent>(data);
					continue;
				}
				TouchWarpBox box = CreateStageEvent<TouchWarpBox>(data);
				box.boxId = warp.boxId;
				box.gameObject.AddComponent<BoxCollider>().isTrigger = true;
				box.SetupWarpPointEffect();
			}
			foreach (EnemySpawnPoint.SaveData data in stage.map.EnemySpawnPoints)
			{
				EnemySpawnPoint point = CreateStageEvent<EnemySpawnPoint>(data);
				point.SpawnId = data.spawnId;
				point.Radius = data.radius;
			}
			foreach (TreasureBoxSpawnPoint.SaveData data in stage.map.TreasureBoxSpawnPoints)
			{
				CreateStageEvent<TreasureBoxSpawnPoint>(data).treasureId = data.treasureId;
			}
		}
		// The party comes in with the first stage, at the field's origin; on a later stage it comes out of
		// the warp box of StartEventId, or stands at the origin.
		Character myChara = Singleton<CharacterManager>.I.myChara;
		if (myChara == null)
		{
			yield return StartCoroutine(Singleton<InGameManager>.I.PopAsyncPlayers(field.transform, false));
			// The interface's character icons take the party that came in.
			Singleton<InGameManager>.I.SetupPlayersUI();
		}
		else
		{
			TouchWarpBox start = stageObjects.Find(o => o is TouchWarpBox && ((TouchWarpBox)o).boxId == StartEventId) as TouchWarpBox;
			foreach (Character friend in Singleton<InGameManager>.I.friends)
			{
				if (start != null)
				{
					PlaceBehind(start, friend);
				}
				else
				{
					friend.myTransform.position = field.transform.position;
				}
			}
		}
		yield return null;
		onComplete();
	}

	private T CreateStageEvent<T>(StageEvent.SaveData data) where T : StageEvent
	{
		GameObject obj = new GameObject(data.name);
		obj.transform.parent = (fieldRoot != null) ? fieldRoot.transform : transform;
		obj.transform.position = data.position;
		obj.transform.rotation = data.rotation;
		obj.transform.localScale = data.scale;
		T stageEvent = obj.AddComponent<T>();
		stageEvent.EventID = data.eventID;
		return stageEvent;
	}

	/// <summary>
	/// ステージ切り替え. Play moves to stage stageId and starts at event eventId, facing
	/// direction; the change goes to the other co-op clients with the state.
	/// </summary>
	public void ChangeStage(int stageId, int eventId, Vector3 direction)
	{
		StageManagerStateStageChange state = new StageManagerStateStageChange(this);
		state.StageId = stageId;
		state.EventId = eventId;
		state.Direction = direction;
		state.MaxStageObjectsId = nextObjectId - 1;
		state.QuestGameRestTime = Singleton<InGameManager>.I.QuestGameRestTime;
		stateContext.SetState(state, true);
	}

	/// <summary>
	/// ステージの環境 of map (by its name); a map without one has the plain environment.
	/// </summary>
	public static GlobalDataManager.StageEnvironment GetEnvironment(StageData map)
	{
		GlobalDataManager.StageEnvironment environment;
		if (map == null || !Singleton<GlobalDataManager>.I.stageEnvironments.TryGetValue(map.name, out environment))
		{
			environment = new GlobalDataManager.StageEnvironment();
		}
		return environment;
	}

	/// <summary>
	/// ステージ敵の事前生成. The current stage's enemies and the summons are made ahead, so that
	/// they appear without a load.
	/// </summary>
	public void PreCreateAllMonsters()
	{
		InGameManager.Stage stage = CurrentStage;
		if (stage != null)
		{
			foreach (InGameManager.Enemy enemy in stage.enemies)
			{
				if (!enemy.IsAlive)
				{
					continue;
				}
				if (enemy.param.IsHuman)
				{
					Singleton<CharacterManager>.I.PreCreateHumanMonster(enemy);
				}
				else
				{
					Singleton<CharacterManager>.I.PreCreateMonster(enemy);
				}
			}
		}
		Singleton<CharacterManager>.I.PreCreateAllSummonsMonster();
	}

	#endregion Stage

	#region Events

	/// <summary>
	/// イベントの登録. The first event of an id is the one GetStageEvent answers.
	/// </summary>
	public void OnStartEvent(StageEvent stageEvent)
	{
		if (!eventsById.ContainsKey(stageEvent.EventID))
		{
			eventsById.Add(stageEvent.EventID, stageEvent);
		}
	}

	public StageEvent GetStageEvent(int eventId)
	{
		StageEvent stageEvent;
		eventsById.TryGetValue(eventId, out stageEvent);
		return stageEvent;
	}

	/// <summary>
	/// 触れられたイベント. The enemies of the spawn points with this event id may appear.
	/// </summary>
	public void OnTouchEvent(StageEvent stageEvent)
	{
		triggeredEventIds.Add(stageEvent.EventID);
	}

	/// <summary>
	/// 攻撃されたイベント. Works as a touch.
	/// </summary>
	public void OnAttackEvent(StageEvent stageEvent)
	{
		triggeredEventIds.Add(stageEvent.EventID);
	}

	/// <summary>
	/// イベントの呼び出し. The enemies of the current stage that appear by themselves (no appear
	/// condition) and the closed treasure boxes that are not out yet appear at their spawn points,
	/// those of a spawn point with an event once that event was touched. Runs while the
	/// StageManager updates, or with isForce.
	/// </summary>
	public void UpdateEventTrigger(bool isForce = false)
	{
		InGameManager.Stage stage = CurrentStage;
		if (stage == null || (!isForce && !IsUpdate))
		{
			return;
		}
		Dictionary<int, List<InGameManager.Enemy>> spawns = new Dictionary<int, List<InGameManager.Enemy>>();
		foreach (InGameManager.Enemy enemy in stage.enemies)
		{
			if (enemy.isPopComplete || !enemy.IsAlive || enemy.data.appear != (int)Refer.AppearCondition.None)
			{
				continue;
			}
			EnemySpawnPoint point = GetEnemySpawnPoint(enemy.spawnPointId);
			if (point == null || (point.EventID != -1 && !triggeredEventIds.Contains(point.EventID)))
			{
				continue;
			}
			if (!spawns.ContainsKey(enemy.spawnPointId))
			{
				spawns.Add(enemy.spawnPointId, new List<InGameManager.Enemy>());
			}
			spawns[enemy.spawnPointId].Add(enemy);
		}
		foreach (KeyValuePair<int, List<InGameManager.Enemy>> pair in spawns)
		{
			foreach (InGameManager.Enemy enemy in pair.Value)
			{
				enemy.isPopComplete = true;
			}
			SpawnEnemies(pair);
		}
		foreach (InGameManager.TreasureBox box in stage.treasureBoxs)
		{
			if (box.isPopComplete || box.isOpened)
			{
				continue;
			}
			foreach (StageObject obj in stageObjects)
			{
				TreasureBoxSpawnPoint point = obj as TreasureBoxSpawnPoint;
				if (point != null && point.treasureId == box.data.spawnId && (point.EventID == -1 || triggeredEventIds.Contains(point.EventID)))
				{
					box.isPopComplete = true;
					point.PopTreasureBox(box);
					break;
				}
			}
		}
		// 全滅: with all the last stage's enemies dead the quest clears (the room owner decides for the co-op
		// clients); the player leaves any other stage through its warp box.
		if (!isForce && Singleton<InGameManager>.I.IsLastStage() && stage.enemies.TrueForAll(o => !o.IsAlive) && (!Singleton<CoopManager>.I.IsCoop || Singleton<CoopManager>.I.IsRoomOwner()))
		{
			// The floor reached is cleared; the state hands it and the time left to the co-op clients.
			Singleton<InGameManager>.I.TowerAttackFloorLevelCleared = Singleton<InGameManager>.I.TowerAttackFloorLevel;
			stateContext.SetState(new StageManagerStateStageClear(this) { questGameRestTime = Singleton<InGameManager>.I.QuestGameRestTime, questGameClearFloor = Singleton<InGameManager>.I.TowerAttackFloorLevel }, true);
		}
	}

	#endregion Events

	#region Warp

	/// <summary>
	/// The warp of the current stage's generate data whose spawn id is the box's boxId.
	/// </summary>
	public QuestGenerateModel.Stage.Warp GetWarpDataFromGenerate(TouchWarpBox box)
	{
		InGameManager.Stage stage = CurrentStage;
		if (stage == null || stage.data == null)
		{
			return null;
		}
		return stage.data.stageWarps.Find(o => o.spawnId == box.boxId);
	}

	/// <summary>
	/// ワープ. A warp to the current stage with a moveId moves the user's character to the box
	/// moveId; any other warp changes to the stage warpStageId, starting at moveId.
	/// </summary>
	public void OnTouchWarpBox(TouchWarpBox box)
	{
		QuestGenerateModel.Stage.Warp warp = GetWarpDataFromGenerate(box);
		if (warp == null || IsDuringWarp)
		{
			return;
		}
		if (warp.warpStageId == CurrentStage.data.stageId && warp.moveId != -1)
		{
			OnChangePosition(box, GetStageObjectId(Singleton<CharacterManager>.I.myChara));
			return;
		}
		IsDuringWarp = true;
		ChangeStage(warp.warpStageId, warp.moveId, box.myTransform.forward);
	}

	/// <summary>
	/// 座標変更. The object objectId comes out of the box of the warp's moveId: behind it by its
	/// depth and one character's width, facing away from it, as a player who enters by a warp box.
	/// </summary>
	public void OnChangePosition(TouchWarpBox box, int objectId)
	{
		StageObject obj = GetStageObject(objectId);
		QuestGenerateModel.Stage.Warp warp = GetWarpDataFromGenerate(box);
		if (obj == null || warp == null)
		{
			return;
		}
		foreach (StageObject stageObject in stageObjects)
		{
			TouchWarpBox target = stageObject as TouchWarpBox;
			if (target != null && target.boxId == warp.moveId)
			{
				PlaceBehind(target, obj);
				return;
			}
		}
	}

	private static void PlaceBehind(TouchWarpBox box, StageObject obj)
	{
		Transform to = box.myTransform;
		obj.myTransform.position = to.position - to.forward.normalized * (to.localScale.z + 0.42f);
		obj.myTransform.rotation = to.rotation * Quaternion.Euler(0f, 180f, 0f);
	}

	#endregion Warp

	#region Enemies

	/// <summary>
	/// 敵の出現. pair holds a spawn id and the enemies that appear there; answers the object ids
	/// of the spawned enemies, or null without such a spawn point.
	/// </summary>
	public int[] SpawnEnemies(KeyValuePair<int, List<InGameManager.Enemy>> pair, bool isPlayEffect = true)
	{
		EnemySpawnPoint point = GetEnemySpawnPoint(pair.Key);
		if (point == null)
		{
			return null;
		}
		List<int> ids = new List<int>();
		for (int i = 0; i < pair.Value.Count; ++i)
		{
			Character character = point.SpawnEnemy(pair.Value.Count, i, pair.Value[i], isPlayEffect);
			if (character != null)
			{
				ids.Add(GetStageObjectId(character));
			}
		}
		return ids.ToArray();
	}

	/// <summary>
	/// 召喚. The summoned monster appears on the summoner's side; answers its object id, -1 when
	/// none could be made.
	/// </summary>
	public int SpawnSummonsMonster(CharacterStatusSummonsMonster.Param param)
	{
		InGameManager.Enemy enemy = Singleton<CharacterManager>.I.CreateSummonsMonsterEnemyData(param);
		Monster monster = Singleton<CharacterManager>.I.PopSummonsMonster(enemy);
		return GetStageObjectId(monster);
	}

	/// <summary>
	/// 復活. The player of slot playerId comes back with full HP and no bad status; with
	/// isSendPacket the continue is this client's: it counts, and the other co-op clients get it and its tokens.
	/// </summary>
	public Player RevivePlayer(int playerId, bool isSendPacket, List<QuestGenerateModel.UserContinueToken> tokens)
	{
		Player player = Singleton<InGameManager>.I.players[playerId];
		if (player == null)
		{
			return null;
		}
		player.RecoverAllAbnormalStatus();
		player.Hp = player.MaxHp;
		player.Idle();
		if (!isSendPacket)
		{
			// Another client's continue, told by its packet: that client counts it.
			return player;
		}
		++Singleton<InGameManager>.I.result.TotalReviveNum;
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			Coop_Model_Continue packet = new Coop_Model_Continue();
			packet.playerId = playerId;
			packet.userContinueTokens = tokens;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet, packet.GetType());
		}
		return player;
	}

	#endregion Enemies

	#region Time

	/// <summary>
	/// ステージ時間の再開. The time kept so far goes on from now.
	/// </summary>
	public void KeepTime()
	{
		stageStartTime = Time.time;
	}

	public void ClearKeepTime()
	{
		stageStartTime = Time.time;
	}

	public void StopWarp()
	{
		IsDuringWarp = false;
	}

	#endregion Time

	#region Mission

	/// <summary>
	/// 失敗. The stage fails and its fail state takes over.
	/// </summary>
	public void FailMission()
	{
		IsFailed = true;
		stateContext.SetState(new StageManagerStateStageFail(this), true);
	}

	/// <summary>
	/// 撤退. The player leaves the stage, which has not failed; the fail state ends the quest.
	/// </summary>
	public void RetireMission()
	{
		IsFailed = false;
		stateContext.SetState(new StageManagerStateStageFail(this), true);
	}

	/// <summary>
	/// やり直し. isResult is true when asked from the result screen.
	/// </summary>
	public void RetryMission(bool isResult = true)
	{
		IsFailed = false;
		stateContext.SetState(new StageManagerStateStageRetry(this, isResult), true);
	}

	/// <summary>
	/// 後片付け. Removes the objects of the stage; with isAll the drop items go too.
	/// </summary>
	public void Cleanup(bool isAll)
	{
		foreach (StageObject obj in new List<StageObject>(stageObjects))
		{
			if (obj != null && !(obj is Character))
			{
				DestroyObject(obj);
			}
		}
		if (isAll)
		{
			foreach (DropItem item in dropItems)
			{
				if (item != null)
				{
					Destroy(item.gameObject);
				}
			}
			dropItems.Clear();
		}
	}

	/// <summary>
	/// BGM. The map's music plays from its start.
	/// </summary>
	public void PlayBGM(float fadeTime)
	{
		StageData map = Map;
		if (map == null || string.IsNullOrEmpty(map.DefaultBgmID))
		{
			return;
		}
		SoundManager.BGM bgm = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM), map.DefaultBgmID);
		Singleton<SoundManager>.I.Play(bgm, true);
	}

	#endregion Mission
}

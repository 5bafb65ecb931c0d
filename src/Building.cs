/*
 * Grid cells PosX and PosZ are turned into world positions by GetFieldPosition, and the model
 * child is placed at the centre of the footprint so that it sits inside the cells. Update runs the
 * current state and refreshes ProductionValue every frame. While a move mode is set, it also eases
 * the transform toward the cell that the drag handlers pick. OnMovingEnd reads the move menu's
 * choice and then asks TownManager to build, move or restore the building. Production needs the
 * level info that UpdateBuildingActionInfo caches; until that call, GetProductionValue returns
 * false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 施設
/// A building on the town field: its master data, its placed info from the server, its place on the
/// grid and the model that shows it. The building's own state (idle, under construction, finished)
/// runs in its StateContext; moving it runs through OnMoving and OnMovingEnd.
/// </summary>
public class Building : StageObject
{
	/// <summary>
	/// 施設の状態 (TownModel.BuiltBuildingInfo.status)
	/// </summary>
	public static class Status
	{
		public const int Construction		= (int)Refer.TownBuildingStatusType.Construction;	// 建築中
		public const int Complecated		= (int)Refer.TownBuildingStatusType.Complecated;	// 完成
		public const int Waste				= (int)Refer.TownBuildingStatusType.Waste;			// 撤去中
		public const int LevelUp			= (int)Refer.TownBuildingStatusType.LevelUp;		// 強化中
		public const int Keep				= (int)Refer.TownBuildingStatusType.Keep;			// 倉庫
		/// <summary>
		/// Derived as Keep + 1 rather than read from Refer.TownBuildingStatusType, so it follows
		/// whatever value Keep has.
		/// </summary>
		public const int ComplatedFukuro	= Keep + 1;											// 完成して袋で待っている
	}

	/// <summary>
	/// 施設のカテゴリー (BuildingModel.Param.category). Walls show no level.
	/// </summary>
	public enum BuildType
	{
		/// <summary>
		/// GATE is 6, and the members after it count on from there, so BASE is 7 and UTILITY is 8.
		/// </summary>
		WALL = 4,
		GATE = 6,
		BASE,
		UTILITY,
	}

	/// <summary>
	/// 施設の種類 (bId)
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// These values are compared with Data.bId. They are not in order: TownMissionBoard is 2
		/// and ExploreEntrance is 43.
		/// </summary>
		CityBase			= 0,
		GoldMine			= 18,
		TownMissionBoard	= 2,
		ExploreEntrance		= 43,
	}

	/// <summary>
	/// 建築中の足場モデル (TownManager.constructModelNames)
	/// </summary>
	public enum ConstructionType
	{
		/// <summary>
		/// The three model enums list the sizes in the same order, so one size has the same index
		/// in each; N3xN2 is 2 in all of them.
		/// </summary>
		Construct_N1xN1 = 0,
		Construct_N2xN2,
		Construct_N3xN2,
		Construct_N3xN3,
		Construct_N4xN3,
		Construct_N5xN4,
	}

	/// <summary>
	/// 袋のモデル (TownManager.fukuroModelNames)
	/// </summary>
	public enum FukuroType
	{
		Fukuro_N1xN1 = 0,
		Fukuro_N2xN2,
		Fukuro_N3xN2,
		Fukuro_N3xN3,
		Fukuro_N4xN3,
		Fukuro_N5xN4,
	}

	/// <summary>
	/// 完成モデル (TownManager.completeModelNames)
	/// </summary>
	public enum CompleteType
	{
		Complete_N1xN1 = 0,
		Complete_N2xN2,
		Complete_N3xN2,
		Complete_N3xN3,
		Complete_N4xN3,
		Complete_N5xN4,
	}

	/// <summary>
	/// 置き場所の移動
	/// </summary>
	public enum MoveMode
	{
		None = 0,		// 置いたまま
		Construct,		// 建てる場所を決めている
		BuildingMove,	// 移動中
		StorageMove,	// 倉庫から出して置き場所を決めている
	}

	/// <summary>
	/// 1マスの大きさ
	/// </summary>
	public const float GridSize = 2.0f;

	/// <summary>
	/// Set on the prefab. Awake only hides progressObject, and only when it is set.
	/// </summary>
	[SerializeField]
	private GameObject progressObject;
	[SerializeField]
	private UISlider progressSlider;
	[SerializeField]
	private UILabel progressLabel;

	public GameObject ProgressObject { get { return progressObject; } }
	public UISlider ProgressSlider { get { return progressSlider; } }
	public UILabel ProgressLabel { get { return progressLabel; } }

	/// <summary>
	/// Created in Awake. Update and OnDestroy use it without a null check.
	/// </summary>
	public StateContext<Building> StateContext { get; private set; }

	public BuildingModel.Param Data { get; set; }
	public TownModel.BuiltBuildingInfo Info { get; set; }
	public TownMasterModel.UnionInfo UnionInfo { get; set; }
	public TownMasterModel.TradeShopInfo trade_shop_info;

	public int Level { get; set; }
	/// <summary>
	/// Footprint width and depth in cells. World sizes are these values times GridSize, so GridX 3
	/// spans 6 units.
	/// </summary>
	public int GridX { get; set; }
	public int GridZ { get; set; }
	/// <summary>
	/// The footprint's lowest x and z cell, which GetRect uses as its origin. Only SetPosition
	/// changes these, and it does no clamping.
	/// </summary>
	public int PosX { get; private set; }
	public int PosZ { get; private set; }

	/// <summary>
	/// RotateModelObject turns the model by 90 degrees times this value.
	/// </summary>
	public Refer.TownDirectionType DirectionType { get; set; }
	/// <summary>
	/// 向きをサーバーに送る必要がある
	/// </summary>
	public bool IsUpdateDirectionType { get; set; }

	/// <summary>
	/// 建築(強化、撤去)中
	/// </summary>
	public bool isStartup = false;
	public bool isPlaySelectSE = true;

	public GameObject ModelObject { get; private set; }
	/// <summary>
	/// 作業している大工
	/// </summary>
	public Character Character { get; private set; }

	public DateTime ConstructStartTime { get; set; }
	public DateTime ProductionStartTime { get; set; }
	public int ProductionValue { get; set; }

	public MoveMode MoveStateMode { get; private set; }

	/// <summary>
	/// isSelect brightens the model in ApplyColor. isDragging is true only while a drag that began
	/// on this building's field rect is in progress during a move.
	/// </summary>
	private bool isSelect = false;
	private bool isDragging = false;
	/// <summary>
	/// The cell held when OnMoving was called. A cancelled BuildingMove snaps back to it.
	/// </summary>
	private int movePrevPosX;
	private int movePrevPosZ;
	// 今のレベルの施設情報(生産量)
	private BuildingModel.BuildingInfo actionInfo;

	protected override void Awake()
	{
		base.Awake();
		StateContext = new StateContext<Building>();
		// With MoveMode.None, Update does not ease the transform until OnMoving sets a mode.
		MoveStateMode = MoveMode.None;
		if (null != progressObject)
		{
			progressObject.SetActive(false);
		}
	}

	void OnEnable()
	{
		// Every enabled building hears every drag, so each handler first checks its own move mode.
		// Unsubscribing in OnDisable keeps a disabled or destroyed building out of these events.
		Gesture.onDraggingStartE += OnDraggingStart;
		Gesture.onDraggingE += OnDragging;
		Gesture.onDraggingEndE += OnDraggingEnd;
	}

	void OnDisable()
	{
		Gesture.onDraggingStartE -= OnDraggingStart;
		Gesture.onDraggingE -= OnDragging;
		Gesture.onDraggingEndE -= OnDraggingEnd;
	}

	protected override void Update()
	{
		StateContext.Update();

		int nowValue, maxValue;
		// ProductionValue keeps its last value whenever production is not available.
		if (GetProductionValue(out nowValue, out maxValue))
		{
			ProductionValue = nowValue;
		}

		if (MoveMode.None != MoveStateMode)
		{
			// Moves half the remaining distance each frame: 4 units away becomes 2, then 1.
			UpdatePosition(0.5f, false);
		}
	}

	protected override void OnDestroy()
	{
		// The state is torn down first, and the model second, before base cleanup.
		StateContext.OnDestroy();
		DestroyModelObject();
		base.OnDestroy();
	}

	#region 位置

	/// <summary>
	/// グリッドの座標からフィールドの座標を取得. The field is centred on the origin, as in
	/// TownManager.GetFieldRect.
	/// </summary>
	public static Vector3 GetFieldPosition(int x, int z)
	{
		// With fieldXMax 20, cell x 5 gives 5 * 2 - 20 = -10, and cell 0 lies at -20.
		TownMasterModel.Param master = Singleton<GlobalDataManager>.I.townMaster;
		return new Vector3(x * GridSize - master.fieldXMax, 0.0f, z * GridSize - master.fieldZMax);
	}

	/// <summary>
	/// グリッド上の矩形 (x, z, 幅, 奥行き)
	/// </summary>
	public Rect GetRect()
	{
		return new Rect(PosX, PosZ, GridX, GridZ);
	}

	/// <summary>
	/// フィールド上の矩形 (world x and z)
	/// </summary>
	public Rect GetFieldRect()
	{
		Vector3 pos = GetFieldPosition(PosX, PosZ);
		// In world units. OnDraggingStart tests the finger's ground point against this rect.
		return new Rect(pos.x, pos.z, GridX * GridSize, GridZ * GridSize);
	}

	/// <summary>
	/// 施設の正面(手前)の位置
	/// </summary>
	public Vector3 GetFrontPosition()
	{
		// The middle of the footprint's x extent, one cell toward -z. For GridX 3 the offset is
		// (3, 0, -2).
		return GetFieldPosition(PosX, PosZ) + new Vector3(GridX * GridSize * 0.5f, 0.0f, -GridSize);
	}

	/// <summary>
	/// 置き場所を設定. isMoveNow moves the object at once; otherwise UpdatePosition takes it there.
	/// </summary>
	public void SetPosition(int x, int z, bool isMoveNow)
	{
		PosX = x;
		PosZ = z;
		if (isMoveNow)
		{
			UpdatePosition(1.0f, true);
		}
	}

	/// <summary>
	/// 置き場所へ近づける. rate 1 puts it there.
	/// </summary>
	public void UpdatePosition(float rate, bool isForce)
	{
		Vector3 target = GetFieldPosition(PosX, PosZ);
		// Snaps the building to the cell on force or on any rate of 1 or more; smaller rates lerp
		// toward it.
		if (isForce || 1.0f <= rate)
		{
			transform.position = target;
			return;
		}
		transform.position = Vector3.Lerp(transform.position, target, rate);
	}

	#endregion

	#region モデル

	public void CreateModelObject(string modelId)
	{
		// A load that returns null leaves the current model as it is. Otherwise the new model
		// always takes the building's direction.
		GameObject prefab = Singleton<ResourceManager>.I.Load(Singleton<TownManager>.I.GetPrefabPath(modelId)) as GameObject;
		if (null == prefab)
		{
			return;
		}
		SetModelObject(Instantiate(prefab) as GameObject, true);
	}

	public void CreateModelObjectAsync(string modelId, bool isApplyDirection, Action<GameObject> onComplete)
	{
		StartCoroutine(CoroutineCreateModelObject(modelId, isApplyDirection, onComplete));
	}

	/// <summary>
	/// モデルを読み込んで差し替える. isApplyDirection turns the new model to the building's
	/// direction.
	/// </summary>
	public IEnumerator CoroutineCreateModelObject(string modelId, bool isApplyDirection, Action<GameObject> onComplete)
	{
		GameObject prefab = null;
		// Waits for TownManager's async load, whose callback fills prefab.
		yield return StartCoroutine(Singleton<TownManager>.I.LoadAsyncPrefab(modelId, (obj) => { prefab = obj; }));

		GameObject model = null;
		if (null != prefab)
		{
			model = Instantiate(prefab) as GameObject;
			SetModelObject(model, isApplyDirection);
		}

		// onComplete gets null when the load failed, and the old model stays.
		if (null != onComplete)
		{
			onComplete(model);
		}
	}

	private void SetModelObject(GameObject model, bool isApplyDirection)
	{
		// Replaces any current model, so a building holds at most one model.
		DestroyModelObject();

		ModelObject = model;
		ModelObject.transform.parent = transform;
		ModelObject.transform.localScale = Vector3.one;
		foreach (Transform t in ModelObject.GetComponentsInChildren<Transform>(true))
		{
			// Every child, including inactive ones, goes on the StageObject layer.
			t.gameObject.layer = LayerMask.NameToLayer("StageObject");
		}

		// タップ判定
		if (null == ModelObject.GetComponentInChildren<Collider>())
		{
			// Fallback tap box covering the whole footprint, one cell high. The centre is lifted
			// half a cell so the box rests on the ground.
			BoxCollider box = ModelObject.AddComponent<BoxCollider>();
			box.size = new Vector3(GridX * GridSize, GridSize, GridZ * GridSize);
			box.center = new Vector3(0.0f, GridSize * 0.5f, 0.0f);
		}

		// The building's origin is the footprint corner, so the model is centred by half the
		// footprint.
		ModelObject.transform.localPosition = new Vector3(GridX * GridSize * 0.5f, 0.0f, GridZ * GridSize * 0.5f);
		if (isApplyDirection)
		{
			RotateModelObject();
		}
		// Each new model gets the town colour, and the selected tint when selected.
		ApplyColor();
	}

	public void DestroyModelObject()
	{
		if (null != ModelObject)
		{
			Destroy(ModelObject);
			// Cleared at once so that later checks see no model, even though Destroy happens later
			// in the frame.
			ModelObject = null;
		}
	}

	/// <summary>
	/// 向きをモデルに反映. The model turns about the centre of its footprint.
	/// </summary>
	public void RotateModelObject()
	{
		if (null == ModelObject)
		{
			return;
		}
		// The position is reset before rotating so the model pivots at the footprint centre.
		ModelObject.transform.localPosition = new Vector3(GridX * GridSize * 0.5f, 0.0f, GridZ * GridSize * 0.5f);
		// DirectionType 2 gives 180 degrees about y.
		ModelObject.transform.localRotation = Quaternion.Euler(0.0f, 90.0f * (int)DirectionType, 0.0f);
	}

	/// <summary>
	/// 街の色 (夜のテーマ). A selected building is drawn brighter.
	/// </summary>
	private void ApplyColor()
	{
		if (null == ModelObject || !Singleton<TownManager>.IsValid())
		{
			return;
		}
		Color color = Singleton<TownManager>.I.buildingColor;
		if (isSelect)
		{
			// A selected building is drawn halfway between the town colour and white.
			color = Color.Lerp(color, Color.white, 0.5f);
		}
		foreach (Renderer r in ModelObject.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material mat in r.materials)
			{
				mat.SetColor("_Color", color);
			}
		}
	}

	public void PlayCompleteEffect()
	{
		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.FireWorks, transform);
		if (null != effect)
		{
			// The effect goes to the model's position when there is a model, and otherwise to the
			// building's.
			effect.Position = (null != ModelObject) ? ModelObject.transform.position : transform.position;
			effect.PlayDefault();
		}
	}

	#endregion

	#region 状態

	public void OnIdle()
	{
		StateContext.SetState(new BuildingStateIdle(this));
	}

	/// <summary>
	/// 建築(強化、撤去)開始. isWorking puts the carpenter straight to work on top of it, as when
	/// the town is loaded with the building already under construction.
	/// </summary>
	public void OnConstruction(bool isWorking = false)
	{
		BuildingStateConstruction state = new BuildingStateConstruction(this);
		state.IsWorking = isWorking;
		StateContext.SetState(state);
	}

	/// <summary>
	/// 建築完了. The carpenter goes home; the building waits for a tap to finish.
	/// </summary>
	public void OnConstructionComplete(bool bNow)
	{
		if (null != Character)
		{
			// Only a TownCarpenterController is sent back, but Character is cleared in every case.
			TownCarpenterController controller = Character.controller as TownCarpenterController;
			if (null != controller)
			{
				controller.ReturnBackCityBase();
			}
			SetCharacter(null);
		}

		BuildingStateConstructionComplete state = new BuildingStateConstructionComplete(this);
		// The bNow argument is passed on as the state's Skip flag.
		state.Skip = bNow;
		StateContext.SetState(state);
	}

	public void SetCharacter(Character character)
	{
		Character = character;
	}

	public void SetSelect(bool select)
	{
		isSelect = select;
		ApplyColor();
	}

	public void OnSelect()
	{
		// Selection is ignored while the building is being moved.
		if (MoveMode.None != MoveStateMode)
		{
			return;
		}

		// 建てる前の施設は置き場所決めから
		if (null == Info && !isStartup)
		{
			Singleton<TownManager>.I.BuildingMenu.Close();
			OnMoving(MoveMode.Construct);
			return;
		}

		BuildingStateBase state = StateContext.CurrentState as BuildingStateBase;
		if (null != state)
		{
			state.OnSelect();
		}
		else
		{
			// Without a BuildingStateBase, selecting only tints the model.
			SetSelect(true);
		}
	}

	public void OnUnselect()
	{
		BuildingStateBase state = StateContext.CurrentState as BuildingStateBase;
		if (null != state)
		{
			state.OnUnselect();
		}
		else
		{
			SetSelect(false);
		}
	}

	#endregion

	#region 移動

	public void OnMoving(MoveMode mode)
	{
		MoveStateMode = mode;
		// The cell is saved so that a cancelled BuildingMove can return to it.
		movePrevPosX = PosX;
		movePrevPosZ = PosZ;
		SetSelect(true);

		// The arrows are offset to the footprint centre, and the move menu opened here later sets
		// the selectType read in OnMovingEnd.
		Singleton<TownManager>.I.SetArrows(transform, GridX * GridSize * 0.5f, GridZ * GridSize * 0.5f);
		Singleton<TownManager>.I.SetArrowsEnable(true);
		Singleton<TownManager>.I.MoveMenu.Open(this);
	}

	/// <summary>
	/// 移動終了. BuildingMoveMenu.selectType tells whether the place was decided or cancelled.
	/// </summary>
	public void OnMovingEnd()
	{
		// The mode is read before it is reset, because the switch below needs the old mode.
		MoveMode mode = MoveStateMode;
		MoveStateMode = MoveMode.None;
		isDragging = false;

		TownManager manager = Singleton<TownManager>.I;
		manager.SetArrowsEnable(false);
		manager.ResetArrows();
		// The camera is re-enabled here even if a drag was still in progress.
		manager.MainCamera.IsEnableMove = true;

		bool isDecide = (BuildingMoveMenu.SelectType.Decide == manager.MoveMenu.selectType);
		switch (mode)
		{
		case MoveMode.Construct:
			if (!isDecide)
			{
				// This returns early, so a cancelled placement skips the OnUnselect below.
				manager.CancelSelectBuilding(this);
				manager.DestroyConstructBuilding();
				return;
			}
			manager.ClearConstructBuilding();
			BuildingModel.BuildingInfo info = GetBuildingInfo();
			// A level entry with a positive crystal value goes through the crystal build request.
			if (null != info && 0 < info.crystal)
			{
				manager.RequestServerConstructCrystalBuilding(this);
			}
			else
			{
				manager.RequestServerConstructBuilding(this);
			}
			break;
		case MoveMode.BuildingMove:
			if (!isDecide)
			{
				SetPosition(movePrevPosX, movePrevPosZ, true);
			}
			else if (movePrevPosX != PosX || movePrevPosZ != PosZ)
			{
				// Nothing is sent when the building ends on the cell where it started.
				manager.RequestServerMoveBuilding(this, false);
			}
			break;
		case MoveMode.StorageMove:
			// A cancelled StorageMove sends no request.
			if (isDecide)
			{
				manager.RequestServerMoveBuilding(this, true);
			}
			break;
		}

		manager.CancelSelectBuilding(this);
		OnUnselect();
	}

	void OnDraggingStart(DragInfo info)
	{
		if (MoveMode.None == MoveStateMode)
		{
			return;
		}
		// 施設の上から動かしたときだけ施設を運ぶ. Elsewhere the drag moves the camera.
		Vector3 pos;
		// A drag that starts off the building's rect leaves isDragging false, so the camera keeps
		// moving.
		if (!GetGroundPosition(info.pos, out pos))
		{
			return;
		}
		if (!GetFieldRect().Contains(new Vector2(pos.x, pos.z)))
		{
			return;
		}
		isDragging = true;
		Singleton<TownManager>.I.MainCamera.IsEnableMove = false;
	}

	void OnDragging(DragInfo info)
	{
		if (!isDragging || MoveMode.None == MoveStateMode)
		{
			return;
		}
		Vector3 pos;
		if (!GetGroundPosition(info.pos, out pos))
		{
			return;
		}
		// 指の下に施設の中心がくるマス
		TownMasterModel.Param master = Singleton<GlobalDataManager>.I.townMaster;
		// Finds the footprint corner that centres the building under the finger. With fieldXMax
		// 20, pos.x -8.6 and GridX 2: 11.4 / 2 - 1 = 4.7, which rounds to 5.
		int x = Mathf.RoundToInt((pos.x + master.fieldXMax) / GridSize - GridX * 0.5f);
		int z = Mathf.RoundToInt((pos.z + master.fieldZMax) / GridSize - GridZ * 0.5f);
		int min, max;
		if (Singleton<TownManager>.I.GetPieceValidRangeX(z, out min, out max) && 0 < min)
		{
			// Keeps the footprint inside the valid range. With min 2, max 10 and GridX 3, x stays
			// between 2 and 8, so it covers cells 8 to 10. Max keeps the upper bound at least min
			// when the footprint is wider than the range.
			x = Mathf.Clamp(x, min, Mathf.Max(min, max - GridX + 1));
		}
		// The z range is looked up with the x already clamped.
		if (Singleton<TownManager>.I.GetPieceValidRengeZ(x, out min, out max))
		{
			z = Mathf.Clamp(z, min, Mathf.Max(min, max - GridZ + 1));
		}
		// Only the cell changes here; Update eases the transform toward it.
		SetPosition(x, z, false);
	}

	/// <summary>
	/// 画面の位置の下の地面 (the field's ground plane, y = 0)
	/// </summary>
	private static bool GetGroundPosition(Vector2 screenPos, out Vector3 pos)
	{
		pos = Vector3.zero;
		Ray ray = Singleton<CameraManager>.I.root3D.ScreenPointToRay(screenPos);
		// A ray that points level or upward never meets the y = 0 plane.
		if (0.0f <= ray.direction.y)
		{
			return false;
		}
		// The hit is at distance -origin.y / direction.y. For origin y 10 and direction y -0.5
		// that is 20.
		pos = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
		return true;
	}

	void OnDraggingEnd(DragInfo info)
	{
		// Only the building whose drag started on it resets the camera lock.
		if (!isDragging)
		{
			return;
		}
		isDragging = false;
		Singleton<TownManager>.I.MainCamera.IsEnableMove = true;
	}

	#endregion

	#region 情報

	/// <summary>
	/// 今のレベルの施設情報
	/// </summary>
	public BuildingModel.BuildingInfo GetBuildingInfo()
	{
		// Picks the level entry whose bLevel equals the current Level.
		return Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == Level);
	}

	/// <summary>
	/// レベルに合わせて施設の行動(生産)情報を更新
	/// </summary>
	public void UpdateBuildingActionInfo()
	{
		// The cache must be refreshed after Level changes, because GetProductionValue reads only
		// the cached entry.
		actionInfo = GetBuildingInfo();
	}

	public static IEnumerator UpdateBuildingActionInfo(List<Building> buildings)
	{
		foreach (Building building in buildings)
		{
			building.UpdateBuildingActionInfo();
		}
		// All buildings are updated in the first step; the coroutine never yields a frame.
		yield break;
	}

	/// <summary>
	/// 生産量. The rate (addMoney or addSoul) is per minute of the time spent since the last
	/// collection, capped by the maximum. False when the building produces nothing now.
	/// </summary>
	public bool GetProductionValue(out int nowValue, out int maxValue)
	{
		nowValue = 0;
		maxValue = 0;
		// This returns false before the data, info or level cache exist, and while the building is
		// being built, upgraded or removed.
		if (null == Data || null == Info || null == actionInfo || isStartup)
		{
			return false;
		}

		float rate = 0.0f;
		switch ((Refer.BuildingResourceType)Data.resourceType)
		{
		case Refer.BuildingResourceType.Money:
			rate = actionInfo.addMoney;
			maxValue = actionInfo.addMoneyMax;
			break;
		case Refer.BuildingResourceType.Soul:
			rate = actionInfo.addSoul;
			maxValue = actionInfo.addSoulMax;
			break;
		default:
			return false;
		}
		// A zero rate or zero maximum means no production for this level.
		if (0 >= rate || 0 >= maxValue)
		{
			return false;
		}

		// Earlier saved time plus the time since ProductionStartTime. With spendTime 00:30:00, 15
		// more minutes and rate 2, the value is 45 * 2 = 90, capped at a max of 60. A spendTime
		// that TimeSpan.Parse cannot read throws.
		TimeSpan spend = string.IsNullOrEmpty(Info.spendTime) ? TimeSpan.Zero : TimeSpan.Parse(Info.spendTime);
		spend += TownManager.GetNowDateTime() - ProductionStartTime;
		nowValue = Mathf.Min(maxValue, (int)(spend.TotalMinutes * rate));
		return true;
	}

	/// <summary>
	/// 受け取れる生産物がある
	/// </summary>
	public bool IsAccumulateProduction()
	{
		int nowValue, maxValue;
		return GetProductionValue(out nowValue, out maxValue) && 0 < nowValue;
	}

	/// <summary>
	/// 生産物の受け取り
	/// </summary>
	public void PickingProductionValue()
	{
		if (!IsAccumulateProduction())
		{
			return;
		}
		// The start time is reset locally before the server request is made.
		ProductionStartTime = TownManager.GetNowDateTime();
		Singleton<TownManager>.I.RequestGetGoldValue(this);
	}

	public bool IsTownMissionBoard()
	{
		return null != Data && (int)Type.TownMissionBoard == Data.bId && !isStartup;
	}

	public bool IsExploreEntrance()
	{
		// Also requires the global explore-open flag.
		return null != Data && (int)Type.ExploreEntrance == Data.bId && !isStartup && Singleton<GlobalDataManager>.I.isExploreOpen;
	}

	public bool IsTradeShop()
	{
		// Open only when the trade shop info allows trade at the current town time.
		return null != trade_shop_info && !isStartup && trade_shop_info.EnableOpenTrade(TownManager.GetNowDateTime());
	}

	/// <summary>
	/// 合成できる施設
	/// </summary>
	public bool IsComposeEnable()
	{
		// Needs union info, server info, and a non-zero enableUnion on the town data.
		return null != UnionInfo && null != Info && 0 != Singleton<TownManager>.I.Data.enableUnion;
	}

	#endregion
}

/*
 * Each LateUpdate places the camera at lookPosition plus the offset of a polar coordinate and
 * turns it to face lookPosition. Gestures and the mode setups only change targets (DragEndPos,
 * endPolar, endFovY), and LateUpdate eases the live values toward them, so input shows over
 * several frames. Walk mode reads walkPolar, which nothing eases, while the other modes read
 * editPolar. Gesture handlers are added in OnEnable and removed in OnDisable, so a disabled camera
 * ignores drags and pinches.
 */
using UnityEngine;

/// <summary>
/// 街のカメラ
/// Looks down on the town from the polar EditPolar around a look point. In edit mode a drag moves the
/// look point over the field and a pinch zooms; in walk mode, and whenever TargetCharacter is set, the
/// look point follows that character; in complete mode it circles a finished building. EditPolar
/// eases toward endPolar, the look point toward lookPositionEnd.
/// </summary>
public class TownCamera : FieldCamera
{
	public enum Mode
	{
		Edit,
		Walk,
		Complete,
	}

	/// <summary>
	/// Only SetDistance clamps to this range; the EditPolar setter takes any distance as given.
	/// </summary>
	public const float kMaxDistance = 80.0f;
	public const float kMinDistance = 10.0f;
	public const float defaultDistance = 40.0f;
	public const float defaultRotationH = 240.0f;
	public const float maxRotationH = 300.0f;
	private const float defaultRotationV = 45.0f;
	private const float defaultFovY = 30.0f;
	private const float walkDistance = 10.0f;
	private const float walkRotationV = 65.0f;
	private const float completeDistance = 20.0f;
	// 完成演出で回る速さ(度/秒)
	private const float completeRotateSpeed = 20.0f;
	// ドラッグ量(ピクセル)から移動量への係数
	private const float dragScale = 0.002f;
	/// <summary>
	/// A pinch shortens the target distance by magnitude times 0.05, so a magnitude of 100 takes it
	/// from 40 to 35.
	/// </summary>
	private const float pinchScale = 0.05f;
	/// <summary>
	/// This fraction of the remaining gap is closed each frame, whatever the frame time: a 10-unit
	/// gap becomes 8 after one frame and about 6.4 after two.
	/// </summary>
	private const float lookLerpRate = 0.2f;

	public Mode NowMode { get; private set; } = Mode.Edit;

	public bool IsEnableMove { get; set; } = true;
	public bool IsEnableZoom { get; set; } = true;
	/// <summary>
	/// EditPolar takes endPolar at once instead of easing toward it.
	/// </summary>
	public bool IsPolarDirect { get; set; }

	/// <summary>
	/// ドラッグで決めた注視点
	/// </summary>
	public Vector3 DragEndPos { get; set; }
	/// <summary>
	/// 今の注視点
	/// </summary>
	public Vector3 lookPosition;
	/// <summary>
	/// 注視点の行き先 (DragEndPos kept inside the field)
	/// </summary>
	public Vector3 lookPositionEnd;

	public Polar endPolar = new Polar(defaultDistance, defaultRotationV, defaultRotationH);
	public float endFovY = defaultFovY;

	private Polar editPolar = new Polar(defaultDistance, defaultRotationV, defaultRotationH);
	/// <summary>
	/// 今の極座標. Setting it also sets endPolar, so a scripted move is followed exactly.
	/// </summary>
	public Polar EditPolar
	{
		get { return editPolar; }
		set
		{
			editPolar = (Polar)value.Clone();
			endPolar = (Polar)value.Clone();
		}
	}

	private Polar walkPolar = new Polar(walkDistance, walkRotationV, defaultRotationH);
	private Building completeTarget;
	private Vector2 dragPrevPos;
	private bool isDragging;

	void OnEnable()
	{
		Gesture.onDraggingStartE += OnDraggingStart;
		Gesture.onDraggingE += OnDragging;
		Gesture.onDraggingEndE += OnDraggingEnd;
		Gesture.onPinchE += OnPinch;
	}

	void OnDisable()
	{
		Gesture.onDraggingStartE -= OnDraggingStart;
		Gesture.onDraggingE -= OnDragging;
		Gesture.onDraggingEndE -= OnDraggingEnd;
		Gesture.onPinchE -= OnPinch;
	}

	#region Mode

	public void SetDefault()
	{
		endPolar = new Polar(defaultDistance, defaultRotationV, defaultRotationH);
		endFovY = defaultFovY;
		IsEnableMove = true;
		IsEnableZoom = true;
	}

	public void SetupEditMode(Vector3 position)
	{
		NowMode = Mode.Edit;
		TargetCharacter = null;
		completeTarget = null;
		DragEndPos = lookPosition = lookPositionEnd = position;
		SetDefault();
	}

	public void SetupWalkMode(Character character)
	{
		NowMode = Mode.Walk;
		TargetCharacter = character;
		// The new walkPolar keeps the current horizontal angle, so the view does not swing round
		// when walking starts.
		walkPolar = new Polar(walkDistance, walkRotationV, editPolar.h);
		lookPosition = lookPositionEnd = character.transform.position;
	}

	public void SetupCompleteMode(Building target)
	{
		NowMode = Mode.Complete;
		TargetCharacter = null;
		completeTarget = target;
		// Only the distance changes here; LateUpdate turns endPolar.h by 20 degrees a second while
		// the building's model exists.
		endPolar.d = completeDistance;
	}

	/// <summary>
	/// 行き先をすぐに反映
	/// </summary>
	public void Apply()
	{
		editPolar = (Polar)endPolar.Clone();
		// DragEndPos overrides any pending look target, so callers set DragEndPos before calling
		// Apply.
		lookPosition = lookPositionEnd = DragEndPos;
		camera.fieldOfView = endFovY;
		UpdateTransform();
	}

	public void SetDistance(float distance)
	{
		endPolar.d = Mathf.Clamp(distance, kMinDistance, kMaxDistance);
	}

	public void SetRotateH(float rotateH)
	{
		endPolar.h = rotateH;
	}

	public Polar GetCurrentModePolar()
	{
		return (Mode.Walk == NowMode) ? walkPolar : editPolar;
	}

	#endregion

	void LateUpdate()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

		// A set TargetCharacter overrides DragEndPos in every mode, so any drag result is
		// discarded.
		if (null != TargetCharacter)
		{
			DragEndPos = TargetCharacter.transform.position;
		}
		else if (Mode.Complete == NowMode && null != completeTarget && null != completeTarget.ModelObject)
		{
			DragEndPos = completeTarget.ModelObject.transform.position;
			endPolar.h += completeRotateSpeed * deltaTime;
		}

		lookPositionEnd = DragEndPos;
		// The look target is clamped to the field only in edit mode with a townMaster loaded.
		// DragEndPos itself is not clamped, so dragging past the edge keeps adding up and must be
		// undone before the view moves back.
		if (Mode.Edit == NowMode && Singleton<TownManager>.IsValid() && Singleton<GlobalDataManager>.I.townMaster != null)
		{
			Rect field = Singleton<TownManager>.I.GetFieldRect();
			lookPositionEnd.x = Mathf.Clamp(lookPositionEnd.x, field.xMin, field.xMax);
			lookPositionEnd.z = Mathf.Clamp(lookPositionEnd.z, field.yMin, field.yMax);
		}
		lookPosition = Vector3.Lerp(lookPosition, lookPositionEnd, lookLerpRate);

		if (IsPolarDirect)
		{
			editPolar = (Polar)endPolar.Clone();
		}
		else
		{
			editPolar = Polar.Lerp(editPolar, endPolar, zoomLerpTime);
		}
		// The field of view eases toward endFovY even when IsPolarDirect is set.
		camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, endFovY, zoomLerpTime);

		UpdateTransform();
	}

	private void UpdateTransform()
	{
		Polar polar = GetCurrentModePolar();
		transform.position = lookPosition + polar.GetPos();
		transform.LookAt(lookPosition);
	}

	#region Gesture

	private bool IsEnableInput()
	{
		if (Singleton<TownManager>.IsValid() && (Singleton<TownManager>.I.IsRegulateCamera || Singleton<TownManager>.I.IsRegulateUI))
		{
			return false;
		}
		// Gestures act only in edit mode with no followed character, and never while TownManager
		// regulates the camera or the UI.
		return Mode.Edit == NowMode && null == TargetCharacter;
	}

	void OnDraggingStart(DragInfo info)
	{
		dragPrevPos = info.pos;
		isDragging = true;
	}

	void OnDragging(DragInfo info)
	{
		// The previous position is updated before the guards, so input re-enabled mid-drag does
		// not cause a jump.
		Vector2 delta = info.pos - dragPrevPos;
		dragPrevPos = info.pos;
		if (!isDragging || !IsEnableMove || !IsEnableInput())
		{
			return;
		}
		// 画面上の右と奥を地面の上に倒して、指と反対に注視点を動かす
		Vector3 right = transform.right;
		right.y = 0.0f;
		Vector3 forward = transform.forward;
		forward.y = 0.0f;
		// The move scales with the current distance: at d 40 a 100-pixel horizontal drag moves the
		// target 100 × 40 × 0.002 = 8 units.
		float scale = editPolar.d * dragScale;
		DragEndPos -= (right.normalized * delta.x + forward.normalized * delta.y) * scale;
	}

	void OnDraggingEnd(DragInfo info)
	{
		isDragging = false;
	}

	void OnPinch(PinchInfo info)
	{
		if (!IsEnableZoom || !IsEnableInput())
		{
			return;
		}
		SetDistance(endPolar.d - info.magnitude * pinchScale);
	}

	#endregion
}

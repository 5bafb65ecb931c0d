/*
 * Each LateUpdate places the camera on a polar around the target character, or around the midpoint
 * with lookTarget, and then aims it and skews its projection. The polar is blended toward a forced
 * polar when one is set, or else has its distance pulled in by hits and clamped to the limits. Its
 * vertical angle is then lowered while the stage blocks the view, and a fading shake is added.
 * ForcedPolar starts the blend and ReturnPolarFromForced reverses it. With no TargetCharacter the
 * camera does not move.
 */
using UnityEngine;

/// <summary>
/// フィールドのカメラ
/// Follows TargetCharacter from a polar around it (distance kept between minDistance and
/// maxDistance, pulled in by hitAttractionDistance on hits), rises over the stage when it would
/// be hidden (isVerticalAvoidance), shakes, and for a while takes a forced polar and looks at a
/// forced target. Carries the Camera of its object.
/// </summary>
public class FieldCamera : MonoBehaviour
{
	public enum LookMode
	{
		// 極座標の中心(対象キャラ)を見る
		PolarCenter,
		// ForcedLookTargetを見る
		LookTarget,
	}

	public const float defaultZoomLerpTime = 0.1f;
	// 遮られた時に一度に上げる角度
	private const float avoidanceStep = 5.0f;
	/// <summary>
	/// Avoidance stops once v is at or below this; from 45 it steps 40, 35, … down to 10 at most.
	/// </summary>
	private const float avoidanceMinV = 10.0f;

	/// <summary>
	/// 毎フレーム行き先へ寄せる割合
	/// </summary>
	public float zoomLerpTime = defaultZoomLerpTime;
	public StageObject TargetCharacter { get; set; }
	/// <summary>
	/// 対象キャラと一緒に画面に収めるもの
	/// </summary>
	public StageObject lookTarget;
	public LookMode lookMode = LookMode.PolarCenter;
	public StageObject ForcedLookTarget { get; set; }
	public bool isVerticalAvoidance = true;
	public bool isIgnoreShake;
	public Vector2 obliqueness;
	/// <summary>
	/// ヒット時に寄る距離. Falls back to 0 by zoomLerpTime each frame.
	/// </summary>
	public float hitAttractionDistance;

	private Polar polar = new Polar(6.5f, 45.0f, 45.0f);
	private float minDistance = 3.0f;
	private float maxDistance = 10.0f;
	private Vector3 lookOffset;

	private Polar forcedPolar;
	private float forcedRate;
	private float forcedSpeed;

	private Vector3 shakeAmplitude;
	private float shakeTime;
	private float shakeTimeMax;

	/// <summary>
	/// 強制極座標中(戻り終わるまで)
	/// </summary>
	public bool IsForced { get { return null != forcedPolar; } }

	void Awake()
	{
		if (null == GetComponent<Camera>())
		{
			gameObject.AddComponent<Camera>();
		}
	}

	public void Init(StageObject target, float rotationV, float rotationH, float distance, float minDistance, float maxDistance, Vector3 offset)
	{
		TargetCharacter = target;
		polar = new Polar(distance, rotationV, rotationH);
		this.minDistance = minDistance;
		this.maxDistance = maxDistance;
		lookOffset = offset;
	}

	public void Shake(Vector3 amplitude, float time, bool isForce = false)
	{
		if (isIgnoreShake && !isForce)
		{
			return;
		}
		shakeAmplitude = amplitude;
		shakeTime = shakeTimeMax = time;
	}

	/// <summary>
	/// time秒かけてpolarへ移る
	/// </summary>
	public void ForcedPolar(Polar polar, float time)
	{
		forcedPolar = (Polar)polar.Clone();
		// A time of 0 or less gives the largest speed, so the next frame clamps the rate straight
		// to 1.
		forcedSpeed = (time > 0.0f) ? 1.0f / time : float.MaxValue;
	}

	/// <summary>
	/// time秒かけて元の極座標へ戻る
	/// </summary>
	public void ReturnPolarFromForced(float time)
	{
		// The negative speed runs the rate back toward 0; forcedPolar stays set until it gets
		// there.
		forcedSpeed = (time > 0.0f) ? -1.0f / time : -float.MaxValue;
	}

	public bool IsCameraFixStage()
	{
		if (!Singleton<StageManager>.IsValid())
		{
			return false;
		}
		InGameManager.Stage stage = Singleton<StageManager>.I.CurrentStage;
		return null != stage && null != stage.data && stage.data.IsCameraFix;
	}

	public static void SetObliqueness(Camera camera, float horizontal, float vertical)
	{
		Matrix4x4 projection = camera.projectionMatrix;
		projection[0, 2] = horizontal;
		projection[1, 2] = vertical;
		camera.projectionMatrix = projection;
	}

	void LateUpdate()
	{
		if (null == TargetCharacter)
		{
			return;
		}

		if (IsForced)
		{
			// With time 0.5 the speed is 2, so at 60 fps each frame adds about 0.033 and the rate
			// reaches 1 after 30 frames.
			forcedRate = Mathf.Clamp01(forcedRate + forcedSpeed * Time.deltaTime);
			if (forcedSpeed < 0.0f && forcedRate <= 0.0f)
			{
				forcedPolar = null;
			}
		}
		// Decays toward 0 by this fraction each frame: with 0.1, a pull of 2.0 becomes 1.8 the
		// next frame.
		hitAttractionDistance = Mathf.Lerp(hitAttractionDistance, 0.0f, zoomLerpTime);

		Vector3 center = TargetCharacter.transform.position + lookOffset;
		if (null != lookTarget)
		{
			center = Vector3.Lerp(center, lookTarget.transform.position + lookOffset, 0.5f);
		}

		Polar current = IsForced ? Polar.Lerp(polar, forcedPolar, forcedRate) : (Polar)polar.Clone();
		// The hit pull and distance limits apply only outside a forced polar; a forced distance is
		// used as given.
		if (!IsForced)
		{
			current.d = Mathf.Clamp(current.d - hitAttractionDistance, minDistance, maxDistance);
		}
		if (isVerticalAvoidance)
		{
			int stageMask = 1 << LayerMask.NameToLayer("Stage");
			while (current.v > avoidanceMinV && Physics.Raycast(center, current.Direction, current.d, stageMask))
			{
				current.v -= avoidanceStep;
			}
		}

		Vector3 position = center + current.GetPos();
		if (shakeTime > 0.0f)
		{
			shakeTime -= Time.deltaTime;
			// rate falls from 1 to 0 over the shake time, so the sine swing shrinks to nothing.
			float rate = Mathf.Max(shakeTime, 0.0f) / shakeTimeMax;
			position += shakeAmplitude * (Mathf.Sin(shakeTime * 60.0f) * rate);
		}
		transform.position = position;

		// LookTarget mode with no ForcedLookTarget falls back to looking at the center.
		if (LookMode.LookTarget == lookMode && null != ForcedLookTarget)
		{
			transform.LookAt(ForcedLookTarget.transform.position + lookOffset);
		}
		else
		{
			transform.LookAt(center);
		}
		SetObliqueness(camera, obliqueness.x, obliqueness.y);

		if (Singleton<CameraManager>.IsValid())
		{
			// Reports the distance after the hit pull and clamp; avoidance changes only the angle.
			Singleton<CameraManager>.I.CameraDist = current.d;
		}
	}
}

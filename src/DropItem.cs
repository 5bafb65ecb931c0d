/*
 * Runs one dropped pickup from spawn to collection: Init resets it for reuse, Start picks its
 * motion per item type, and Update moves it through Appear, an optional Idle and Getting. Appear
 * either bounces under gravity or floats in place on a timer. Getting either flies in world space
 * toward the local character or, for UI-space types, projects onto the 2D camera and tweens to a
 * HUD icon. ItemGet reports the item and sets a flag. LateUpdate then removes the pickup from the
 * stage's dropItems and calls Release. UpdatePosture orients the model every frame.
 */
using System;
using UnityEngine;

public class DropItem : CachedObject
{
	private enum AppearMoveType
	{
		Jump,
		FloatSpin
	}

	private enum GettingMoveType
	{
		Liner,
		Spin,
		Curve
	}

	private enum GettingSpace
	{
		World,
		UI
	}

	private enum State
	{
		Appear,
		Idle,
		Getting,
		Max
	}

	private AppearMoveType appearMoveType;

	private GettingMoveType gettingMoveType;

	private GettingSpace gettingSpace;

	private State state;

	private float timer;

	/// <summary>
	/// Length of the world-space flight; timer counts down from it.
	/// </summary>
	private float getting_time = 1f;

	/// <summary>
	/// Accumulated spin in degrees at omegaY · 1460 per second. For example, omegaY 0.25 gives 365
	/// degrees per second.
	/// </summary>
	private float rotateY;

	private float startRotateY;

	/// <summary>
	/// Ground contact height for bounces, drawn from 0.5 to 1 in Start.
	/// </summary>
	private float radius = 0.5f;

	private Vector3 velocity = Vector3.zero;

	/// <summary>
	/// Offset from the end position captured when Getting starts; UpdateGetting shrinks it.
	/// </summary>
	private Vector3 distance = Vector3.zero;

	private int appearBoundCount;

	[HideInInspector]
	public Transform rotateTarget;

	public GameObject model;

	public Item m_Item = new Item();

	public GameObject model2;

	public TrailRenderer trail;

	public ParticleSystem particle;

	/// <summary>
	/// Captured in Awake and restored in Init, because Getting and FloatSpin change the scale.
	/// </summary>
	private Vector3 defaultModelScale;

	/// <summary>
	/// Set by ItemGet and acted on in LateUpdate, so removal happens after the frame's updates.
	/// </summary>
	private bool isRelease;

	private Vector3 defaultScale = Vector3.one;

	private float omegaY = 1f;

	private float appearScale = 1f;

	private int appearBound = 1;

	private Quaternion postureRot = Quaternion.identity;

	/// <summary>
	/// Total yaw, in degrees, that Spin sweeps around the end position.
	/// </summary>
	private float gettingRotate = 720f;

	public Vector3 Velocity
	{
		get
		{
			return velocity;
		}
		set
		{
			velocity = value;
		}
	}

	private void Awake()
	{
		if (model != null)
		{
			defaultModelScale = model.transform.localScale;
		}
		else
		{
			defaultModelScale = base.transform.localScale;
		}
	}

	public override void Init()
	{
		base.Init();
		startRotateY = UnityEngine.Random.Range(0f, 360f);
		defaultScale = Vector3.one;
		state = State.Appear;
		appearMoveType = AppearMoveType.Jump;
		gettingMoveType = GettingMoveType.Liner;
		gettingSpace = GettingSpace.World;
		getting_time = 1f;
		gettingRotate = 720f;
		appearBound = 1;
		appearBoundCount = 0;
		if (model != null)
		{
			model.transform.localScale = defaultModelScale;
		}
		else
		{
			base.transform.localScale = defaultModelScale;
		}
		// Undoes the WCAT_UI layer that the UI getting path puts on all children.
		Transform[] componentsInChildren = GetComponentsInChildren<Transform>(includeInactive: true);
		foreach (Transform childTransform in componentsInChildren)
		{
			childTransform.gameObject.layer = 0;
		}
		m_Item.type = Refer.ItemType.None;
		m_Item.name = null;
		m_Item.id = 0;
		m_Item.num = 0;
	}

	public override void Start()
	{
		base.Start();
		float launchSpeed = 0f;
		if (model == null)
		{
			model = base.gameObject;
		}
		if (null != model2)
		{
			// Parenting makes model2 follow the model's scale and rotation.
			model2.transform.parent = model.transform;
		}
		// launchSpeed is the upward launch speed. Types not listed keep the defaults: Jump appear, Liner
		// getting, World space.
		switch (m_Item.type)
		{
		case Refer.ItemType.Gold:
			getting_time = 0.5f;
			omegaY = 1f;
			launchSpeed = UnityEngine.Random.Range(5f, 8f);
			gettingSpace = GettingSpace.UI;
			gettingMoveType = GettingMoveType.Curve;
			appearBound = 2;
			break;
		case Refer.ItemType.Soul:
			getting_time = 0.5f;
			omegaY = 0.25f;
			postureRot = Quaternion.Euler(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360));
			launchSpeed = UnityEngine.Random.Range(5f, 8f);
			gettingSpace = GettingSpace.UI;
			gettingMoveType = GettingMoveType.Curve;
			appearBound = 2;
			break;
		case Refer.ItemType.Card:
			getting_time = 0.5f;
			// Lifts the item 3 units over 0.5 s. timer = 1 then drives FloatSpin before Getting.
			iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + Vector3.up * 3f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
			omegaY = 0.4f;
			timer = 1f;
			appearScale = 2f;
			appearMoveType = AppearMoveType.FloatSpin;
			break;
		case Refer.ItemType.Item:
			getting_time = 1f;
			omegaY = 0.25f;
			gettingMoveType = GettingMoveType.Spin;
			launchSpeed = UnityEngine.Random.Range(6f, 9f);
			break;
		case Refer.ItemType.Weapon:
			getting_time = 0.5f;
			iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + Vector3.up * 3f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
			omegaY = 0.4f;
			timer = 1f;
			appearScale = 2f;
			appearMoveType = AppearMoveType.FloatSpin;
			break;
		case Refer.ItemType.TownDecoration:
			getting_time = 0.5f;
			iTween.MoveTo(base.gameObject, iTween.Hash("position", base.transform.position + Vector3.up * 3f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
			omegaY = 0.4f;
			timer = 1f;
			appearScale = 1f;
			appearMoveType = AppearMoveType.FloatSpin;
			break;
		case Refer.ItemType.Sp:
			launchSpeed = UnityEngine.Random.Range(5f, 8f);
			getting_time = 1f;
			omegaY = 0f;
			gettingMoveType = GettingMoveType.Spin;
			break;
		case Refer.ItemType.Hp:
			launchSpeed = UnityEngine.Random.Range(5f, 8f);
			getting_time = 1f;
			omegaY = 0f;
			gettingMoveType = GettingMoveType.Spin;
			break;
		}
		radius = UnityEngine.Random.Range(0.5f, 1f);
		// Gives a random horizontal drift of 0.25 to 1 plus launchSpeed upward. FloatSpin types
		// ignore this velocity.
		if (m_Item.type != Refer.ItemType.Card)
		{
			velocity = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.right * UnityEngine.Random.Range(0.25f, 1f) + Vector3.up * launchSpeed;
		}
		if (trail != null)
		{
			trail.gameObject.SetActive(value: false);
		}
	}

	private void Update()
	{
		switch (state)
		{
		case State.Appear:
			UpdateAppear();
			break;
		case State.Idle:
			// Retries each frame until the local character exists.
			if (Singleton<CharacterManager>.I.myChara != null)
			{
				Getting();
			}
			break;
		case State.Getting:
			UpdateGetting();
			break;
		}
		UpdatePosture();
	}

	private void UpdateAppear()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		rotateY += omegaY * 1460f * deltaTime;
		switch (appearMoveType)
		{
		case AppearMoveType.Jump:
		{
			// Simple per-frame gravity step, then a move by the new velocity.
			velocity += Physics.gravity * deltaTime;
			base.transform.position += velocity * deltaTime;
			Vector3 position = base.transform.position;
			// When the bottom would sink below ground while falling, the item is clamped to radius
			// and bounces with 0.8 damping, so vy = -6 becomes 4.8. Gold, with appearBound 2,
			// sounds once and starts Getting on the second contact.
			if (position.y - radius < 0f && velocity.y < 0f)
			{
				base.transform.position = new Vector3(base.transform.position.x, radius, base.transform.position.z);
				appearBoundCount++;
				velocity.y *= -0.8f;
				if (appearBoundCount >= appearBound)
				{
					Getting();
				}
				else if (m_Item.type == Refer.ItemType.Gold)
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.gold_drop, loop: false, fadeInTime: 0f);
				}
			}
			break;
		}
		case AppearMoveType.FloatSpin:
			if (timer <= 0f)
			{
				Getting();
				break;
			}
			{
				// As timer falls from 1 to 0, (0.5 - timer) / 0.5 runs from -1 to 1. The factor
				// therefore stays 1, and the model sits at defaultScale · appearScale.
				float scaleFactor = Mathf.Max(1f, (0.5f - timer) / 0.5f);
				model.transform.localScale = defaultScale * scaleFactor * appearScale;
				timer -= deltaTime;
				break;
			}
		}
	}

	private Vector3 GetEndPosition()
	{
		// Gold and Soul fly to their HUD icons. Other types fly to the local character's center,
		// or to the item's own position when there is none, which gives a zero offset.
		switch (m_Item.type)
		{
		case Refer.ItemType.Gold:
			return Singleton<InGameManager>.I.InGameUI.goldIcon.transform.position;
		case Refer.ItemType.Soul:
			return Singleton<InGameManager>.I.InGameUI.soulIcon.transform.position;
		default:
			if (Singleton<CharacterManager>.I.myChara != null)
			{
				return Singleton<CharacterManager>.I.myChara.GetCenterPosition();
			}
			return base.transform.position;
		}
	}

	public void Getting()
	{
		if (gettingSpace == GettingSpace.UI)
		{
			// Without full rendering the item is granted at once. Otherwise its screen position
			// from the 3D camera becomes a 2D-camera world point at z = 0, and it is rescaled and
			// relayered for the UI.
			if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
			{
				Vector3 position = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(base.transform.position);
				position.z = 0f;
				base.transform.position = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(position);
				switch (m_Item.type)
				{
				case Refer.ItemType.Gold:
					model.transform.localScale = Vector3.one * 0.2f;
					break;
				case Refer.ItemType.Soul:
					model.transform.localScale = Vector3.one * 0.1f;
					break;
				}
				Transform[] componentsInChildren = GetComponentsInChildren<Transform>(includeInactive: true);
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					componentsInChildren[i].gameObject.layer = LayerMask.NameToLayer("WCAT_UI");
				}
				bool isRightSide = UnityEngine.Random.Range(0, 2) == 0;
				Vector3 endPosition = GetEndPosition();
				Vector3[] pathPoints = new Vector3[2];
				// A waypoint 0.1 to a random side of the icon, 20% of the way from the icon's
				// height toward the item's. The 0.3 s tween then calls ItemGet on completion.
				pathPoints[0] = ((!isRightSide) ? new Vector3(endPosition.x - 0.1f, Mathf.Lerp(endPosition.y, base.transform.position.y, 0.2f), endPosition.z) : new Vector3(endPosition.x + 0.1f, Mathf.Lerp(endPosition.y, base.transform.position.y, 0.2f), endPosition.z));
				pathPoints[1] = endPosition;
				iTween.MoveTo(base.gameObject, iTween.Hash("path", pathPoints, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "ItemGet"));
				if (particle != null)
				{
					particle.gameObject.SetActive(value: false);
				}
				if (trail != null && Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
				{
					trail.gameObject.SetActive(value: true);
				}
			}
			else
			{
				ItemGet();
			}
			state = State.Getting;
		}
		else if (Singleton<CharacterManager>.I.myChara != null)
		{
			timer = getting_time;
			distance = base.transform.position - GetEndPosition();
			// Spin angle falls from 360 to 120 degrees as distance goes from 2 to 6. For example,
			// distance 4 gives 240.
			gettingRotate = Mathf.Lerp(360f, 120f, Mathf.Clamp01((distance.magnitude - 2f) / 4f));
			state = State.Getting;
		}
		else
		{
			// With no local character yet, Idle retries Getting each frame.
			state = State.Idle;
		}
	}

	private void UpdateGetting()
	{
		// progress = 1 - cos((1 - timer / getting_time) · 90°): slow at first and reaching 1 at
		// zero. At the halfway point it is about 0.29.
		timer -= Singleton<TimeManager>.I.DeltaTime3D;
		float progress = Mathf.Max(0f, timer / getting_time);
		progress = Mathf.Cos(((float)Math.PI / 180f) * ((1f - progress) * 90f));
		progress = 1f - progress;
		switch (gettingMoveType)
		{
		case GettingMoveType.Liner:
			rotateY += omegaY * 1460f * Singleton<TimeManager>.I.DeltaTime3D;
			// The offset shrinks by 1 - progress², reaching the end position at progress 1. Scale
			// falls from appearScale toward the default but not below it.
			base.transform.position = GetEndPosition() + distance * (1f - progress * progress);
			model.transform.localScale = defaultScale * Mathf.Max(1f, appearScale * (1f - progress));
			// Also completes at once if the local character disappears.
			if (timer <= 0f || Singleton<CharacterManager>.I.myChara == null)
			{
				ItemGet();
			}
			break;
		case GettingMoveType.Spin:
			rotateY += omegaY * 1460f * Singleton<TimeManager>.I.DeltaTime3D;
			// Orbits the end position by gettingRotate · progress while the offset shrinks to 20%
			// of its start.
			base.transform.position = GetEndPosition() + Quaternion.Euler(0f, gettingRotate * progress, 0f) * (distance * (1f - progress * 0.8f));
			if (timer <= 0f || Singleton<CharacterManager>.I.myChara == null)
			{
				ItemGet();
			}
			break;
		case GettingMoveType.Curve:
			// Curve movement comes from the iTween path, so only the spin advances here.
			rotateY += omegaY * 1460f * Singleton<TimeManager>.I.DeltaTime3D;
			break;
		}
	}

	private void UpdatePosture()
	{
		// Vector toward the 3D camera, used by the types that face it. Types not listed keep their
		// rotation.
		Vector3 forward = Singleton<CameraManager>.I.root3D.transform.position - base.transform.position;
		switch (m_Item.type)
		{
		case Refer.ItemType.Gold:
			if (state == State.Appear)
			{
				model.transform.rotation = Util.LookRotation(forward) * Quaternion.Euler(0f, startRotateY + rotateY, 0f);
			}
			else
			{
				model.transform.rotation = Quaternion.Euler(0f, startRotateY + rotateY, 0f);
			}
			break;
		case Refer.ItemType.Soul:
			if (state == State.Appear)
			{
				model.transform.rotation = postureRot * Quaternion.Euler(0f, startRotateY + rotateY, 0f);
			}
			else
			{
				model.transform.rotation = Quaternion.Euler(90f, startRotateY + rotateY, 0f);
			}
			break;
		case Refer.ItemType.Card:
			model.transform.rotation = Util.LookRotation(forward) * Quaternion.Euler(0f, startRotateY + rotateY, 30f);
			break;
		case Refer.ItemType.Weapon:
			model.transform.rotation = Util.LookRotation(forward) * Quaternion.Euler(300f, startRotateY + rotateY, 0f);
			break;
		case Refer.ItemType.TownDecoration:
			model.transform.rotation = Util.LookRotation(forward) * Quaternion.Euler(0f, startRotateY + rotateY, 0f);
			break;
		case Refer.ItemType.Item:
			model.transform.rotation = Quaternion.Euler(0f, startRotateY + rotateY, 0f);
			break;
		case Refer.ItemType.Sp:
			model.transform.rotation = Util.LookRotation(forward);
			break;
		case Refer.ItemType.Hp:
			model.transform.rotation = Util.LookRotation(forward);
			break;
		}
	}

	public void ItemGet()
	{
		// The item is reported only while InGameManager exists, but release is flagged either way.
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.CatchItem(m_Item);
		}
		isRelease = true;
	}

	private void LateUpdate()
	{
		if (isRelease)
		{
			// The flag is cleared before Release, so the item starts clean if it is reused.
			isRelease = false;
			if (Singleton<StageManager>.IsValid())
			{
				Singleton<StageManager>.I.dropItems.Remove(this);
			}
			Release();
		}
	}
}

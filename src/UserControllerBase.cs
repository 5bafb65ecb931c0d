using UnityEngine;

/// <summary>
/// ユーザー操作の基底. Takes the screen's touches from Gesture while enabled and hands them to
/// OnTouch, OnTouchUp and OnShortTap; the virtual stick turns a drag into a direction.
/// </summary>
public class UserControllerBase : ControllerBase
{
	public VirtualStick virtualStick;
	public Camera mainCamera;

	protected Player player
	{
		get { return owner as Player; }
	}

	public override Identity GetIdentity()
	{
		return Identity.User;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Gesture.onTouchE += OnTouch;
		Gesture.onTouchUpE += OnTouchUp;
		Gesture.onShortTapE += OnShortTap;
	}

	protected override void OnDisable()
	{
		Gesture.onTouchE -= OnTouch;
		Gesture.onTouchUpE -= OnTouchUp;
		Gesture.onShortTapE -= OnShortTap;
		base.OnDisable();
	}

	protected virtual void OnTouch(Vector2 pos)
	{
	}

	protected virtual void OnTouchUp(Vector2 pos)
	{
	}

	protected virtual void OnShortTap(Vector2 pos)
	{
	}

	/// <summary>
	/// 触っても動かない時: without a stick, while the stage takes no input, or when the owner is
	/// dead.
	/// </summary>
	public bool IsInvalidOnTouch()
	{
		if (virtualStick == null || owner == null || owner.IsDead())
		{
			return true;
		}
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.IsUserControlable() == false)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// スティックの向きへ歩く. The stick's screen direction is turned into the camera's ground plane.
	/// </summary>
	protected void Move()
	{
		Vector2 stick = virtualStick.StickDirection;
		Vector3 direction = new Vector3(stick.x, 0f, stick.y);
		if (mainCamera != null)
		{
			Vector3 forward = mainCamera.transform.forward;
			forward.y = 0f;
			direction = Quaternion.LookRotation(forward.normalized) * direction;
		}
		direction.y = 0f;
		owner.MoveDirection = direction.normalized;
		owner.TargetRotate = Util.LookRotation(direction);
		owner.MoveSpeed = owner.GetRunSpeed();
		owner.Move();
	}
}

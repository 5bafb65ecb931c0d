/*
 * Moves a funnel projectile along a three-point iTween path toward a target and reports hits by
 * funnel id. SetFunnelProp picks the end point and calls SetupEndPosition, which sets Moving and
 * starts the tween. iTween's oncomplete message calls OnComplete, which switches to ReadyToShoot.
 * Update turns the funnel to face its motion, and only the Shoot step does anything, dropping back
 * to Idle after attackSpan seconds.
 */
using UnityEngine;

public class FunnelController : BulletController
{
	public enum Step
	{
		Idle = 0,
		Moving,
		ReadyToShoot,
		Shoot,
		Max,
	}


	int funnelId;
	float funnelTimer;
	Vector3 endPosition = Vector3.zero;
	float duration = 1.0f;
	System.Action<int> onHitCallback;

	protected Vector3 oldPosition = Vector3.zero;

	Step step;
	float attackSpan = 5.0f;

	public Step FunnelStep{
		get{
			return step;
		}
		set{
			step = value;
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		bool isHit = false;
		// Hit layers depend on the funnel's own layer: a monster-side funnel hits players, friends
		// and player actions, while a player-side funnel hits only monsters.
		if (gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
		{
			if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || 
			    collider.gameObject.layer == LayerMask.NameToLayer("Friend") ||
			    collider.gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
			{
				isHit = true;
			}
		}
        else if (gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("Monster"))
            {
                isHit = true;
            }
        }

		if (isHit == true)
		{
			// With a callback registered the funnel is not destroyed here; the callback receives
			// its id instead.
			if(onHitCallback != null)
			{
				onHitCallback(funnelId);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}	

	protected override void Awake()
	{
        base.Awake();
	}

	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup(weaponData, startTransform);
	}

	public void SetupEndPosition(Vector3 pos, iTween.EaseType easeType)
	{
		step = Step.Moving;
		oldPosition = transform.position;
		endPosition = pos;

		Vector3 foward = transform.position + transform.forward * 1.5f;
		if(funnelId == 0)
		{
			// Funnel 0 swings 2.5 units right and funnel 2 swings 2.5 units left; any other id
			// heads straight ahead.
			foward += shooter.transform.right * 2.5f;
		}
		else if(funnelId == 2)
		{
			foward -= shooter.transform.right * 2.5f;
		}

		// The tween ends 70% of the way from the first waypoint to the target, short of
		// endPosition. For example, a waypoint at (0,0,0) and an end at (10,0,0) give a last point
		// of (7,0,0).
		Vector3 middle = foward + (endPosition-foward) * 0.7f;
		Vector3[] path = {transform.position, foward, middle};
		iTween.MoveTo(gameObject, iTween.Hash("path", path, "islocal", false, "movetopath" ,false, "time",duration, "easetype",easeType, "oncomplete", "OnComplete"));
	}

	void OnComplete()
	{
		step = Step.ReadyToShoot;
		// Shoot's attackSpan is timed from this reset, because setting FunnelStep leaves the timer
		// alone.
		funnelTimer = 0;
	}

	public void SetHitCallback(System.Action<int> onHit)
	{
		onHitCallback = onHit;
	}

	public void SetFunnelProp(int count, float moveTime)
	{
		funnelId = count;
		duration = moveTime;

		Vector3 targetPos = transform.position;
		if(shooter != null)
		{
			if (shooter.targetObject != null)
			{
				Character character = shooter as Character;
				character.SetLookTargetForAction(true);
				targetPos = shooter.targetObject.GetCenterPosition();
 	        }
			else
			{
				Vector3 foward = shooter.transform.forward;
				foward.y = 0;
				// Without a target the funnel aims 5 units ahead of the shooter on the horizontal
				// plane.
				targetPos = shooter.transform.position + foward.normalized * 5.0f;
			}
		}

		SetupEndPosition(targetPos, iTween.EaseType.easeInSine);
	}

	public void DestroyMySelf()
	{
		Destroy(gameObject);
	}

	protected override void Update()
	{

		funnelTimer += TimeManager.I.DeltaTime3D;

		// The funnel faces its last-frame movement. When stationary it looks at the shooter's
		// target, and with neither it keeps its rotation.
		if(transform.position != oldPosition)
		{
			transform.rotation = Quaternion.LookRotation(transform.position - oldPosition);
		}
		else if(null != shooter.targetObject)
		{
			transform.rotation = Quaternion.LookRotation(shooter.targetObject.transform.position - transform.position);
		}
		oldPosition = transform.position;

		switch(step)
		{
		case Step.Idle:
			{

			}
			break;

		case Step.Moving:
			{

			}
			break;

		case Step.ReadyToShoot:
			{

			}
			break;

		case Step.Shoot:
			{
				if(funnelTimer > attackSpan)
				{
					step = Step.Idle;
					funnelTimer = 0;
				}

			}
			break;
		}

	}
}

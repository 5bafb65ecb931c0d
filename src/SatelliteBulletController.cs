/*
 * An orbiting bullet that circles its shooter while its rigidbody is not kinematic. The orbit
 * radius moves between MaxDistance and MinDistance, scaled by the monster's scale when the shooter
 * is a Monster. Hits do nothing, and Release removes it from the shooter's list and destroys it.
 */
using UnityEngine;

public class SatelliteBulletController : BulletController 
{
	float defaultAngle;
	float minDistance = 1.5f;
	float maxDistance = 2.5f;
	Vector3 offset = Vector3.zero;

	public float DefaultAngle { get { return defaultAngle; } set { defaultAngle = value; } }
	public float MinDistance { get { return minDistance; } set { minDistance = value; } }
	public float MaxDistance { get { return maxDistance; } set { maxDistance = value; } }
	public Vector3 Offset { get { return offset; } set { offset = value; } }

	float timer;

	float modeTimer;
	bool modeFlag;
	float nowDistance;
	float destDistance;

#region Constructor
	public SatelliteBulletController() { }
#endregion

	protected new void Start()
	{
	}
	
	protected override void Update()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		timer += deltaTime;
		modeTimer += deltaTime;

		if (rigidbody.isKinematic == false) 
		{
			// 待機徘徊
			float scale = 1.0f;
			Monster currentMonster = Shooter as Monster;
			if (null != currentMonster) {
				scale = currentMonster.stageEnemyData.param.scale;
			}

			// The radius cycles between two phases: 10 seconds aiming at the far distance, then 6
			// seconds at the near one, with modeTimer reset at each switch.
			if (modeFlag) 
			{
				destDistance = MinDistance * scale;
				if (6.0f < modeTimer) {
					modeTimer = 0.0f;
					modeFlag = false;
				}
			} 
			else 
			{
				destDistance = MaxDistance * scale;
				if (10.0f < modeTimer) {
					modeTimer = 0.0f;
					modeFlag = true;
				}
			}

			// A zero radius is taken as the first frame, so the bullet snaps straight to the
			// target radius instead of growing out from the shooter.
			if (nowDistance == 0) 
			{
				nowDistance = destDistance;
			} 
			else
			{
				// Each frame closes 5×deltaTime of the remaining gap; at deltaTime 0.02 that is
				// 10%.
				nowDistance = Mathf.Lerp(nowDistance, destDistance, 5.0f * deltaTime);
			}

			// The orbit angle grows by speed×10 degrees per second, so speed 3 turns 30°/s,
			// starting from DefaultAngle around the shooter plus Offset.
			myTransform.position = Shooter.myTransform.position + Offset + Quaternion.AngleAxis(DefaultAngle + timer * speed * 10.0f, Vector3.up) * (Vector3.forward * nowDistance);
		}
	}

	protected override void OnHit(Collider colliHitOther)
	{
	}

	public void Release()
	{
		shooter.bullets.Remove(gameObject);
		Object.Destroy(gameObject);
	}

	public override bool IsValidJustTime()
	{
		return false;
	}
}

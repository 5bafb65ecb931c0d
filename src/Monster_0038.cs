/*
 * A LowMonster variant that adds a cautious idle state, a run toward its target, a self-heal, and
 * an escape that builds a zigzag path away from its target. Escape reuses a path-following state
 * if one is already running. Otherwise it clips its waypoints against scene geometry with
 * raycasts, and when the path is finished it drops the target and clears the hate map. Monster ids
 * 13 and 14 swap in a metallic shader.
 */
using UnityEngine;

public class Monster_0038 : LowMonster
{

	public Monster_0038()

	{

	}

	protected override void Awake()
	{
		base.Awake();
	}


	protected override void Start()
	{
		base.Start();
		SetupDefaultShader();
	}

	protected override  void  Update()
	{
		base.Update();
	}

	public void CautionMove()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 0.5f, 0.8f, 0.5f));
	}

	public void DamageToRun()
	{
		if (TargetObject != null)
			MovePos(TargetObject.myTransform.position, true);
	}

	public override float GetRunSpeed()
	{
		return 2f * MoveSpeedCoefficient;
	}

	/// <summary>
	/// Returns null when there is no target.
	/// </summary>
	public virtual CharacterStateMoveToTargetPaths Escape()
	{
		if (TargetObject == null)
			return null;

		if (StateContext.CurrentState is CharacterStateMoveToTargetPaths)
		{
			return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}

		CharacterStateMoveToTargetPaths state;
		System.Action lostTarget;
		Vector3 pos;
		int 	divCount;
		Vector3 dirPlusPoint;
		float 	width;
		Ray 	ray;
		RaycastHit raycastHit;
		Vector3 	dirWidth;
		float 	vec;

		state = new CharacterStateMoveToTargetPaths(this);

		// The goal is 6 units straight away from the target, so with self at the origin and the
		// target at (6,0,0) the goal is (-6,0,0).
		pos = myTransform.position - (TargetObject.myTransform.position - myTransform.position).normalized * 6;

		Vector3 dir = pos - myTransform.position;
		ray = new Ray(myTransform.position, dir);
		raycastHit = new RaycastHit();
		// Stops the goal at the first hit, so it never lies past a wall.
		if(Physics.Raycast(ray, out raycastHit, dir.magnitude))
		{
			pos = raycastHit.point;
			dir = pos - myTransform.position;
		}

		// The integer upper bound is exclusive, so the path has 2 or 3 segments, with 1 or 2 side
		// waypoints.
		divCount = Random.Range(2, 4);

		dir.y = 0;
		dir /= divCount;
		// A horizontal vector at right angles to the flattened escape direction, used for the side
		// offsets.
		dirWidth = Vector3.Cross( Vector3.up, dir.normalized ).normalized;
		vec = (Random.Range(0, 2) != 0) ? -1.0f : 1.0f;

		for(int i = 0; i < divCount - 1; i++)
		{
			width = Random.Range(1.0f, 2.0f);

			Vector3 point = myTransform.position + (dir * (i+1));
			Vector3 pointPath = point + dirWidth * width * vec;

			ray = new Ray(point, pointPath - point);
			raycastHit = new RaycastHit();
			if(Physics.Raycast(ray, out raycastHit, width))
			{
				pointPath = raycastHit.point;
			}

			state.paths.Add(pointPath);

			// Flips the side for each waypoint to make the zigzag.
			vec = vec * -1.0f;
		}

		state.paths.Add(pos);

		lostTarget = new System.Action(LostTarget);
		lostTarget += new System.Action(ResetHate);
		// When the path completes, LostTarget runs first and then ResetHate.
		state.onComplete = lostTarget;

		StateContext.SetState(state);

		return state;
	}

	private void ResetHate()
	{
		HateMap.Clear();
	}

	public void Sleep()
	{
		var data = new HealData(100, true, Refer.AttackTarget.Myself);
		Heal(data);
	}

	public override void PlayWalkStealthily(bool isRight)
	{
		PlayMotionWalk();
	}

	public override void Death()
	{
		base.Death();
	}

	public override void SetupDefaultShader()
	{
		// Only these ids take the metallic shader along with the default reflect and refract cube
		// maps.
		if (MonsterId == 13 || MonsterId == 14)
		{
			foreach (var i in toonRenderers) 
			{
				//左手・左足対策です。
				if( i == null )
					continue;

				i.material.shader						= GetDefaultShader();
				i.material.SetTexture("_ReflectTex", 	Singleton<GraphicsManager>.I.defaultReflectCubeMap);
				i.material.SetTexture("_RefractTex", 	Singleton<GraphicsManager>.I.defaultRefractCubeMap);
			}
			
			return ;
		}
		base.SetupDefaultShader();
	}

	public override Shader GetDefaultShader()
	{
		if (MonsterId == 13 || MonsterId == 14)
		{
			return Singleton<CharacterManager>.I.metalicShader;
		}
		return base.GetDefaultShader();
	}
}

/*
 * Defines a LowMonster subclass whose Escape builds a zigzag path leading away from its target.
 * Raycasts shorten each waypoint where it meets an obstacle, and when the path completes the
 * monster loses its target and clears its hate map. Other public methods switch to a cautious idle
 * state, move toward the target, heal the monster itself and fix the run speed. For monster ids 13
 * and 14, the shader methods use the manager's metallic shader together with reflection and
 * refraction cubemaps.
 */
using UnityEngine;

public class Monster_0047 : LowMonster
{
	#region MonoBehaviour methods
	protected override void Awake()
	{
		base.Awake();

	}
	
	protected override void Start()
	{
		base.Start();

		SetupDefaultShader();
	}

	protected override void Update()
	{
		base.Update();
	}
	#endregion 
	
	//==============================================================================
	// メッセージ
	//==============================================================================
	#region Public methods
	//  注意しつつ移動
	public void CautionMove()
	{
		this.StateContext.SetState(new MonsterStateCautionIdle(this, 0.5f, 0.8f, 0.5f, false), true);
	}
	
	public void DamageToRun()
	{
		if(TargetObject != null)
		{
			MovePos(TargetObject.myTransform.position, true, true);
		}
	}
	
	public override float GetRunSpeed()
	{
		// Run speed scales a base of 2 by the coefficient, so a coefficient of 1.5 gives 3.
		return 2.0f * MoveSpeedCoefficient;
	}
	
	public virtual CharacterStateMoveToTargetPaths Escape()
	{
		// ターゲット取れない時逃げない。
		if(TargetObject == null)
		{
			return null;
		}

		// Escape時Escape継続よ。
		if(StateContext.CurrentState is CharacterStateMoveToTargetPaths)
		{
			// Returning the running state keeps the current path, so repeated calls don't build a
			// new path.
			return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}
		
		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths(this);
		
		Vector3 toTarget = TargetObject.myTransform.position - myTransform.position;
		toTarget = toTarget.normalized;
		// The endpoint lies 6 units straight away from the target.
		var endPos = myTransform.position - toTarget * 6.0f;
		var toEndPos = endPos - myTransform.position;
		Ray ray = new Ray(myTransform.position, toEndPos);
		RaycastHit dout = default(RaycastHit);
		// If geometry blocks the line, the endpoint moves back to the first hit point.
		if(Physics.Raycast(ray, out dout, toEndPos.magnitude))
		{
			endPos = dout.point;
			toEndPos = endPos - myTransform.position;
		}
		// The integer overload excludes the maximum, so n is 2 or 3. The monster gets n-1 side
		// points. For n=3, the steps fall at a third and two thirds of the flattened line, 2 and 4
		// units when it is the full 6.
		int n = Random.Range(2, 4);
		// Flattening keeps the step and side vectors horizontal, while endPos keeps its own
		// height.
		toEndPos.y = 0;
		toEndPos = toEndPos / n;
		Vector3 perp = Vector3.Cross(Vector3.up, toEndPos.normalized).normalized;
		// A random first side plus the flip at the end of each loop alternates the side points
		// left and right.
		float sign = Random.Range(0, 2) != 0 ? -1 : 1;
		for(int i = 0; i < n - 1; ++i)
		{
			float perpY = Random.Range(1.0f, 2.0f);
			Vector3 p0 = myTransform.position + toEndPos * (i + 1);
			Vector3 p1 = p0 + perp * perpY * sign;
			ray = new Ray(p0, p1 - p0);
			dout = default(RaycastHit);
			if(Physics.Raycast(ray, out dout, perpY))
			{
				p1 = dout.point;
			}
			state.paths.Add(p1);
			sign *= -1;
		}

		state.paths.Add(endPos);
		// Both handlers run when the path finishes, in the order they are added.
		state.onComplete = LostTarget;
		state.onComplete += ResetHate;
		StateContext.SetState(state, true);

		return state;
	}

	void ResetHate()
	{
		HateMap.Clear();
	}

	// 眠る。
	public void Sleep()
	{
		var heal = new HealData(100, true, Refer.AttackTarget.Myself);
		Heal(heal);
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
		// This id check must match the one in GetDefaultShader. The early return skips the base
		// setup for these ids.
		if(MonsterId == 13 || MonsterId == 14)
		{
			foreach(var r in toonRenderers)
			{
				if(r == null)
				{
					continue;
				}
				r.material.shader                = GetDefaultShader();
				r.material.SetTexture("_ReflectTex", Singleton<GraphicsManager>.I.defaultReflectCubeMap);
				r.material.SetTexture("_RefractTex", Singleton<GraphicsManager>.I.defaultRefractCubeMap);
			}
			return;
		}
		base.SetupDefaultShader();
	}

	public override Shader GetDefaultShader ()
	{
		if(MonsterId == 13 || MonsterId == 14)
		{
			return Singleton<CharacterManager>.I.metalicShader;
		}
		return base.GetDefaultShader();
	}
	
	#endregion 
}

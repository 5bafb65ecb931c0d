/*
 * Runs a monster whose death can become a final skill. Damage records the element of each hit it
 * lets through. When that element is Fire, Death sets isLastSkill and the AI's IsLastSkill
 * parameter and uses enemy skill slot 4, and OnActionEnd calls the base death once that action
 * ends. While isLastSkill is set, damage, status effects and repeat deaths are ignored. The
 * monster also builds a fire breath fan area; when created with a collision, it hurts the
 * characters inside at a fixed interval until the area is erased or replaced. A retreat move takes
 * it away from its target.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using AISystem;
using UnityEngine;
using Message;

public class Monster_0028 : LowMonster
{
	EnemyAIController aiController = null; // AIコントローラー
	AIRuntimeController aiRuntimeController = null; // AIランタイムコントローラー

	AngleArea fireBreathArea = null; // 火炎の範囲
	AttackCollision ac = null; // 攻撃判定
	
	GameObject shadowRoot = null;

	AISystem.BoolParameter isLastSkillParameter = null;
	/// <summary>
	/// Set once by Death and never cleared here; while true it blocks Damage, Status and further
	/// Death calls, and OnActionEnd uses it to finish the death.
	/// </summary>
	bool isLastSkill = false;
	/// <summary>
	/// Element of the most recent hit that got through Damage; Death reads it to choose between the
	/// final skill and dying at once.
	/// </summary>
	Refer.ElementType damageElement = Refer.ElementType.NONE;

    EffectController ef = null;
	
	protected override void SetupShadow()
	{
		shadowRoot = base.SetupShadow( 1.75f);
	}	


	/// <summary>
	/// Picks one point away from the target, moves there and then idles; does nothing while already
	/// moving along a path or when there is no target.
	/// </summary>
	protected virtual void Escape()
	{
		if (this.StateContext.CurrentState is CharacterStateMoveToTargetPaths)
		{
			return;
		}
		
		if (null == TargetObject)
		{
			return;
		}
		
		CharacterStateMoveToTargetPaths moveState = new CharacterStateMoveToTargetPaths(this);
		float targetDistance = Vector3.Distance(TargetObject.myTransform.position, myTransform.position);

        // The retreat distance is the current distance clamped to 3..6: a target 10 away gives 6,
        // one 1 away gives 3, one 4 away keeps 4.
        if (6.0f < targetDistance)
        {
            targetDistance = 6.0f;
        }
        else if(3.0f > targetDistance)
        {
            targetDistance = 3.0f;
        }

        // Steps from this position in the direction opposite the target; the ray then cuts the
        // point short at the first collider in the way, so the path does not go through it.
        Vector3 p = myTransform.position - (TargetObject.myTransform.position - myTransform.position).normalized * targetDistance;
        Vector3 dir = p - myTransform.position;
        Ray r = new Ray(myTransform.position, dir);
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(r, out hit, dir.magnitude))
        {
            p = hit.point;
        }
        moveState.paths.Add( p );
		moveState.onComplete = () => {
			Idle(false);
		};
		
		this.StateContext.SetState(moveState, true);
	}
	
	protected override void Awake()
	{
		MoveSpeed = 1.0f;
		RotateSpeed = 2.0f;
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();

		aiController = controller as EnemyAIController;
		if (null != aiController && null != aiController.aiRuntimeController)
		{
			aiRuntimeController = aiController.aiRuntimeController;

			isLastSkillParameter = aiRuntimeController.controller.GetParameter("IsLastSkill") as AISystem.BoolParameter;
			isLastSkillParameter.Value = false;
		}
	}
	
	protected override void Update()
	{
		base.Update();

		// Binds the AI parameter late when no EnemyAIController was available at Start, copying
		// isLastSkill into it; it then idles or, if the final skill had already begun, finishes
		// the death.
		if ( aiController == null ) {
			aiController = controller as EnemyAIController;
			if ( aiController != null && aiController.aiRuntimeController != null && aiRuntimeController == null )
			{
				aiRuntimeController = aiController.aiRuntimeController;

				isLastSkillParameter = aiRuntimeController.controller.GetParameter("IsLastSkill") as AISystem.BoolParameter;
				isLastSkillParameter.Value = isLastSkill;

				if (isLastSkill == false) {
					Idle(false);
				} else {
					Dead();
				}
			}
		}
	}
	
	public void ErasefireBreathArea(float time)
	{
		if (fireBreathArea != null)
		{
			EraseAngleArea(fireBreathArea, time);
			fireBreathArea = null;
		}
	}

	/// <summary>
	/// args: [0] true to create the area or false to erase it, [1]..[3] the values passed to
	/// CreateAngleArea, [4] index into the current attack's hit data, [5] damage interval in
	/// seconds, [6] whether to attach a collision and start damage ticks. On erase, [3] is the
	/// erase time. Index 6 is read in both cases, so seven entries are needed either way.
	/// </summary>
	private void CreateFireBreath(object[] args)
	{
		bool isDamageEvent = (bool)args[0];
		bool isCoopSend = (bool)args[6];
		
		if (isDamageEvent)
		{
			fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red );
			if( isCoopSend == true ){
				ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
				ac.SetupAttacker(this);
				ac.attack.IsFlying = true;
                ac.SetCollisionData(3.5f, AttackValue, Hit);
                if( currentAttack != null ) {
					ac.hit = currentAttack.hitDatas[ (int)args[4] ];
				}
			
				StartCoroutine (FireDamage( (float)args[5] ));
			}
		}
		else
		{
			if (fireBreathArea != null)
			{
				ac = null;
				EraseAngleArea(fireBreathArea, (float)args[3]);
				fireBreathArea = null;
			}
		}
	}
	
	/// <summary>
	/// Ticks damage in the middle of each interval: with spaceTime 1.0, characters inside are hurt
	/// at 0.5s, 1.5s, 2.5s and so on, each tick starting the next. The captured area reference ends
	/// the chain as soon as the area is erased or replaced.
	/// </summary>
	IEnumerator FireDamage(float spaceTime )
	{
		AngleArea area = fireBreathArea;
		yield return new WaitForSeconds(spaceTime*0.5f);
		if (fireBreathArea != null && fireBreathArea == area)
		{
			List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
			foreach(var chara in charas)
			{
				chara.BeHurt(chara.gameObject, ac);
			}
			
			yield return new WaitForSeconds(spaceTime*0.5f);
			if (fireBreathArea != null && fireBreathArea == area)
			{
				StartCoroutine( FireDamage(spaceTime) );
			}
		}

		yield break;
	}
	
	public override void OnCompleteDead()
	{
		base.OnCompleteDead();
		
		if (fireBreathArea != null)
		{
			EraseAngleArea(fireBreathArea, 0.25f);
			fireBreathArea = null;
		}
	}

    /// <summary>
    /// Hits during the final skill deal nothing; otherwise the element is recorded before normal
    /// damage is applied.
    /// </summary>
    public override int Damage(DamageData damage)
    {
		if ( isLastSkill ) {
			return 0;
		}

		damageElement = damage.Element;

        return base.Damage(damage);
    }

    public override void Status(StatusData status)
    {
		if ( isLastSkill ) {
			return ;
		}

        base.Status(status);
    }

	/// <summary>
	/// Only the original or standalone instance decides the death; the monster becomes untargetable
	/// and hides its HP bar before choosing the fire final skill or an immediate death.
	/// </summary>
	public override void Death()
    {
		if (IsOriginal == false && IsStandalone == false) {
			return;
		}

		if ( isLastSkill ) {
			return;
		}

		isLastSkill = true;
		IsTargetable = false;
		HideHpBar();
		
		Idle(false);
        if (damageElement == Refer.ElementType.Fire)
        {
			if ( null != isLastSkillParameter ) {
				isLastSkillParameter.Value = true;
			}
			
            Skill(GetEnemySkillId(4));
        }
        else
        {
            Dead();
        }
    }
	
	/// <summary>
	/// Calls the base death directly, skipping the final-skill check in the override.
	/// </summary>
	public void Dead()
	{
		base.Death();
	}
	
	/// <summary>
	/// shadowRoot comes from SetupShadow, so that must have run first.
	/// </summary>
	public void SetObjVisible(bool isVisible)
	{
		shadowRoot.SetActive(isVisible);
		SetVisible(isVisible);
	}

	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning moveState = new CharacterStateMoveTurning(this);
		// Wanders for a random 2.5 to 5.5 seconds at speed 0.5.
		moveState.timer = UnityEngine.Random.Range(2.5f, 5.5f);
		moveState.speed = 0.5f;
	           
		this.StateContext.SetState(moveState, true);
		
		return moveState;
	}
	
	/// <summary>
	/// Erases any breath area the finished action left behind; if that action was the final skill,
	/// the original or standalone instance now completes the death.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		if (fireBreathArea != null)
		{
			EraseAngleArea(fireBreathArea, 0.25f);
			fireBreathArea = null;
		}

		if (IsOriginal == true || IsStandalone == true) {
			if (isLastSkill) {
				base.Death();
			}
		}
	}
}

/*
 * Drives a flying boss monster. It has five damage spheres on the hands, toes and head, and picks
 * the weak point as the sphere nearest the attacker. Flight states switch idle, walk and run to
 * one motion and triple the move speed. StartFlying and StartLanding set state objects with
 * heights and durations; IsFlying becomes true only when StartFlyingEnd is called and becomes
 * false as soon as landing starts. Hits are queued by DamageProcess, and only the oldest hit in
 * each six-frame window is applied. CreateFireBreath builds the fan area that FireDamage hurts
 * repeatedly until the area is removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ボスモンスター.
/// </summary>
public class Monster_2003 : BossMonster
{
	public static int FryingSkillId = 12003203;

	/// <summary>
	/// The values run from 31 to 35 in the order listed.
	/// </summary>
	public enum StateID
	{
		FlyTurning = 31,	//飛行ターン
		StartFlying ,
		StartLanding ,
		FlyingFire ,
		Max ,
	}

	AngleArea fireBreathArea;
	
	public bool IsFlying { get; set; }	//飛行中
	
	public Vector3 BasePosition { get; set; }	//飛行時の高度tづく位置
	
	/// <summary>
	/// Filled by AddDamageSphere and searched by GetWeakPointTransform.
	/// </summary>
	List<Transform> damageColliders = new List<Transform>();

	protected class DamageInfo
	{
		public GameObject hitObj;
		public StageObject attacker;
		public AttackTable.HitData hit;
		public StatusData status;
		public DamageData damage;
		public DamageInfo( GameObject hitObj, StageObject attacker,
		 	AttackTable.HitData hit, StatusData status, DamageData damage )
		{
			this.hitObj = hitObj;
			this.attacker = attacker;
			this.hit = hit;
			this.status = status;
			this.damage = damage;
		}
	}
	protected int damageProcessCount = 0;
	protected List<DamageInfo> damageInfos = new List<DamageInfo>(); 
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		AddDamageSphere(SearchTransform("Hand_L"), 0.7f, Vector3.zero);
		AddDamageSphere(SearchTransform("Hand_R"), 0.7f, Vector3.zero);
		AddDamageSphere(SearchTransform("Toe_R"), 0.5f, Vector3.zero);
		AddDamageSphere(SearchTransform("Toe_L"), 0.5f, Vector3.zero);
		AddDamageSphere(SearchTransform("Head"), 0.7f, new Vector3(-0.5f, 0.25f, 0));
		
		BasePosition = myTransform.position;	//飛行中の原産の高さ
		IsFlying = false;
	}
	
	public override void AddDamageSphere(Transform damageTransform, float radius, Vector3 center)
	{
		base.AddDamageSphere(damageTransform, radius, center);
		
		this.damageColliders.Add(damageTransform);
	}
	
	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		// With no attacker, the root transform is returned.
		if (null == attacker)
		{
			return myTransform;
		}
		
		// 弱点左右判定 攻撃者と近いものを取る
		Transform res = null;
		// Picks the sphere nearest the attacker by squared distance. If no spheres were added, the
		// root transform is returned.
		float nearSqrt = Mathf.Infinity;
		foreach (Transform dt in damageColliders)
		{
			Vector3 d = dt.position - attacker.myTransform.position;
			float sqrt = d.sqrMagnitude;
			if (sqrt < nearSqrt)
			{
				res = dt;
				nearSqrt = sqrt;
			}
		}
		
		if (null != res)
		{
			return res;
		}
		
		return myTransform;
	}
	
	protected override void SetupShadow()
	{
		// The shadow bones are searched only while the list is still empty.
		if (shadows.Count == 0)
		{
			string[] names = new string[] {
				"Foot_R",
				"Foot_L",
				"Spine",
				"Hand_L",
				"Hand_R",
				"Wing3_R",
				"Wing3_L",
				"Tail3",
				"Head",
			};
			
			SearchShadows(names, myTransform, ref shadows);
		}
		
		base.SetupShadow(3.0f);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		damageProcessCount++;
		// Every sixth frame the oldest queued hit is applied and the rest are dropped. Unlike
		// Monster_2001, no hit object is preferred.
		if( damageProcessCount > 5 )
		{
			damageProcessCount = 0;
			if( damageInfos.Count > 0 )
			{
				DamageInfo info = damageInfos[0];
				base.DamageProcess(info.hitObj, info.attacker, info.hit, info.status, info.damage );
				damageInfos.Clear();
			}
		}
	}
    
	/// <summary>
	/// 飛行モード.
	/// </summary>
	void StartFlying()
	{
		// Gravity is turned off so the state can raise the monster 2 units above its current
		// height over 2.67. IsFlying is set later, by StartFlyingEnd.
		IsGravity = false;
		DragonStateStartFlying state = new DragonStateStartFlying(this);
		state.startPosition = myTransform.position.y;
		state.endPosition = state.startPosition + 2f;
		state.flyingTime = 2.67f;
		StateContext.SetState(state, true);
	}

	/// <summary>
	/// 着陸モード.
	/// </summary>
	void StartLanding()
	{
		// Landing stops movement and targets height 0. IsFlying is cleared at once, so motions and
		// speeds return to their ground values during the descent.
		MoveSpeed = 0f;
		IsGravity = true;
		DragonStateStartLanding state = new DragonStateStartLanding(this);
		state.startPosition = myTransform.position.y;
		state.endPosition = 0f;
		state.flyingTime = 2.43f;
		StateContext.SetState(state, true);
		IsFlying = false;
	}

	public void StartFlyingEnd()
	{
		IsFlying = true;
	}
	
	public void StartLandingEnd()
	{
		IsGravity = true;
	}
	
	public void FlyingFire()
	{
		StateContext.SetState(new DragonStateFlyingFire(this), true);
	}
	
	void CreateFireBreath(object[] args)
	{
		// args[0] chooses between creating and removing the area. args[3] is read in both
		// branches, so args needs four elements with floats from index 1 on.
		bool isCreate = (bool)args[0];
        if (isCreate == true)
        {
			fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
		}
		else if (fireBreathArea != null)
		{
			EraseAngleArea(fireBreathArea, (float)args[3]);
			fireBreathArea = null;
		}
	}
	
	void FireDamage(object[] args)
	{
		int attackID = (int)args[0];
		float spaceTime = (float)args[1];
		StartCoroutine( FireDamageImp(attackID,spaceTime) );
	}
	
	IEnumerator FireDamageImp(int attackID, float spaceTime)
	{
		// Waits half of spaceTime before each damage tick and half after, then the coroutine
		// restarts itself. With spaceTime 1.0, damage lands at 0.5, 1.5, 2.5 s and so on. It stops
		// at the first check that finds fireBreathArea null.
		yield return new WaitForSeconds(spaceTime * 0.5f);
		
		if(fireBreathArea != null){
			List<Character> charas = this.fireBreathArea.GetCharactersInside(this.fireBreathArea.FilterOwner);
			
			// 攻撃コリジョンを作って、プレイヤーにダメージを与える
			AttackCollision ac = this.fireBreathArea.gameObject.AddComponent<AttackCollision>();
            ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1f, AttackValue, Hit);
			if(this.currentAttack != null){
				ac.hit = this.currentAttack.hitDatas[attackID];
			}
			
			foreach(Character chara in charas)
			{
				// Damage targets the character's own object, not its weak point as in
				// Monster_2001.
				chara.BeHurt(chara.gameObject, ac);
			}
		
			yield return new WaitForSeconds(spaceTime * 0.5f);
			StartCoroutine( FireDamageImp(attackID,spaceTime) );
		}
	}
	
	public override void PlayMotionIdle()
	{
		if (IsFlying)
		{
			animation.Play("anm_12003006");
		}
		else
		{
			base.PlayMotionIdle();
		}
	}
	public override void PlayMotionWalk()
	{
		if (IsFlying)
		{
			animation.Play("anm_12003006");
		}
		else
		{
			base.PlayMotionWalk();
		}
	}
	public override void PlayMotionRun()
	{	
		if (IsFlying)
		{
			animation.Play("anm_12003006");
		}
		else
		{
			base.PlayMotionRun();
		}
	}
	
	public override float GetWalkSpeed()
	{
		if (IsFlying)
		{
			// The flying speed is three times the ground speed, both scaled by
			// MoveSpeedCoefficient. Walk and run speeds are equal.
			return 3.0f * MoveSpeedCoefficient;
		}
		return 1.0f * MoveSpeedCoefficient;
	}
	
	public override float GetRunSpeed()
	{
		if (IsFlying)
		{
			return 3.0f * MoveSpeedCoefficient;
		}
		return 1.0f * MoveSpeedCoefficient;
	}
	
	public override void PlayMotionStartFlying()
	{
		Motion.CrossFade(this.animation, "anm_12003203", -1f);
	}

	public override void PlayMotionStartLanding()
	{
		Motion.CrossFade(this.animation, "anm_12003204", -1f);
	}
	
	private void SetIdle()
	{
		this.animation.Stop();
		
		var idle = new CharacterStateIdle(this);
		idle.Setup(false);
		StateContext.SetState(idle, true);
	}

	protected override void DamageProcess(GameObject hitObj, StageObject attacker,
		 AttackTable.HitData hit, StatusData status, DamageData damage )
	{
		// Only queues the hit. Update applies it later.
		damageInfos.Add(new DamageInfo(hitObj, attacker, hit, status, damage));
	}

	/// <summary>
	/// 行動が終了したときに呼ばれる
	/// </summary>
	/// <param name="skill"></param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		
		//一応範囲を消しとく
		if(this.fireBreathArea != null){
			// Cleared so that a breath area never outlives its action; FireDamageImp then stops at
			// its next check.
			EraseAngleArea(fireBreathArea , 0f);
			fireBreathArea = null;
		}
	}
}

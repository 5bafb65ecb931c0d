/*
 * Runs a web-spinning enemy that lays an angled area, damages whatever is inside it on a timer,
 * and flees. CreateSlowArea builds the area and empties the list of characters already hurt.
 * ApplyWebDamage starts a coroutine that repeats while the area reference is set, and
 * DestroySlowArea or the end of any action clears that reference, which ends the loop. Escape
 * picks an open spot by ray casts and runs there. Update clears the IsEscaped flag three seconds
 * after it turns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_1009 : MiddleMonster {
	// 歩行中に引っかかった敵
	private List<Character> DamagedCharacters = new List<Character>();
	
	private AngleArea slowArea;
	
	private EnemyAIController aiController;
	
	private AISystem.BoolParameter isEscapedParameter;
	private float escapeTimer;
	/// <summary>
	/// Seconds IsEscaped stays true before Update clears it.
	/// </summary>
	private const float EscapeTime = 3f;
	
	#region constructor

	#endregion
		
	#region protected override functions

	protected override void Awake(){
		base.Awake();
		RotateSpeed = 3f;
	}
	
	protected override void Start(){
		base.Start();
		
		aiController = controller as EnemyAIController;
		if( null != aiController && null != aiController.aiRuntimeController ){
			isEscapedParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsEscaped");
		}
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		// 参照できなくなっていたら取得し直し
		if( aiController == null ){
			aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController ){
				isEscapedParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsEscaped");
				escapeTimer = 0f;
				isEscapedParameter.Value = false;
				if( IsAlive() ){
					Idle(false);
				}
			}
		}

		// The timer runs only while IsEscaped is true. At 3 seconds it resets to zero, clears the
		// flag and idles a living enemy. For example, at 0.5 seconds per frame the flag clears on
		// the sixth frame.
		if( isEscapedParameter != null && isEscapedParameter.Value && escapeTimer < EscapeTime ){
			escapeTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if( escapeTimer >= EscapeTime ){
				escapeTimer = 0f;
				isEscapedParameter.Value = false;
				if( IsAlive() ){
					Idle(false);
				}
			}
		}
	}

	protected override void SetupShadow(){
		if( shadows.Count == 0 ){
			string[] basename = { 
				"Head",
				"Hip",
				"tail3",
				"Hand_L",
				"Hand_R1",
				"Needle",
				"ForeArm2_L",
				"ForeArm2_R1",
				"ForeArm3_L",
				"ForeArm3_R1",
			};
			SearchShadows(basename, myTransform, ref shadows);
		}
		
		base.SetupShadow(0.75f);
	}
	
	#endregion

	#region public functions

	// スロウエリア生成
	public void CreateSlowArea(object[] args){
		// Emptying the list lets every character be hurt once by the new area.
		DamagedCharacters.Clear();
		// The arguments are radius, degree and width, in that order, passed to CreateAngleArea
		// with a white colour.
		float radius = (float)args[0];
		float degree = (float)args[1];
		float width = (float)args[2];
		slowArea = CreateAngleArea(radius, degree, width, Color.white);	
	}

	// スロウエリアで巡らせる糸のアタックを実行する
	public void ApplyWebDamage(object[] args){
		float duration = (float)args [0];	// データシートと同じ
		float interval = (float)args [1];	// adefenceInterbalと同じ
		// ダメージ与える
		StartCoroutine(WebDamage(duration, interval));
	}
	
	// スロウエリアの破壊
	public void DestroySlowArea(){
		EraseAngleArea(slowArea);
		slowArea = null;
	}

	private IEnumerator WebDamage(float attackDuration, float collisionInterval){
		// Each round waits half the interval, hits, waits the other half and starts a new round.
		// With interval 1, hits land at 0.5, 1.5 and 2.5 seconds while slowArea is set.
		yield return new WaitForSeconds(collisionInterval * 0.5f);
		if(slowArea != null){
			List<Character> charas = slowArea.GetCharactersInside(
				(owner, chara)=>{
					// Takes every character inside except this enemy itself.
					return owner.gameObject != chara.gameObject;
				}
			);
			List<StageObject> objs = slowArea.GetStageObjectsInside(this.slowArea.FilterOtherTeamId);
			
			AttackCollision ac = slowArea.GetComponent<AttackCollision>();
			// The AttackCollision is added once and reused by later rounds. When there is a
			// current attack, its first hit data is applied each round.
			if( null == ac ){
				ac = slowArea.gameObject.AddComponent<AttackCollision>();
				ac.SetupAttacker(this);
				ac.attack.IsFlying = true;
				ac.SetCollisionData(attackDuration, AttackValue, Hit );
			}
			if(currentAttack != null){
				ac.hit = currentAttack.hitDatas[0];
			}

			foreach( var chara in charas ){
				// Characters are hurt only on their first round inside. Stage objects below are
				// damaged every round.
				if( !DamagedCharacters.Contains(chara) ){
					DamagedCharacters.Add(chara);
					chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, ac);
				}
			}
			foreach( var stageObject in objs ){
				DamageData damage = ac.CreateDamageData( stageObject.defence, false );
				stageObject.Damage( damage );
			}	

			yield return new WaitForSeconds(collisionInterval * 0.5f);
			// The new round hits again only if slowArea is still set. DestroySlowArea and
			// OnActionEnd both clear it.
			StartCoroutine(WebDamage(attackDuration, collisionInterval));
		}
	}

	public override float GetRunSpeed (){
		// Fixed run speed of 4.8, scaled by MoveSpeedCoefficient.
		return 4.8f * MoveSpeedCoefficient;
	}
	
	public void Escape() {
		// 自分の前方、大きく回ることなく逃げれる場所を探し、そこまで逃げる
		if( TargetObject == null ) {
			Idle(false);
		}else {
			CharacterStateMoveToPos state = new CharacterStateMoveToPos(this);
			// Runs to the escape point with path finding. With no target, the enemy just idles.
			state.goalPosition = getEscapePosition();
			state.IsForcedRun = true;
			state.IsUsePathFinding = true;
			StateContext.SetState(state);
		}
	}

	private Vector3 getEscapePosition() {
		Quaternion rotate = Quaternion.Euler(0, 30, 0);  // 30度回転
		float maxDistance = 0;   // 何もぶつからなかった場合、一番遠い結果
		float sumAngle = 0;      // 角度加算
		Vector3 dir = myTransform.forward;  // 30度ずつ探す。
		Vector3 result = Vector3.zero;
		// Casts twelve 15-unit rays at 30-degree steps around the vertical axis, starting forward.
		// The first ray that hits nothing wins at its full 15 units; otherwise the farthest hit
		// point is kept.
		while(sumAngle < 360) {
			Ray ray = new Ray(myTransform.position, dir);
			RaycastHit hit = new RaycastHit();
			if (!Physics.Raycast(ray, out hit, 15)) {
				result = dir * 15;
				break;
			}
			else {
				Vector3 distanceVec = hit.point - myTransform.position;
				if (maxDistance < distanceVec.sqrMagnitude) {
					maxDistance = distanceVec.sqrMagnitude;
					result = distanceVec;
				}
			}
			dir = rotate * dir;
			sumAngle += 30;
		}
		float halfResult = UnityEngine.Random.Range(0.3f, 0.8f);
		// The chosen offset is flattened onto the ground plane and shortened by a random 0.3 to
		// 0.8. For example, a clear forward ray with 0.5 gives a point 7.5 units ahead.
		result.Scale(new Vector3(halfResult, 0, halfResult));
		return myTransform.position + result;
	}

	// ターゲットのいるほうに方向転換する
	public void LookToTarget() {
		if( TargetObject == null ) {
			return;
		}
		Vector3 dir = TargetObject.myTransform.position - myTransform.position;
		CharacterStateRotate state = new CharacterStateRotate(this);
		state.TargetRotate = Util.LookRotation(dir);
		state.IsStopWhenLookToTarget = true;
		// Turns toward the target and stops once within the Margin of 10 of that direction.
		state.Margin = 10;
		StateContext.SetState(state);
	}

	public override void OnActionEnd (ActionSkillTable.Data skill){
		base.OnActionEnd (skill);
		
		// Any action end erases the slow area with no delay, which also stops WebDamage at its
		// next check.
		if( slowArea != null ){
			EraseAngleArea(slowArea, 0f);
			slowArea = null;
		}
	}
	
	#endregion
}

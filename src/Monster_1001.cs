/*
 * Drives a spider-type monster that lays a slowing cone area, damages whatever stands in it on a
 * repeating coroutine, flees from its target and turns back toward it. Update caches the AI
 * runtime's "IsEscaped" flag once a controller is found. While that flag is set, Update counts
 * scaled 3D time up to EscapeTime, then clears the flag and idles the monster. CreateSlowArea has
 * to run before ApplyWebDamage, because the damage coroutine stops as soon as slowArea is null.
 * DestroySlowArea and OnActionEnd clear that field, which is what ends the damage loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 毒炎蜘蛛.
/// </summary>
public class Monster_1001 : MiddleMonster
{
	/// <summary>Max逃走時間.</summary>
	private const float EscapeTime = 3.0f;

	/// <summary>劣化範囲攻撃のデバフ効果を与えたキャラ.</summary>
	private List<Character> DamagedCharacters = new List<Character>();

	/// <summary>劣化範囲.</summary>
	private AngleArea slowArea = null;

	/// <summary>EnemyのAI.</summary>
	private EnemyAIController aiController = null;

	/// <summary>逃走フラグ.</summary>
	private AISystem.BoolParameter isEscapedParameter = null;

	/// <summary>逃走タイマー.</summary>
	private float escapeTimer = 0.0f;

	/// <summary>Character Awake.</summary>
	protected override void Awake()
	{
		base.Awake();

		RotateSpeed = 3.0f;
	}

	/// <summary>更新関数.</summary>
	protected override void Update()
	{
		base.Update();

		// Search AI component.
		if( null == aiController ){
			// The controller may not be an EnemyAIController on early frames, so the cast is
			// retried each frame while it yields null. Once aiController is set, this block is not
			// entered again, even if its runtime controller was missing at that moment.
			aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController ){
				// Cache parameters.
				isEscapedParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsEscaped");
				// Init parameters.
				escapeTimer = 0.0f;
				// Resetting the timer and flag together puts the monster in a known non-escaping
				// state before the AI reads it.
				isEscapedParameter.Value = false;
				if( IsAlive() ){
					Idle( false );
				}
			}
		}

		// Escape timer update.
		if( null != isEscapedParameter && isEscapedParameter.Value == true && EscapeTime > escapeTimer ){
			// The EscapeTime > escapeTimer guard stops counting at the limit. For example, if
			// DeltaTime3D is 0.02 per frame, 150 frames bring escapeTimer from 0 to 3.0.
			escapeTimer += TimeManager.I.DeltaTime3D;
			if( EscapeTime <= escapeTimer ){
				// Resetting to zero lets a later escape start a fresh 3-second window.
				escapeTimer = 0.0f;
				isEscapedParameter.Value = false;
				if( IsAlive() ){
					Idle( false );
				}
			}
		}
	}

	/// <summary>Setup shadow.</summary>
	protected override void SetupShadow()
	{
		if( 0 == shadows.Count ){
			string[] bodies = new string[]{
				"Head",
				"Hip",
				"Hand_L",
				"Hand_R1",
				"Needle",
				"ForeArm2_L",
				"ForeArm2_R1",
				"ForeArm3_L",
				"ForeArm3_R1",
			};
			// Bone lookups run only while the shadow list is empty, so repeated calls reuse it;
			// the base call with 0.75 runs either way.
			SearchShadows( bodies, myTransform, ref shadows );
		}
		base.SetupShadow( 0.75f );
	}

	/// <summary>
	/// 劣化範囲発生.
	/// </summary>
	public void CreateSlowArea( object[] args )
	{
		// Clearing here means characters hit by an earlier area can take the burst once again from
		// the new one.
		DamagedCharacters.Clear();

		// The three boxed floats are passed to CreateAngleArea in array order. An element that is
		// not a boxed float makes the unbox cast throw InvalidCastException.
		float s = ( float )args[ 0 ];
		float w = ( float )args[ 1 ];
		float d = ( float )args[ 2 ];
		slowArea = CreateAngleArea( s, w, d, Color.white );

	}

	public void ApplyWebDamage( object[] args )
	{
		float attackDuration = ( float )args[ 0 ];
		float collisionInterval = ( float )args[ 1 ];

		// WebDamage reschedules itself after each tick for as long as slowArea stays set.
		StartCoroutine( WebDamage( attackDuration, collisionInterval ) );

	}

	/// <summary>劣化範囲を解除.</summary>
	public void DestroySlowArea()
	{
		// Nulling the field ends the WebDamage chain, because its next run finds no area and does
		// not restart.
		EraseAngleArea( slowArea );
		slowArea = null;
	}

	/// <summary>劣化効果を与える.</summary>
	private IEnumerator WebDamage( float attackDuration, float collisionInterval )
	{
		// 攻撃の発生タイミングをずらす.
		yield return new WaitForSeconds( collisionInterval * 0.5f );

		// When the area is gone, the coroutine ends without starting another, so the repeating
		// damage stops here.
		if( null != slowArea ){
			// 範囲内のキャラオブジェクトを取得.
			List<Character> charas = slowArea.GetCharactersInside( ( owner, chara ) => owner.gameObject != chara.gameObject );
			// 範囲内のステージオブジェクトを取得.
			List<StageObject> objs = slowArea.GetStageObjectsInside( slowArea.FilterOtherTeamId );

			// 当たり判定.
			AttackCollision ac = slowArea.GetComponent<AttackCollision>();
			// The AttackCollision is added to the area object once and reused on later ticks; only
			// its hit data is refreshed from currentAttack on each tick.
			if( null == ac ){
				ac = slowArea.gameObject.AddComponent<AttackCollision>();
				ac.SetupAttacker( this );
				ac.attack.IsFlying = true;	// 必ずダメージ.
				ac.SetCollisionData( attackDuration, AttackValue, Hit );
			}
			if( null != currentAttack ){
				ac.hit = currentAttack.hitDatas[ 0 ];
			}

			// DamagedCharacters limits each character to one burst per area, however many ticks it
			// spends inside.
			foreach( Character chara in charas ){
				// 1回だけダメージ.
				if( !DamagedCharacters.Contains( chara ) ){
					DamagedCharacters.Add( chara );

					// Burst damage.
					chara.BeHurt( chara.GetWeakPointTransform( this ).gameObject, ac );
				}
			}
			// Stage objects are not tracked in DamagedCharacters, so they take damage on every
			// tick while they are inside the area.
			foreach( StageObject obj in objs ){
				DamageData damageData = ac.CreateDamageData( obj.defence, false );
				obj.Damage( damageData );
			}

			// Example: with collisionInterval 1.0, the first tick lands 0.5 s after start. Each
			// later tick comes 1.0 s after the previous one: the 0.5 s wait here plus the 0.5 s
			// wait at the start of the next coroutine.
			yield return new WaitForSeconds( collisionInterval * 0.5f );

			StartCoroutine( WebDamage( attackDuration, collisionInterval ) );
		}
	}

	/// <summary>Get move speed.</summary>
	public override float	GetRunSpeed()
	{
		// km/h → [cm/s].
		return 4.8f * MoveSpeedCoefficient;
	}

	/// <summary>逃走開始.</summary>
	public void Escape()
	{
		// Without a target there is nothing to flee from, so the monster idles instead of moving.
		if( null == TargetObject ){
			// Idle.(念のため)
			Idle( false );
			return;
		}

		CharacterStateMoveToPos stateMove = new CharacterStateMoveToPos( this );
		stateMove.goalPosition = getEscapePosition();
		stateMove.IsForcedRun = true;
		stateMove.IsUsePathFinding = true;
		StateContext.SetState( stateMove );
	}

	/// <summary>Get escape position.</summary>
	private Vector3 getEscapePosition()
	{
		// Casts up to 12 rays at 30-degree steps around the Y axis, starting from forward. The
		// first direction with no hit within 15 units wins outright, at full 15-unit length.
		// Otherwise the direction whose hit point is farthest, compared by squared distance, is
		// kept.
		const float Dir = 30.0f;
		Quaternion rot = Quaternion.Euler( 0.0f, Dir, 0.0f );

		float nearDist = 0.0f;
		float sc = 0.0f;
		Vector3 myForward = myTransform.forward;
		Vector3 escapePath = Vector3.zero;
		while( sc < 360.0f ){
			Ray ray = new Ray( myTransform.position, myForward );

			// Ray check items.
			RaycastHit rayHit2 = new RaycastHit();
			if( !Physics.Raycast( ray, out rayHit2, 15.0f ) ){
				escapePath = ( myForward * 15.0f );
				break;
			}
			
			// Check far.
			Vector3 path = ( rayHit2.point - myTransform.position );
			float pathDist = path.sqrMagnitude;
			if( nearDist < pathDist ){
				nearDist = pathDist;
				escapePath = path;
			}
			myForward = ( rot * myForward );
			sc += Dir;
		}

		// Random by 30..80%.
		float rand = Random.Range( 0.3f, 0.8f );
		// A zero Y factor keeps the goal at the monster's own height, and X and Z shrink to 30–80%
		// of the chosen path. Example: an open 15-unit path with rand 0.5 gives a goal 7.5 units
		// away. If every ray hits at zero distance, escapePath stays zero and the goal is the
		// current position.
		escapePath.Scale( new Vector3( rand, 0.0f, rand ) );

		return myTransform.position + escapePath;
	}

	/// <summary>
	/// ターゲットの方を向く.
	/// </summary>
	public void LookToTarget()
	{
		if( null == TargetObject ){
			return;
		}

		Vector3 dir = ( TargetObject.myTransform.position - myTransform.position );
		CharacterStateRotate stateRotate = new CharacterStateRotate( this );
		stateRotate.TargetRotate = Util.LookRotation( dir );
		stateRotate.IsStopWhenLookToTarget = true;
		stateRotate.Margin = 10.0f;
		StateContext.SetState( stateRotate );
	}

	/// <summary>連続行動の各アクション終了待ち.</summary>
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );

		// 劣化範囲を解除.
		if( null != slowArea ){
			// Clearing slowArea after any finished action also stops WebDamage. Unlike
			// DestroySlowArea, this call passes 0.0 as the second argument.
			EraseAngleArea( slowArea, 0.0f );
			slowArea = null;
		}
	}
}

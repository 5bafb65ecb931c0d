/*
 * Controls a plant-like monster that ignores debuffs, blocks frontal hits behind a timed barrier,
 * swallows its target, spits it out with damage, and spawns flower and pile objects. The barrier
 * runs in a cycle. SetPossibleBarrier publishes readiness to the AI's "IsPossibleBarrier" flag.
 * StartBarrier and EndBarrier push a mode-change state carrying an eMode value, which OnModeChange
 * maps to SetupBarrier or DestroyBarrier. UpdateBarrier counts the 60-second active time down to
 * DestroyBarrier, then a 10-second cooldown until readiness returns. Catching is mirrored into the
 * AI's "Hold" parameter, and while it is set, Status ignores new statuses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マカロン.
/// </summary>
public class Monster_1002 : MiddleMonster
{
	/// <summary>バリアの敵スキルID.</summary>
	private const int ENEMY_SKILLID_BARRIER = 10;
	/// <summary>バリア展開時間.</summary>
	private const float BARRIER_ACTIVE_TIME_MAX = 60.0f;
	/// <summary>バリア発動可能時間.</summary>
	private const float BARRIER_POSSIBLE_TIME_MAX = 10.0f;

	/// <summary>ウィークポイント.</summary>
	private Transform weakTransform;
	/// <summary>キャラを咥える位置を定義するためのTransform.</summary>
	private Transform mouseTransform;
	/// <summary>バリアタイマー.</summary>
	private float barrierTimer = 0.0f;
	/// <summary>バリアフラグ.</summary>
	private AISystem.BoolParameter isBarrierParameter = null;
	/// <summary>バリア発動可能フラグ.</summary>
	private bool possibleBarrier = false;
	/// <summary>バリア展開中フラグ.</summary>
	private bool isBarrier = false;
	/// <summary>バリアエフェクト.</summary>
	private EffectController barrierEffect = null;

	/// <summary>StageID_DeathFlower.</summary>
	private static int DeathFlowerEventID = 128;

	/// <summary>フォレストクイーン・イーティングアタックのキー.</summary>
	private static int ForestQueenEatAttackID = 11002011;
	/// <summary>ヒドラ・イーティングアタックのキー.</summary>
	private static int HydraEatAttackID = 11002314;

	/// <summary>モード.</summary>
	private enum eMode
	{
		/// <summary>バリア開始.</summary>
		BarrierStart = 0,
		/// <summary>バリア終了.</summary>
		BarrierEnd = 1,
	}

	/// <summary>デバフ状態を受け付けるかどうか.</summary>
	public override bool IsDebuffEnabled
	{
		get
		{
			// NOT bahavior for the debuff.
			return false;
		}
	}

	/// <summary>影生成.</summary>
	protected override void SetupShadow()
	{
		if( 0 == shadows.Count ){
			string[] bodies = new string[]{
				"Root",
				"Head",
				"Hand_L",
				"Hand_R",
				"Arm3_L",
				"Arm3_R",
			};
			SearchShadows( bodies, myTransform, ref shadows );
		}
		base.SetupShadow( 0.75f );
	}

	/// <summary>CharacterObject Awake.</summary>
	protected override void Awake()
	{
		base.Awake();

		RotateSpeed = 1.0f;
		// Both bones are looked up once. If Mouth_pos is missing, mouseTransform stays null and
		// EatPlayer does nothing; GetWeakPointTransform returns whatever the Spine1 lookup gave.
		weakTransform = SearchTransform( "Spine1" );
		mouseTransform = SearchTransform( "Mouth_pos" );
	}

	/// <summary>更新関数.</summary>
	protected override void Update()
	{
		base.Update();

		// Swallowed characters are moved to CatchTransform every frame so they follow the mouth
		// while hidden; OnCatchCharacter has shrunk them to zero scale.
		Character[] caughters = GetCatchCharacters();
		if( null != caughters && null != CatchTransform ){
			foreach( Character caught in caughters ){
				caught.myTransform.position = CatchTransform.position;
			}
		}

		// バリア展開処理.
		UpdateBarrier();
	}

	/// <summary>ステータス付加.</summary>
	public override void Status( StatusData status )
	{
		// 捕獲中は無効状態付加しない(State変更と見た目の関係)
		EnemyAIController ai = controller as EnemyAIController;
		// Because Hold is read from the AI, any status is dropped while something is held, before
		// base.Status runs.
		if( null != ai && null != ai.aiRuntimeController ){
			AISystem.GameObjectParameter caughters = ( AISystem.GameObjectParameter )ai.aiRuntimeController.controller.GetParameter( "Hold" );
			if( null != caughters && null != caughters.Value ){
				return;
			}
		}

		base.Status( status );

		// Barrier removal is decided only on the original or standalone instance. It ends the
		// barrier when any one of the nine listed statuses is present after base.Status, whether
		// that status is new or was already there.
		if( isBarrier ){
			// オリジナル、またはスタンドアロンのみ処理する.
			if( IsOriginal || IsStandalone ){
			// 無効状態がひとつでも有効になった場合はバリア無効.
				if( null != GetStatus( Refer.Status.Freeze )
					|| null != GetStatus( Refer.Status.DevilFreeze )
					|| null != GetStatus( Refer.Status.Shock )
					|| null != GetStatus( Refer.Status.Sleep )
					|| null != GetStatus( Refer.Status.Stun )
					|| null != GetStatus( Refer.Status.SpeedDown )
					|| null != GetStatus( Refer.Status.Poison )
					|| null != GetStatus( Refer.Status.Darkness )
					|| null != GetStatus( Refer.Status.Burning )
					){
					DestroyBarrier();
				}
			}
		}
	}

	/// <summary>ウィークポイントとなるTransform取得.</summary>
	public override Transform GetWeakPointTransform( StageObject attacker )
	{
		return weakTransform;
	}

	/// <summary>種設置開始処理.</summary>
	public void CreateSeedAngleArea( object[] args )
	{
		float radius = ( float )args[ 0 ];
		float degree = ( float )args[ 1 ];
		float width = ( float )args[ 2 ];
		// effectArea is an inherited field, and SproutDeathFlowers later reads its radius and
		// degree, so this call has to come first.
		effectArea = CreateAngleArea( radius, degree, width, Color.white );
		effectArea.gameObject.name = "SeedArea";
	}

	/// <summary>Create death flower.</summary>
	public void SproutDeathFlowers()
	{
		// Tops the stage up to 10 flowers: existing ones found by DeathFlowerEventID are counted,
		// and only the shortfall is spawned. Example: with 7 existing, 3 new flowers grow with
		// delays of 0, 0.2 and 0.4 s.
		List<StageEvent> deathFlowers = Singleton<StageManager>.I.SearchEvents( DeathFlowerEventID );
		const int count = 10;
		if( count > deathFlowers.Count ){
			// Sprout now.
			int sproutIndex = 0;
			for( int i = deathFlowers.Count; i < count; ++i ){
				// Each flower lands at a random distance between 25% and 100% of the area radius,
				// at a random yaw within half the area angle either side of the monster's facing,
				// so it falls inside the cone.
				Vector3 pos = ( Vector3.forward * Random.Range( effectArea.radius * 0.25f, effectArea.radius ) );
				Quaternion rot = Quaternion.Euler( 0.0f, Random.Range( -effectArea.degree * 0.5f, effectArea.degree * 0.5f ), 0.0f );
				pos = ( myTransform.position + myTransform.rotation * rot * pos );
				Vector3 diff = ( pos - myTransform.position );
				diff.y = 0.0f;
				// Spawned at zero scale and grown to full size by iTween. Each faces away from the
				// monster on the XZ plane, with up to 15 degrees of random yaw either way.
				StageObject flower = Singleton<StageManager>.I.PopPlacementObject( 10013, pos, Util.LookRotation( diff ) * Quaternion.Euler( 0.0f, Random.Range( -15.0f, 15.0f ), 0.0f ), new Vector3( 0.0f, 0.0f, 0.0f ), DeathFlowerEventID );
				iTween.ScaleTo( flower.gameObject, iTween.Hash( "scale", Vector3.one, "time", 0.5f, "delay", sproutIndex * 0.2f, "easetype", iTween.EaseType.easeOutBack ) );
				++sproutIndex;
			}
		}

		// The seed area is erased whether or not any flower was spawned.
		EraseAngleArea( effectArea, 0.5f );
	}

	/// <summary>パイル生成.</summary>
	public void CreatePile( object[] args )
	{
		if( null == TargetObject ){
			return;
		}
		float wait = ( float )args[ 0 ];
		string objectName = ( string )args[ 1 ];
		// The target's position is captured now, so the pile appears where the target stood, wait
		// seconds later, even if the target moves.
		StartCoroutine( ProcessPilie( TargetObject.myTransform.position, wait, objectName ) );
	}
	private IEnumerator ProcessPilie( Vector3 pos, float wait, string objectName )
	{
		yield return new WaitForSeconds( wait );
		Singleton<SoundManager>.I.Play( SoundManager.SE.se_as_11002202_e );
		// The placement ID is the 8 characters after the "Pile" prefix, parsed as an int; for
		// example, "Pile12345678" gives 12345678. A shorter name, or non-digits in those 8
		// characters, makes Substring or int.Parse throw.
		PlacementObject pileObject = Singleton<StageManager>.I.PopPlacementObject( int.Parse( objectName.Substring( "Pile".Length, 8 ) ), pos, Quaternion.identity, Vector3.one );
		
		// Only HydraHead and AgaveVine results get an owner and hit data; any other placement type
		// is left as spawned.
		if( pileObject is HydraHead ) {
			( (HydraHead)pileObject ).Owner = this;
			( (HydraHead)pileObject ).HitData = AttackTable.Datas[11002312].hitDatas[0];
		} else if( pileObject is AgaveVine ) {
			( (AgaveVine)pileObject ).Owner = this;
			( (AgaveVine)pileObject ).HitData = AttackTable.Datas[11002005].hitDatas[0];
		}
	}

	/// <summary>攻撃対象を食べる.</summary>
	public void EatPlayer( float radius )
	{
		if( null == TargetObject ){
			return;
		}
		// 死んでいたら何もしない.
		if( TargetObject.IsDead() ){
			return;
		}
		// プレイヤーもしくはパートナー以外は何もしない.
		if( !TargetObject.IsOriginal && !TargetObject.IsStandalone ){
			return;
		}
		// 口の位置が設定されていなかったら何もしない.
		if( null == mouseTransform ){
			return;
		}

		// Squared distances avoid a square root. Example: radius 2 and a target 1.5 units from the
		// mouth gives 2.25 < 4, so the target is caught; at exactly 2 units it is not.
		Vector3 diffPos = ( TargetObject.myTransform.position - mouseTransform.position );
		if( diffPos.sqrMagnitude >= radius * radius ){
			return;
		}
		Character chara = TargetObject as Character;
		if( null == chara ){
			return;
		}
		// キャラクターを捕獲.
		SetCatchTransform( mouseTransform );
		// SetCatchTransform comes first so that Update pins the victim to the mouth from the next
		// frame.
		CatchCharacter( chara );
	}
	
	/// <summary>吐き出す攻撃のアタックテーブルのキーを取得.</summary>
	private int attackTableKeyForSpitOutAttack()
	{
		int key;
		// The Hydra key is used whenever the attack table holds it; otherwise the ForestQueen key
		// is used.
		if( AttackTable.Datas.ContainsKey( HydraEatAttackID ) ){
			key = HydraEatAttackID;
		}else{
			key = ForestQueenEatAttackID;
		}
		return key;
	}
	
	/// <summary>食べているキャラを開放.</summary>
	public void EatRelease( int attackId )
	{
		Character[] caughters = GetCatchCharacters();
		if( null == caughters ){
			return;
		}
		int key = attackTableKeyForSpitOutAttack();
		// Each caught character gets its own attack collision, built from the chosen table entry
		// and the passed attackId.
		foreach( Character caught in caughters ){
			// Create attack instance.
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision( this
				, gameObject
				, AttackTable.Datas[ key ]
				, attackId
				, Vector3.zero
				, Vector3.one
				, string.Empty
				, 0.1f
			);
			// 解放時にダメージ.
			caught.BeHurt( caught.GetWeakPointTransform( this ).gameObject, ac );
		}
		// Every victim is hurt before all caught characters are released.
		ReleaseAllCatchCharacter( true );
	}

	/// <summary>食べているキャラにダメージを与える.</summary>
	public void EatDamage( int attackId )
	{
		Character[] caughters = GetCatchCharacters();
		if( null == caughters ){
			return;
		}
		int key = attackTableKeyForSpitOutAttack();
		// Deals the same per-victim damage as EatRelease, but the victims stay held.
		foreach( Character caught in caughters ){
			// Create attack instance.
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision( this
				, gameObject
				, AttackTable.Datas[ key ]
				, attackId
				, Vector3.zero
				, Vector3.one
				, string.Empty
				, 0.1f
			);
			// ダメージ.
			caught.BeHurt( caught.GetWeakPointTransform( this ).gameObject, ac );
		}
	}

	/// <summary>キャラクターを捕獲したイベント.</summary>
	protected override void OnCatchCharacter( Character target )
	{
		base.OnCatchCharacter( target );

		// Zero scale hides the swallowed character while it is held.
		target.myTransform.localScale = Vector3.zero;

		EnemyAIController ai = controller as EnemyAIController;
		if( null != ai && null != ai.aiRuntimeController ){
			AISystem.GameObjectParameter caughters = ( AISystem.GameObjectParameter )ai.aiRuntimeController.controller.GetParameter( "Hold" );
			if( null != caughters ){
				Character[] caught = GetCatchCharacters();
				if( null != caught && 0 < caught.Length ){
					// Only the first caught character is written to Hold; InvokeVariableSet is
					// then called on the runtime.
					caughters.Value = caught[ 0 ].gameObject;
					ai.aiRuntimeController.InvokeVariableSet();
				}
			}
		}
	}

	/// <summary>捕獲開放したイベント.</summary>
	protected override void OnReleaseCatchCharacter( Character target )
	{
		base.OnReleaseCatchCharacter( target );

		EnemyAIController ai = controller as EnemyAIController;
		if( null != ai && null != ai.aiRuntimeController ){
			AISystem.GameObjectParameter caughters = ( AISystem.GameObjectParameter )ai.aiRuntimeController.controller.GetParameter( "Hold" );
			if( null != caughters ){
				// Clearing Hold lets Status accept statuses again.
				caughters.Value = null;
			}
		}
	}
	
	/// <summary>アクション終了イベント.</summary>
	protected override void OnActionEndRelease( ActionSkillTable.Data skill )
	{
		// Eating attack ?
		if( !IsActingAction() ){
			// When no action is in progress and the skill includes either of these attack IDs,
			// base handling is skipped for this skill.
			if( skill.attackIds.Contains( 11002010 ) || skill.attackIds.Contains( 11002313 ) ){
				return;
			}
		}
		base.OnActionEndRelease( skill );
	}

	/// <summary>Character受ダメージ関数（※Character個別特殊処理提供用）.</summary>
	public override int Damage( DamageData damage )
	{
		// バリア処理.
		if( isBarrier && !damage.IsSlipDamage && !IsBack( damage.Attacker ) ){
			// The barrier blocks only non-slip damage from an attacker that IsBack does not place
			// behind the monster. Under the new hit specification a critical still goes through;
			// any other such hit becomes a zero-damage guard before base.Damage runs.
			if( !damage.IsCritical || !Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification ){	// 新仕様クリティカルの場合はガードしない
				Singleton<SoundManager>.I.Play( SoundManager.SE.guard );
				damage.IsGuard = true;
				damage.DamageValue      = 0;
				damage.ElementDamageValue       = 0;
			}
		}
		return base.Damage( damage );
	}

	/// <summary>破棄時の処理.</summary>
	protected override void OnDestroy()
	{
		// バリアエフェクトの破棄.
		StopBarrierEffect();

		// The barrier effect is stopped before base teardown so it is not left playing.
		base.OnDestroy();
	}

	/// <summary>バリア発動可能フラグ変更.</summary>
	public void SetPossibleBarrier( bool enable )
	{
		// The AI parameter is looked up lazily. Until it is found, calls leave possibleBarrier
		// unchanged, so UpdateBarrier keeps retrying each frame.
		if( null == isBarrierParameter ){
			// Cache parameters.
			EnemyAIController ai = controller as EnemyAIController;
			if( null != ai ){
				AIRuntimeController airuntime = ai.aiRuntimeController;
				if( null != airuntime ){
					isBarrierParameter = (AISystem.BoolParameter)airuntime.controller.GetParameter("IsPossibleBarrier");
				}
			}
		}
		if( null != isBarrierParameter ){
			possibleBarrier = enable;
			isBarrierParameter.Value = enable;
		}
	}

	/// <summary>バリア展開処理.</summary>
	public void UpdateBarrier()
	{
		// Cycle example: SetupBarrier sets the timer to 60. After 60 s of DeltaTime3D the barrier
		// is destroyed and the timer becomes 10. After 10 more seconds, possibleBarrier turns true
		// again. barrierTimer starts at 0, so the barrier is marked available on the first frame
		// the parameter can be found.
		if( !isBarrier ){
			// バリア未展開.
			if( !possibleBarrier ){
				// 発動出来ない.
				if( 0.0f < barrierTimer ){
					barrierTimer -= TimeManager.I.DeltaTime3D;
				}
				// バリア発動可能になるまでの間.
				if( barrierTimer <= 0.0f ){
					SetPossibleBarrier( true );
				}
			}
		}else{
			// バリア展開中.
			if( 0.0f < barrierTimer ){
				barrierTimer -= TimeManager.I.DeltaTime3D;
				if( barrierTimer <= 0.0f ){
					// DestroyBarrier sets the 10-second cooldown, which the not-active branch
					// above then counts down.
					DestroyBarrier();
				}
			}
		}
	}

	/// <summary>バリア開始.</summary>
	public void StartBarrier( int skillId )
	{
		// An ID of 0 is treated as no matching skill, and nothing happens.
		int id = GetEnemySkillId( skillId );
			if( id == 0 ){
			return;
		}

		MonsterStateModeChange state = new MonsterStateModeChange( this );
		state.Setup( ( int )eMode.BarrierStart, id );
		StateContext.SetState( state );
	}

	/// <summary>バリア終了.</summary>
	public void EndBarrier()
	{
		MonsterStateModeChange state = new MonsterStateModeChange( this );
		state.Setup( ( int )eMode.BarrierEnd );
		StateContext.SetState( state );
	}

	/// <summary>バリアセットアップ.</summary>
	private void SetupBarrier()
	{
		// Returning early keeps a repeated BarrierStart from restarting the 60-second timer or
		// spawning a second effect.
		if( isBarrier ){
			// 複数セットアップ対策.
			return;
		}

		// バリア状態.
		isBarrier = true;
		// Clearing readiness stops the AI from treating the barrier as available while it is up.
		SetPossibleBarrier( false );

		// Stop effect.
		StopBarrierEffect();

		barrierEffect = PlayEffect( Monster.Effect.MacaroonBarrier );
		if( null != barrierEffect ){
			// Adjust scale.
			barrierEffect.LocalScale = myTransform.localScale;
			barrierEffect.PlayDefault();
		}

		// Timer.
		barrierTimer = BARRIER_ACTIVE_TIME_MAX;
	}

	/// <summary>バリア破棄.</summary>
	private void DestroyBarrier()
	{
		// バリア解除.
		isBarrier = false;
		// バリア破棄したので、エフェクトも停止しておく.
		StopBarrierEffect();

		// バリアを再利用可能な状態にする.
		barrierTimer = BARRIER_POSSIBLE_TIME_MAX;
	}

	/// <summary>バリア関連のエフェクト停止.</summary>
	private void StopBarrierEffect()
	{
		// The null return lets OnDestroy, SetupBarrier and DestroyBarrier call this whether or not
		// an effect is playing.
		if( null == barrierEffect ){
			return;
		}

		StopEffect( barrierEffect );
		barrierEffect = null;
	}

	/// <summary>モード切替.</summary>
	public override void OnModeChange( int id )
	{
		// IDs other than the two eMode values are ignored.
		if( id == ( int )eMode.BarrierStart ){
			// バリア開始.
			SetupBarrier();
		}else if( id == ( int )eMode.BarrierEnd ){
			// バリア終了.
			DestroyBarrier();
		}
	}
}

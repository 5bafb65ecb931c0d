/*
 * Runs a boss that carries two breakable side turrets and drives the AI graph through shared
 * parameters. The boss's Update finds the turrets from stage data and referees a link-attack
 * handshake with them. It also counts down a cannon charge, which Damage can break early, and
 * raises a summon flag once both turrets are out of their default mode. Each turret attaches
 * itself to a bone of the boss. When broken, a turret draws lots on a timer to become repairable,
 * then steps through repair modes that are played as mode-change states. Only the room owner or a
 * standalone instance changes modes, spawns monsters or sends positions; other clients mirror
 * visuals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Model = QuestGenerateModel;

/// <summary>
/// ユグド5階 ボスフィールド
/// </summary>
public class Monster_2013 : BossMonster
{
	/// <summary>
	/// Counters for one cannon charge: the remaining countdown time, the hit points left before the
	/// charge breaks, and whether a hit has already been counted this frame.
	/// </summary>
	private class ChargeState
	{
		/// <summary>
		/// Cost of one counted hit against the charge's pool of Max. With a pool of 100, ten axe
		/// hits break it, or a hundred hits with any other weapon.
		/// </summary>
		public enum eAttackCnt
		{
			Normal = 1,
			Axe = 10,
			Max = 100,
		}

		public float time = 0.0f;
		public int attackCnt = 0;
		public bool isDamage = false;
	}
	/// <summary>
	/// Numeric values are shared with the AI graph's ModeType parameter and with ModeChange, which
	/// tests the raw values 6 and 8.
	/// </summary>
	public enum eModeType
	{
		//通常
		NORMAL	= 0,
		//甲羅判定
		SHELL_CHARGE = 2,
		//陰海月砲発射
		SHELL_FIRING = 3,
		//破壊後、陰海月砲終了
		SHELL_END = 6,
		//ダメージ判定により、陰海月砲発射終了
		SHELL_BROKEN = 7,
		//破壊後、陰海月砲発射終了
		SHELL_END_BROKEN = 8,
	}

	/// <summary>
	/// Link-attack handshake states, written both by this boss and by each turret through their
	/// LinkAttackType parameters.
	/// </summary>
	public enum eLinkAttackType
	{
		//何もしていない
		NONE = 0,
		//攻撃中
		START = 1,
		//待機中
		WAIT = 2,
		//両方とも待機中
		WAIT_ALL = 3,
		//攻撃
		ATTACK = 4,
		//終了
		END = 5,
	}

	/// <summary>
	/// Bit flags combined with |= and &amp;=, so the summon flag and the first-summon flag can be
	/// set or cleared independently.
	/// </summary>
	[System.Flags]
	public enum ePopEnemyModeType
	{
		//何もしていない
		NONE	= 0x00000000,
		//モンスター召喚
		POP		= 0x00000001,
		//初回処理
		FIRST_POP = 0x00000002,
	}

	private AIRuntimeController aiRuntimeController;

	// 左の副将
	private AISystem.BoolParameter isLeftSubMonsterAliveParameter;
	/// <summary>
	/// Every property below keeps a local copy and mirrors writes into its AI parameter when one
	/// was found, so the value survives while the AI controller is not yet available.
	/// </summary>
	private bool isLeftSubMonsterAliveValue;
	private bool isLeftSubMonsterAlive { get { return isLeftSubMonsterAliveValue; } set { isLeftSubMonsterAliveValue = value; if (null != isLeftSubMonsterAliveParameter) isLeftSubMonsterAliveParameter.Value = isLeftSubMonsterAliveValue; } }

	// 右の副将
	private AISystem.BoolParameter isRightSubMonsterAliveParameter;
	private bool isRightSubMonsterAliveValue;
	private bool isRightSubMonsterAlive { get { return isRightSubMonsterAliveValue; } set { isRightSubMonsterAliveValue = value; if (null != isRightSubMonsterAliveParameter) isRightSubMonsterAliveParameter.Value = isRightSubMonsterAliveValue; } }

	// モンスターの召喚
	private AISystem.BoolParameter isPopEnemyParameter;
	private bool isPopEnemyValue;
	private bool isPopEnemy { get { return isPopEnemyValue; } set { isPopEnemyValue = value; if (null != isPopEnemyParameter) isPopEnemyParameter.Value = isPopEnemyValue; } }
	private AISystem.IntParameter popEnemyModeTypeParameter;
	private ePopEnemyModeType popEnemyModeTypeValue = ePopEnemyModeType.NONE;
	private ePopEnemyModeType PopEnemyModeType { get { return popEnemyModeTypeValue; } set { popEnemyModeTypeValue = value; if (null != popEnemyModeTypeParameter) popEnemyModeTypeParameter.Value = (int)popEnemyModeTypeValue; } }

	/// <summary>
	/// Summon templates keyed by their stage-data val1; only the first enemy seen for each key is
	/// kept.
	/// </summary>
	private Dictionary<int,InGameManager.Enemy> popEnemyDataMasters = new Dictionary<int,InGameManager.Enemy>();

	// 連結攻撃
	private AISystem.IntParameter linkAttackTypeParameter;
	private eLinkAttackType linkAttackValue;
	/// <summary>
	/// Unlike the bool properties, the getter reads the value back from the AI parameter, so
	/// changes the AI graph makes are seen here.
	/// </summary>
	private eLinkAttackType LinkAttackType { get { if (null != linkAttackTypeParameter) linkAttackValue = (eLinkAttackType)linkAttackTypeParameter.Value; return linkAttackValue; } set { linkAttackValue = value; if (null != linkAttackTypeParameter) linkAttackTypeParameter.Value = (int)linkAttackValue; } }

	// モード
	private AISystem.IntParameter modeTypeParameter;
	private eModeType modeTypeValue;
	private eModeType ModeType { get { if (null != modeTypeParameter) modeTypeValue = (eModeType)modeTypeParameter.Value; return modeTypeValue; } set { modeTypeValue = value; if (null != modeTypeParameter) modeTypeParameter.Value = (int)modeTypeValue; } }

	// 倒された
	private AISystem.BoolParameter isLastActionParameter;
	private bool isLastActionValue;
	public bool IsLastAction { get { return isLastActionValue; } set { isLastActionValue = value; if (null != isLastActionParameter) isLastActionParameter.Value = isLastActionValue; } }

	// 左の副将のデータ
	private InGameManager.Enemy lMonsterData;
	// 左の副将
	private SubMonster lMonster;
	// 右の副将のデータ
	private InGameManager.Enemy rMonsterData;
	// 右の副将
	private SubMonster rMonster;

	// モンスター召喚データ
	private InGameManager.Enemy[] popEnemyDatas;

	// 大砲発射状態
	private ChargeState chargeState = new ChargeState();

	// モンスター召喚の位置
	private Transform sponeTransform;

	// マウスコライダー
	GameObject mouseCannonGameObject;

	// ヒットリスナ
	HitListener mouseCannonHitListener;

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Binds the AI parameters, then locates the turret data and the summon templates in the stage
	/// that holds this boss's own stage data.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// When the AI controller is not ready yet, binding is retried in Update.
		EnemyAIController enemyAIController = controller as EnemyAIController;
		if (null != enemyAIController)
		{
			aiRuntimeController = enemyAIController.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				isLeftSubMonsterAliveParameter = aiRuntimeController.controller.GetParameter("IsLefttSubMonsterAlive") as AISystem.BoolParameter;
				isLeftSubMonsterAlive = false;
				isRightSubMonsterAliveParameter = aiRuntimeController.controller.GetParameter("IsRightSubMonsterAlive") as AISystem.BoolParameter;
				isRightSubMonsterAlive = false;
				isPopEnemyParameter = aiRuntimeController.controller.GetParameter("IsPopEnemy") as AISystem.BoolParameter;
				isPopEnemy = false;
				linkAttackTypeParameter = aiRuntimeController.controller.GetParameter("LinkAttackType") as AISystem.IntParameter;
				LinkAttackType = eLinkAttackType.NONE;
				modeTypeParameter = aiRuntimeController.controller.GetParameter("ModeType") as AISystem.IntParameter;
				ModeType = eModeType.NORMAL;
				isLastActionParameter = aiRuntimeController.controller.GetParameter("IsLastAction") as AISystem.BoolParameter;
				IsLastAction = false;
				popEnemyModeTypeParameter = aiRuntimeController.controller.GetParameter("PopEnemyMode") as AISystem.IntParameter;
				PopEnemyModeType = ePopEnemyModeType.NONE;
			}
		}

		// Summoned monsters are placed relative to this child transform by
		// GetPopEnemySpawnPosition.
		sponeTransform = FindTransformInChildren(myTransform, "Summon_pos");

		mouseCannonGameObject = SearchTransform("MouseCol_pos").gameObject;

		//本体情報
		foreach(var stage in InGameManager.I.stages)
		{
			if(stage.Value.enemies.Contains(stageEnemyData))
			{
				// Turrets share the boss's group and sit at fixed val1 offsets: +1 is the left
				// turret and +2 the right one. A missing entry leaves the data null, and the
				// owner's Update then ends the boss.
				List<InGameManager.Enemy> enemies = stage.Value.enemies.FindAll(o => o.data.group == stageEnemyData.data.group);
				//左のモンスター情報
				lMonsterData = enemies.Find(o => o.data.val1 == (stageEnemyData.data.val1 + 1));
				//右のモンスター情報
				rMonsterData = enemies.Find(o => o.data.val1 == (stageEnemyData.data.val1 + 2));

				break;
			}
		}

		//本体のステージデータ情報を利用して召喚データを作る
		foreach(var stage in InGameManager.I.stages)
		{
			if( stage.Value.enemies.Contains( stageEnemyData ) )
			{
				// Every other member of the group, meaning neither the boss nor its two turrets,
				// becomes a summon template.
				List<InGameManager.Enemy> enemies = stage.Value.enemies.FindAll( o => o.data.group == stageEnemyData.data.group
																						&& o.data.val1 != stageEnemyData.data.val1
																						&& o.data.val1 != (stageEnemyData.data.val1 + 1)
																						&& o.data.val1 != (stageEnemyData.data.val1 + 2) );
				foreach( var popEnemy in enemies )
				{
					int popEnemyMasterId = popEnemy.data.val1;
					if( popEnemyDataMasters.ContainsKey( popEnemyMasterId ) )
					{
						//召喚IDが一致していれば何もしない
						continue;
					}
					popEnemyDataMasters.Add( popEnemyMasterId, popEnemy );
				}
				break;
			}
		}
	}

	/// <summary>
	/// Each frame the owner syncs turret liveness, steps the link-attack handshake, counts down the
	/// cannon charge and toggles the summon flag.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// This is a late binding for when Start ran before the AI controller existed. ModeType is
		// re-pushed with the cached value instead of being reset, so a mode already set is kept,
		// and Idle restarts the behaviour.
		if (null == aiRuntimeController)
		{
			EnemyAIController enemyAIController = controller as EnemyAIController;
			if (null != enemyAIController)
			{
				aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					isLeftSubMonsterAliveParameter = aiRuntimeController.controller.GetParameter("IsLefttSubMonsterAlive") as AISystem.BoolParameter;
					isLeftSubMonsterAlive = false;
					isRightSubMonsterAliveParameter = aiRuntimeController.controller.GetParameter("IsRightSubMonsterAlive") as AISystem.BoolParameter;
					isRightSubMonsterAlive = false;
					isPopEnemyParameter = aiRuntimeController.controller.GetParameter("IsPopEnemy") as AISystem.BoolParameter;
					isPopEnemy = false;
					linkAttackTypeParameter = aiRuntimeController.controller.GetParameter("LinkAttackType") as AISystem.IntParameter;
					LinkAttackType = eLinkAttackType.NONE;
					modeTypeParameter = aiRuntimeController.controller.GetParameter("ModeType") as AISystem.IntParameter;
					ModeType = modeTypeValue;
					isLastActionParameter = aiRuntimeController.controller.GetParameter("IsLastAction") as AISystem.BoolParameter;
					IsLastAction = false;
					popEnemyModeTypeParameter = aiRuntimeController.controller.GetParameter("PopEnemyMode") as AISystem.IntParameter;
					PopEnemyModeType = ePopEnemyModeType.NONE;
					Idle();
				}
			}
		}

		if (null == lMonster)
		{
			if(null != lMonsterData)
			{
				// The turret object is found by matching its stage data among live characters of
				// this group. The search repeats every frame until it succeeds.
				lMonster = CharacterManager.I.GetEnemiesFromGroup(GroupID).Find(o=>o.stageEnemyData == lMonsterData) as Monster_2018;
			}
			
			// Without both turrets the fight cannot run, so the owner ends the boss through the
			// base Death. That skips this class's reward drop and finishing action.
			if ((IsOriginal || IsStandalone) && (null == lMonster || lMonsterData == null))
			{
				base.Death();
				return;
			}
		}
		else
		{
			// A turret counts as alive only in DEFAULT mode; broken and every repair mode count as
			// not alive.
			isLeftSubMonsterAlive = (SubMonster.eModeType.DEFAULT == lMonster.ModeType);
		}
		if (null == rMonster)
		{
			if(null != rMonsterData)
			{
				rMonster = CharacterManager.I.GetEnemiesFromGroup(GroupID).Find(o=>o.stageEnemyData == rMonsterData) as Monster_2019;
			}

			if( (IsOriginal || IsStandalone) && (null == rMonster || rMonsterData == null))
			{
				base.Death();
				return;
			}
		}
		else
		{
			isRightSubMonsterAlive = (SubMonster.eModeType.DEFAULT == rMonster.ModeType);
		}

		if (IsOriginal || IsStandalone)
		{
			if (eModeType.NORMAL == ModeType)
			{
				// 連結攻撃
				if (false == isLeftSubMonsterAlive || false == isRightSubMonsterAlive)
				{
					// The handshake needs both turrets. Losing either one cancels any link attack
					// on all three parties.
					LinkAttackType = eLinkAttackType.NONE;
					lMonster.LinkAttackType = eLinkAttackType.NONE;
					rMonster.LinkAttackType = eLinkAttackType.NONE;
				}
				else if (eLinkAttackType.START == LinkAttackType)
				{
					// START from the AI graph hands off to both turrets, and the boss waits until
					// both report WAIT.
					LinkAttackType = eLinkAttackType.WAIT;
					lMonster.LinkAttackType = eLinkAttackType.START;
					rMonster.LinkAttackType = eLinkAttackType.START;
				}
				else if (eLinkAttackType.WAIT == LinkAttackType)
				{
					// Once both turrets are in position, WAIT_ALL tells the AI graph it may choose
					// ATTACK.
					if (eLinkAttackType.WAIT == lMonster.LinkAttackType && eLinkAttackType.WAIT == rMonster.LinkAttackType)
					{
						LinkAttackType = eLinkAttackType.WAIT_ALL;
					}
				}
				else if (eLinkAttackType.ATTACK == LinkAttackType)
				{
					// ATTACK is relayed only while both turrets still wait, so each turret
					// receives it once.
					if (eLinkAttackType.WAIT == lMonster.LinkAttackType && eLinkAttackType.WAIT == rMonster.LinkAttackType)
					{
						lMonster.LinkAttackType = eLinkAttackType.ATTACK;
						rMonster.LinkAttackType = eLinkAttackType.ATTACK;
					}
				}
				else if (eLinkAttackType.END == LinkAttackType)
				{
					// The boss returns to NONE only after both turrets have finished, which resets
					// the cycle for the next START.
					if (eLinkAttackType.END == lMonster.LinkAttackType && eLinkAttackType.END == rMonster.LinkAttackType)
					{
						LinkAttackType = eLinkAttackType.NONE;
						lMonster.LinkAttackType = eLinkAttackType.NONE;
						rMonster.LinkAttackType = eLinkAttackType.NONE;
					}
				}
			}
			else if (eModeType.SHELL_CHARGE == ModeType)
			{
				// Clearing the flag each frame lets Damage count at most one hit per frame against
				// the charge.
				chargeState.isDamage = false;
				chargeState.time -= TimeManager.I.DeltaTime3D;
				if (0.0f >= chargeState.time)
				{
					// When the countdown set by SetupChargeTime runs out before the hit pool is
					// spent, the cannon fires.
					ChangeModeType(eModeType.SHELL_FIRING);
				}
			}

			// モンスター召喚フェーズ
			if (SubMonster.eModeType.DEFAULT != lMonster.ModeType && SubMonster.eModeType.DEFAULT != rMonster.ModeType)
			{
				// Summoning is enabled only while both turrets are out of DEFAULT mode, and it is
				// withdrawn as soon as either turret is back to DEFAULT.
				PopEnemyModeType |= ePopEnemyModeType.POP;
			}
			else
			{
				PopEnemyModeType &= ~ePopEnemyModeType.POP;
			}
		}
	}

	/// <summary>
	/// The owner filters hits before base damage: none during the finishing action, guarded action
	/// skills while a turret stands, full guard outside the normal and charging modes, and hits
	/// during a charge spend the charge pool instead of HP.
	/// </summary>
	public override int Damage( DamageData damage )
	{
		if( IsOriginal || IsStandalone )
		{
			// Death has begun, so further hits are ignored entirely and base damage never runs.
			if( IsLastAction )
			{
				return 0;
			}

			if( SubMonster.eModeType.DEFAULT == lMonster.ModeType || SubMonster.eModeType.DEFAULT == rMonster.ModeType )
			{
				// While at least one turret is in DEFAULT mode, action skills are turned into
				// guarded zero-damage hits.
				if( IsActionSkill( damage.SkillId ) )
				{
					damage.IsGuard = true;
					damage.DamageValue = 0;
					damage.ElementDamageValue = 0;
				}
			}

			// The firing and ending phases are invulnerable.
			if( eModeType.NORMAL != ModeType && eModeType.SHELL_CHARGE != ModeType )
			{
				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
			//　陰海月砲発射フェーズ
			else if( eModeType.SHELL_CHARGE == ModeType )
			{
				// A second hit in the same frame is dropped. The flag is set before the guard
				// check, so even a guarded hit uses up the frame.
				if( chargeState.isDamage )
				{
					return 0;
				}
				chargeState.isDamage = true;
				// 陰海月砲にダメージが入る
				if( false == damage.IsGuard )
				{
					if( 0 < damage.DamageValue || 0 < damage.ElementDamageValue )
					{
						damage.DamageValue = 0;
						damage.ElementDamageValue = 0;

						Character character = damage.Attacker as Character;
						// Only unguarded hits that carried damage count. Their damage is zeroed,
						// so attacking the charge never lowers the boss's HP.
						if( null != character && Refer.WeaponType.Axe == character.EquipWeapon.type )
						{
							chargeState.attackCnt -= (int)ChargeState.eAttackCnt.Axe;
						}
						else
						{
							chargeState.attackCnt -= (int)ChargeState.eAttackCnt.Normal;
						}
						// For example, a pool of 100 after nine axe hits is 10, and one more axe
						// hit brings it to 0 and breaks the charge.
						if( 0 >= chargeState.attackCnt )
						{
							ChangeModeType( eModeType.SHELL_BROKEN );
						}
					}
				}
			}
		}
		return base.Damage( damage );
	}

	/// <summary>
	/// Rewards and target removal run on every client. Only the owner freezes the turrets and plays
	/// the finishing action, whose callback kills the turrets and then the boss.
	/// </summary>
	public override void Death()
	{
		if( IsLastAction )
		{
			return;
		}

		// Setting this first makes repeated calls return early and makes Damage ignore all further
		// hits.
		IsLastAction = true;

		// 報酬をドロップ
		DropItems( items.ToArray() );

		// 副将をドロップ
		lMonster.DropItemsSubMonster();
		rMonster.DropItemsSubMonster();

		// The turrets' visible bodies are hidden at once, before the finishing action has
		// finished.
		IsTargetable = false;

		lMonster.IsTargetable = false;
		Transform lMonsterBody = FindTransformInChildren( lMonster.myTransform, "mns_00000350_L_body" );
		lMonsterBody.gameObject.SetActive( false );

		rMonster.IsTargetable = false;
		Transform rMonsterBody = FindTransformInChildren( rMonster.myTransform, "mns_00000350_R_body" );
		rMonsterBody.gameObject.SetActive( false );

		// Other clients stop here and wait for the owner's state changes.
		if( !IsOriginal && !IsStandalone )
		{
			return;
		}

		// The turrets are idled and made immobile so that they do not act while the boss plays its
		// finishing skill.
		lMonster.Idle();
		CharacterStateImmobile immobileL = new CharacterStateImmobile( lMonster );
		lMonster.StateContext.SetState( immobileL, true );

		rMonster.Idle();
		CharacterStateImmobile immobileR = new CharacterStateImmobile( rMonster );
		rMonster.StateContext.SetState( immobileR, true );

		CharacterStateAction state = new CharacterStateAction( this );
		// The turrets are finished only after the skill path completes. A turret's own Death does
		// nothing, so DeathSubMonster is the route that ends it.
		state.SetupSkillPath( "act_12013004", ActingActionMode.Normal, () =>
		{
			// 副将をデス
			lMonster.DeathSubMonster();
			rMonster.DeathSubMonster();
			base.Death();
		} );
		StateContext.SetState( state, true );
	}

	/// <summary>
	/// Any mode other than NORMAL uses the cannon's fixed idle motion in place of the usual idle.
	/// </summary>
	public override void PlayMotionIdle()
	{
		// 砲台状態
		if( eModeType.NORMAL != ModeType )
		{
			currentAnimationName = GetMotionName( 114 );
			Motion.CrossFade( animation, currentAnimationName );
			return;
		}

		base.PlayMotionIdle();
	}
	public void ChangeModeType(eModeType type)
	{
		ChangeModeType((int)type);
	}

	/// <summary>
	/// Entering SHELL_CHARGE refills the hit pool and adds a hit listener to the mouth collider, so
	/// hits there are sent to this boss. Either ending mode destroys that listener.
	/// </summary>
	public void ChangeModeType( int type )
	{
		ModeType = (eModeType)type;
		if (eModeType.SHELL_CHARGE == ModeType)
		{
			chargeState.attackCnt = (int)ChargeState.eAttackCnt.Max;

			// A new listener is added on each charge entry. Its only reference is kept here for
			// the later Destroy.
			mouseCannonHitListener = mouseCannonGameObject.AddComponent<HitListener>();
			mouseCannonHitListener.SetSendCharacter( this );

		}
		else if( eModeType.SHELL_FIRING == ModeType )
		{
			if (IsOriginal || IsStandalone)
			{
				// The owner drops back to Idle so the AI graph can start the firing behaviour.
				Idle();
			}
		}
		if( eModeType.SHELL_END == ModeType || eModeType.SHELL_END_BROKEN == ModeType)
		{
			Destroy( mouseCannonHitListener );
		}
	}
	/// <summary>
	/// Seconds until the charge fires; Update counts this down.
	/// </summary>
	public void SetupChargeTime(int time)
	{
		chargeState.time = time;
	}
	public void ModeChange(eModeType mode)
	{
		ModeChange((int)mode);
	}

	/// <summary>
	/// Only the raw values 6 and 8, which are SHELL_END and SHELL_END_BROKEN, play a mode-change
	/// skill; any other value does nothing. Non-owners never start the state.
	/// </summary>
	public void ModeChange( int mode )
	{
		if (!IsOriginal && !IsStandalone)
		{
			return;
		}

		int id = 0;
		if( 6 == mode )
		{
			id = 12013110;
		}
		else if( 8 == mode )
		{
			id = 12013111;
		}
		else
		{
			return;
		}

		MonsterStateModeChange stateModeChange = new MonsterStateModeChange( this );
		stateModeChange.Setup( mode, id, 0.0f );
		StateContext.SetState( stateModeChange, true );
	}

	/// <summary>
	/// At the start of the mode-change state the end mode is applied, which also removes the mouth
	/// hit listener.
	/// </summary>
	public override void OnPreModeChange( int id )
	{
		if( 6 == id || 8 == id )
		{
			ChangeModeType( id );
		}
	}

	/// <summary>
	/// When the state completes, the boss returns to NORMAL.
	/// </summary>
	public override void OnModeChange( int id )
	{
		if( 6 == id || 8 == id )
		{
			ChangeModeType( eModeType.NORMAL );
		}
	}

	/// <summary>
	/// Builds the list of monsters to summon. It returns null when the count of live summons
	/// already reaches the boss's own val2 cap, or when no template has room left.
	/// </summary>
	private InGameManager.Enemy[] GetPopEnemyData()
	{
		//今召喚して生きているモンスターの数
		int stageCnt = 0;
		//ステージデータに対してどれくらい倒しているか
		Dictionary<int,int> deathCountDictionary = new Dictionary<int,int>();
		//召喚モンスターの最大数
		Dictionary<int,int> spawnCountDictionary = new Dictionary<int,int>();

		foreach( var key in popEnemyDataMasters.Keys )
		{
			// For each template key, this counts the characters now in the group whose stage data
			// has that val1, and sums those counts into stageCnt.
			List<Character> deathE = CharacterManager.I.GetEnemiesFromGroup( this.GroupID ).FindAll( o => o.stageEnemyData.data.val1 == key );
			int deathCount = deathE.Count;
			stageCnt += deathCount;
			deathCountDictionary.Add( key, deathCount );
			spawnCountDictionary.Add( key, popEnemyDataMasters[key].data.val2 );
		}

		//本体の撃破数（本体のステージデータを参照している）
		int spawnCount = this.stageEnemyData.data.val2;
		//生きていて、ステージ内の最大召喚数が本体が召喚する数を超えている場合、召喚しない
		if( spawnCount <= stageCnt )
		{
			return null;
		}

		// Each template adds one entry for every free slot, from its current count up to its own
		// val2. For example, a template with val2 3 and 1 present adds 2 entries.
		List<InGameManager.Enemy> enemys = new List<InGameManager.Enemy>();
		foreach( var key in popEnemyDataMasters.Keys )
		{
			InGameManager.Enemy enemy = popEnemyDataMasters[key];
			int deathCnt = deathCountDictionary[key];
			int spawnCnt = spawnCountDictionary[key];
			for( int i = deathCnt ; i < spawnCnt ; ++i )
			{
				enemys.Add( enemy );
			}
		}
		if( 0 < enemys.Count )
		{
			// Ordering by a fresh Guid shuffles the entries, and Take keeps at most the room
			// left under the boss's val2 cap.
			InGameManager.Enemy[] enemysRandom = enemys.OrderBy( i => System.Guid.NewGuid() ).Take( spawnCount - stageCnt ).ToArray();
			return enemysRandom;
		}
		return null;
	}

	/// <summary>
	/// Stores the drawn list for PopEnemyEffect and PopEnemy, and tells the AI graph whether
	/// anything can be summoned.
	/// </summary>
	private void SetupPopEnemyData()
	{
		popEnemyDatas = GetPopEnemyData();
		isPopEnemy = ( null != popEnemyDatas );
	}

	/// <summary>
	/// Plays the summon effect at the slot that PopEnemy will use for the same index, ignoring
	/// indices outside the drawn list.
	/// </summary>
	private void PopEnemyEffect( int cnt )
	{
		if( null == popEnemyDatas )
		{
			return;
		}
		if( 0 > cnt || popEnemyDatas.Count() <= cnt )
		{
			return;
		}
		EffectManager.I.Create( 2650, GetPopEnemySpawnPosition( cnt ), Quaternion.identity );
	}

	/// <summary>
	/// Spawns the drawn entry at index cnt, places it at the slot for that index facing the same
	/// way as the boss, and gives it hate toward the boss's target. In co-op only the room owner
	/// spawns and then broadcasts the position.
	/// </summary>
	private void PopEnemy( int cnt )
	{
		if( null == popEnemyDatas )
		{
			return;
		}
		if( 0 > cnt || popEnemyDatas.Count() <= cnt )
		{
			return;
		}
		InGameManager.Enemy e = popEnemyDatas[cnt];
		if( null == e )
		{
			return;
		}
		bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		bool isOwner = isCoop && CoopManager.I.IsRoomOwner();
		if( isCoop && !isOwner )
		{
			return;
		}
		// The boss's own spawn point must exist, although the new monster spawns at the spawn id
		// of its template.
		QuestGenerateModel.Stage.Enemy enemyData = ((InGameManager.Enemy)baseData).data;
		if( null == enemyData )
		{
			return;
		}
		EnemySpawnPoint enemySpawnPoint = StageManager.I.GetEnemySpawnPoint( enemyData.spawnId );
		if( null == enemySpawnPoint )
		{
			return;
		}

		List<InGameManager.Enemy> enemies = new List<InGameManager.Enemy>();
		// A fresh copy of the template is spawned, so the shared template entry is not changed.
		// The copy has isItemDroped set.
		InGameManager.Enemy pairEnemy = new InGameManager.Enemy(e.param, e.data);
		pairEnemy.isItemDroped = true;
		enemies.Add( pairEnemy );

		KeyValuePair<int, List<InGameManager.Enemy>> enemyPair = new KeyValuePair<int, List<InGameManager.Enemy>>(pairEnemy.data.spawnId, enemies);

		// A null result means nothing was spawned.
		int[] sids = StageManager.I.SpawnEnemies( enemyPair, false );
		if( null == sids )
		{
			return;
		}
		IEnumerable<WithIndex<int,int>> indexedIds = sids.Select((v, i) => new WithIndex<int,int>(v, i));
		foreach( var indexedId in indexedIds )
		{
			Monster monster = StageManager.I.GetStageObject( indexedId.v ) as Monster;
			if( null == monster )
			{
				continue;
			}

			//1回目の召喚時のみ何かする
			PopEnemyModeType |= ePopEnemyModeType.FIRST_POP;

			// FIRST_POP is set after the first monster spawns and is never cleared here.
			monster.AddHate( TargetObject, 1.0f, 1.0f );
			monster.myTransform.position = GetPopEnemySpawnPosition( cnt );
			monster.myTransform.rotation = myTransform.rotation;

			// Each spawned monster is moved right after spawning, so in co-op the owner broadcasts
			// its position, facing yaw and object id to the other players.
			if( isCoop )
			{
				//　座標送信
				Coop_Model_Position posData = new Coop_Model_Position();
				posData.position = monster.myTransform.position;
				posData.direction = ( monster.myTransform.rotation.eulerAngles ).y;
				posData.dest_object_id = StageManager.I.GetStageObjectId( monster );
				CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_Position>( posData );
			}
		}
	}

	/// <summary>
	/// Spreads slots in alternate directions on the boss's local x axis, 2 units apart and 1 unit
	/// forward of the summon point. For cnt 0, 1, 2 and 3 the x offset is 0, -2, +2 and -4.
	/// </summary>
	private Vector3 GetPopEnemySpawnPosition( int cnt )
	{
		Vector3 pos = Vector3.zero;
		// Integer division pairs the indices: 1 and 2 both give 1, and 3 and 4 both give 2. Odd
		// indices are negated.
		int s = ( cnt + 1 ) / 2;
		s = 1 != cnt % 2 ? s : -s;

		Vector3 spos = ( UnityEngine.Vector3.right * s * 2.0f ) + UnityEngine.Vector3.forward ;
		// The local offset is rotated by the boss's rotation, so the slots turn with the boss.
		spos = myTransform.rotation * spos;
		pos = sponeTransform.position + spos;
		return pos;
	}

	/// <summary>
	/// The boss never plays stun, damage, walk, run or guard motions, and it never moves by itself.
	/// </summary>
	public override void PlayMotionIdleStun()
	{
	}
	public override void PlayMotionDamage()
	{
	}
	public override void PlayMotionWalk()
	{
	}
	public override void PlayMotionRun()
	{
	}
	public override void PlayMotionGuard()
	{
	}
	public override void UpdatePosition()
	{
	}
	protected override bool CanKnockBack()
	{
		return false;
	}
	/// <summary>
	/// ユグド5階 ボスフィールド副将
	/// </summary>
	abstract public class SubMonster : BossMonster
	{
		// 修理抽選カウントダウンの最小時間
		protected const float repairLotteryTimeCntMin = 5.0f;
		// 修理抽選カウントダウンの最大時間
		protected const float repairLotteryTimeCntMax = 10.0f;
		// 修理抽選カウントダウンの合計最大時間
		protected const float repairLotteryTimeCntTotalMax = 30.0f;
		// 修理成功率
		protected const float repairLotteryRate = 50.0f;

		// モードの種類
		public enum eModeType
		{
			// 通常
			DEFAULT = 0,
			//破壊
			BROKEN,
			//修理準備
			REPAIR_BEGIN,
			//修理開始
			REPAIR_START,
			//修理成功
			REPAIR_SUCCESS,
			//修理失敗
			REPAIR_FAILURE,
		}

		// 本体のデータ
		protected InGameManager.Enemy parentMonsterData;

		// 本体
		protected Monster_2013 parentMonster;

		// 対となる副将のデータ
		protected InGameManager.Enemy oppositeMonsterData;

		// 対となる副将
		protected SubMonster oppositeMonster;

		protected GameObject body;

		protected GameObject bodyBraek;

		/// <summary>
		/// Seconds left in a repair, set through SetupRepairCompletionTime and counted down by
		/// Update while in REPAIR_START.
		/// </summary>
		public float RepairCount { get; set; }

		/// <summary>
		/// Once set, Attach returns at once and the turret stays parented to the boss's bone.
		/// </summary>
		protected bool isAttach = false;

		protected AIRuntimeController aiRuntimeController;

		// 修理するか（自分の）
		protected AISystem.BoolParameter isRepairParameter;
		protected bool isRepairValue;
		/// <summary>
		/// The getter reads the AI parameter back, so the AI graph can decide to repair. The
		/// opposite turret reads this value too.
		/// </summary>
		public bool IsRepair { get { if (null != isRepairParameter) { isRepairValue = isRepairParameter.Value; } return isRepairValue; } set { isRepairValue = value; if (null != isRepairParameter) { isRepairParameter.Value = value; } } }

		// 修理するか（相方の）
		protected AISystem.BoolParameter isOppositeMonsterRepairParameter;
		protected bool isOppositeMonsterRepairValue;
		/// <summary>
		/// A copy of the opposite turret's IsRepair that Update refreshes each frame. While it is
		/// true, this turret's repair lottery is paused.
		/// </summary>
		public bool IsOppositeMonsterRepair { get { if (null != isOppositeMonsterRepairParameter) { isOppositeMonsterRepairValue = isOppositeMonsterRepairParameter.Value; } return isOppositeMonsterRepairValue; } set { isOppositeMonsterRepairValue = value; if (null != isOppositeMonsterRepairParameter) { isOppositeMonsterRepairParameter.Value = value; } } }

		// モード
		protected AISystem.IntParameter modeTypeParameter;
		protected eModeType modeTypeValue;
		/// <summary>
		/// Awake sets this before the parameter is bound, so only the local value is stored until
		/// Start or Update pushes it.
		/// </summary>
		public eModeType ModeType { get { return modeTypeValue; } set { modeTypeValue = value; if (null != modeTypeParameter) { modeTypeParameter.Value = (int)value; } } }

		// 連結攻撃
		protected AISystem.IntParameter linkAttackTypeParameter;
		/// <summary>
		/// Reads as NONE until the parameter is bound, and writes are dropped until then.
		/// </summary>
		public eLinkAttackType LinkAttackType { get { return null != linkAttackTypeParameter ? (eLinkAttackType)linkAttackTypeParameter.Value : eLinkAttackType.NONE; } set { if (null != linkAttackTypeParameter) { linkAttackTypeParameter.Value = (int)value; } } }

		// 修理可能
		protected AISystem.BoolParameter isRepairPossibleParameter;
		/// <summary>
		/// Set by the repair lottery in Update, and reset to false when the AI parameters are bound
		/// in Start or in Update's late binding.
		/// </summary>
		public bool IsRepairPossible { get { return null != isRepairPossibleParameter && isRepairPossibleParameter.Value; } set { if (null != isRepairPossibleParameter) { isRepairPossibleParameter.Value = value; } } }

		/// <summary>
		/// The countdown to the next draw, and the total time spent broken since the last break.
		/// The total forces repair after 30 seconds.
		/// </summary>
		protected float repairLotteryTimeCnt = 0.0f;
		protected float repairLotteryTimeCntTotal = 0.0f;

		// 判定用フラグ
		protected bool isSubMonsterDead = false;

		/// <summary>
		/// Subclasses supply the stage-data val1 of the boss and of the opposite turret, the boss
		/// bone to attach to, and the broken effects.
		/// </summary>
		protected abstract int GetStageDataParentMonsterVal1();
		protected abstract int GetStageDataOppositeMonsterVal1();
		protected abstract string GetParentBoneName();
		protected abstract void PlayEffectBroken();
		protected abstract void StopEffectBroken();

		protected override void Awake()
		{
			base.Awake();

			// 通常状態にしておく
			ModeType = eModeType.DEFAULT;
			// 修理カウント初期化
			RepairCount = 0.0f;
		}

		/// <summary>
		/// Binds the AI parameters, then finds the boss and the opposite turret in the stage that
		/// holds this turret's stage data.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			EnemyAIController enemyAIController = controller as EnemyAIController;
			if (null != enemyAIController)
			{
				aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != aiRuntimeController)
				{	
					isRepairParameter = aiRuntimeController.controller.GetParameter("IsRepair") as AISystem.BoolParameter;
					IsRepair = false;
					isOppositeMonsterRepairParameter = aiRuntimeController.controller.GetParameter("IsOppositeMonsterRepair") as AISystem.BoolParameter;
					IsOppositeMonsterRepair = false;
					modeTypeParameter = aiRuntimeController.controller.GetParameter("ModeType") as AISystem.IntParameter;
					ModeType = eModeType.DEFAULT;
					linkAttackTypeParameter = aiRuntimeController.controller.GetParameter("LinkAttackType") as AISystem.IntParameter;
					LinkAttackType = eLinkAttackType.NONE;
					isRepairPossibleParameter = aiRuntimeController.controller.GetParameter("IsRepairPossible") as AISystem.BoolParameter;
					IsRepairPossible = false;
				}
			}

			//本体情報
			foreach(var stage in InGameManager.I.stages)
			{
				if(stage.Value.enemies.Contains(stageEnemyData))
				{
					List<InGameManager.Enemy> enemies = stage.Value.enemies.FindAll(o => o.data.group == stageEnemyData.data.group);
					// 本体情報
					parentMonsterData = enemies.Find(o => o.data.val1 == GetStageDataParentMonsterVal1());
					// 対となるモンスター情報
					oppositeMonsterData = enemies.Find(o => o.data.val1 == GetStageDataOppositeMonsterVal1());
					break;
				}
			}

			// Both the intact and broken bodies must exist as children, because ChangeMaterial
			// switches between them and is called right away to show the intact body.
			bodyBraek = FindTransformInChildren(myTransform, "body_braek").gameObject;
			body = FindTransformInChildren(myTransform, "body").gameObject;

			ChangeMaterial(false);
		}

		/// <summary>
		/// Each frame the turret keeps itself attached and watches the boss. The owner also runs
		/// the repair lottery and the timed steps of a repair.
		/// </summary>
		protected override void Update()
		{
			base.Update();

			// ステージ遷移前に初期化が必要
			if (null == aiRuntimeController)
			{
				// A late binding like the boss's. The cached mode is re-pushed instead of reset,
				// and Idle restarts the behaviour.
				EnemyAIController enemyAIController = controller as EnemyAIController;
				if (null != enemyAIController)
				{
					aiRuntimeController = enemyAIController.aiRuntimeController;
					if (null != aiRuntimeController)
					{
						isRepairParameter = aiRuntimeController.controller.GetParameter("IsRepair") as AISystem.BoolParameter;
						IsRepair = false;
						isOppositeMonsterRepairParameter = aiRuntimeController.controller.GetParameter("IsOppositeMonsterRepair") as AISystem.BoolParameter;
						IsOppositeMonsterRepair = false;
						modeTypeParameter = aiRuntimeController.controller.GetParameter("ModeType") as AISystem.IntParameter;
						ModeType = modeTypeValue;
						linkAttackTypeParameter = aiRuntimeController.controller.GetParameter("LinkAttackType") as AISystem.IntParameter;
						isRepairPossibleParameter = aiRuntimeController.controller.GetParameter("IsRepairPossible") as AISystem.BoolParameter;
						IsRepairPossible = false;
						Idle();
					}
				}
			}

			// A turret that cannot find or attach to the boss ends itself. It also ends itself
			// when the boss died without its finishing action; a boss in its finishing action
			// kills the turrets through its own callback instead.
			if (!Attach() || (parentMonster.IsDead() && !parentMonster.IsLastAction))
			{
				DeathSubMonster();
				return;
			}

			// Found by matching stage data among live characters of the group, and retried each
			// frame until found.
			if (null == oppositeMonster)
			{
				if(null != oppositeMonsterData)
				{
					oppositeMonster = CharacterManager.I.GetEnemiesFromGroup(GroupID).Find(o=>o.stageEnemyData == oppositeMonsterData) as Monster_2013.SubMonster;
				}
			}

			if (null != oppositeMonster)
			{
				IsOppositeMonsterRepair = oppositeMonster.IsRepair;
			}

			if (IsOriginal || IsStandalone)
			{
				// The lottery runs only while broken and not yet repairable, and pauses while the
				// opposite turret is repairing.
				if (eModeType.BROKEN == ModeType && false == IsRepairPossible && false == IsOppositeMonsterRepair)
				{
					float delta = TimeManager.I.DeltaTime3D;
					repairLotteryTimeCnt -= delta;
					repairLotteryTimeCntTotal += delta;

					// 時間が来たので抽選する
					if (0.0f > repairLotteryTimeCnt)
					{
						// A roll in 0–100 below 50 grants repair, so each draw has a 50% chance; a
						// failed draw waits another 5–10 seconds.
						if (repairLotteryRate > UnityEngine.Random.Range(0.0f, 100.0f))
						{
							IsRepairPossible = true;
						}
						else
						{
							// 次の抽選時間を設定
							repairLotteryTimeCnt = UnityEngine.Random.Range(repairLotteryTimeCntMin, repairLotteryTimeCntMax);
						}
					}
					// 最大時間を超えたので無条件に修理可能にする
					else if (repairLotteryTimeCntTotalMax <= repairLotteryTimeCntTotal)
					{
						// This is checked only in frames without a draw. Once the broken time
						// reaches 30 seconds, repair is granted.
						IsRepairPossible = true;
					}
				}

				// 修理準備フェーズ
				if (eModeType.REPAIR_BEGIN == ModeType && (StateContext.CurrentState is CharacterStateIdle))
				{
					// The repair starts only once the preparation state has ended and the turret
					// is idle.
					ModeChange(eModeType.REPAIR_START);
				}
				// 修理中でダメージを受けていない
				if (eModeType.REPAIR_START == ModeType)
				{
					// Update alone does not interrupt a repair; Stun does, by switching to
					// REPAIR_FAILURE.
					RepairCount -= TimeManager.I.DeltaTime3D;

					// 修理完了
					if (0.0f > RepairCount)
					{
						ModeChange(eModeType.REPAIR_SUCCESS);
					}
				}
			}
		}

		/// <summary>
		/// The broken effect is stopped on every client. A turret destroyed outside DEFAULT mode
		/// while the boss is not in its finishing action gets full HP back.
		/// </summary>
		protected override void OnDestroy()
		{
			//destoryエフェクトは全員で止める
			StopEffectBroken();

			// 完全にデストロイされる際に通常状態でない時はHPを回復する
			if (eModeType.DEFAULT != ModeType && null != parentMonster && false == parentMonster.IsLastAction)
			{
				Hp = MaxHp;
			}
			base.OnDestroy();
		}

		/// <summary>
		/// DEFAULT and BROKEN queue motion 900 first. BROKEN then queues motion 2, and every other
		/// mode queues motion 0.
		/// </summary>
		public override void PlayMotionIdle()
		{
			animation.Stop();
			// 通常
			if (eModeType.DEFAULT == ModeType || eModeType.BROKEN == ModeType)
			{
				animation.CrossFadeQueued(GetMotionName(900));
			}
			// 破壊
			if (eModeType.BROKEN == ModeType)
			{
				animation.CrossFadeQueued(GetMotionName(2));
			}
			// 通常、修理失敗
			else
			{
				animation.CrossFadeQueued( GetMotionName(0) );
			}
		}

		/// <summary>
		/// During REPAIR_START any stun-causing hit fails the repair and no stun is applied.
		/// </summary>
		public override CharacterStatusStun Stun(AttackTable.HitData hit)
		{
			// 修理開始中に攻撃されたら修理失敗
			if (eModeType.REPAIR_START == ModeType)
			{
				ModeChange(eModeType.REPAIR_FAILURE);
				return null;
			}
			return base.Stun(hit);
		}

		/// <summary>
		/// A broken, preparing or failing turret, or any turret once the boss is in its finishing
		/// action, ignores hits. A repairing turret takes zero-damage hits that still pass through
		/// base damage; after a successful repair, hits are guarded.
		/// </summary>
		public override int Damage( DamageData damage )
		{
			// 破壊されている時はダメージを受けない
			if (eModeType.BROKEN == ModeType)
			{
				return 0;
			}

			// 修理準備中はダメージを受けない
			if (eModeType.REPAIR_BEGIN == ModeType)
			{
				return 0;
			}

			// 修理失敗準備中はダメージを受けない
			if (eModeType.REPAIR_FAILURE == ModeType)
			{
				return 0;
			}
			if (parentMonster.IsLastAction)
			{
				return 0;
			}
			// 修理開始中はガードを行う
			if (eModeType.REPAIR_START == ModeType)
			{
				// IsGuard is left untouched here, unlike the REPAIR_SUCCESS branch, so the hit is
				// still handled by base damage and can reach Stun.
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
			// 修理成功中はガードを行う
			if (eModeType.REPAIR_SUCCESS == ModeType)
			{
				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}

			int returnHpValue = base.Damage( damage );

			// 修理開始中にダメージを受けたら、ヒットマークを非表示にする
			if (eModeType.REPAIR_START == ModeType)
			{
				// The HP bar that base damage may have shown is hidden again while the repair
				// runs.
				HideHpBar();
			}
			return returnHpValue;
		}

		/// <summary>
		/// The only path that really kills a turret. The flag blocks later mode changes and the HP
		/// reset on repair success, and the base Death is called because this class's Death does
		/// nothing.
		/// </summary>
		public void DeathSubMonster()
		{
			isSubMonsterDead = true;
			StopEffectBroken();
			base.Death();
		}

		/// <summary>
		/// Lets the boss drop this turret's rewards during its own death.
		/// </summary>
		public void DropItemsSubMonster()
		{
			// 報酬をドロップ
			DropItems( items.ToArray() );
		}

		/// <summary>
		/// When HP runs out, a DEFAULT turret breaks instead of dying. In any other mode, and
		/// during a mode-change state, the call is ignored.
		/// </summary>
		public override void Death(int skillId, StageObject attacker)
		{
			if(StateContext.CurrentState is MonsterStateModeChange)
			{
				// ステート切り替え中はとりあえずデストロイされないようにする
				return;
			}

			if (eModeType.DEFAULT == ModeType)
			{
				ModeChange(eModeType.BROKEN);
				return;
			}
		}

		/// <summary>
		/// きぜつするか
		/// </summary>
		protected override bool CanFaint()
		{
			// A turret can faint only while it is repairing, and then only if the base rules also
			// allow it.
			return
				(eModeType.REPAIR_START == ModeType) &&
				base.CanFaint();
		}

		/// <summary>
		/// 本体のボーンに取り付ける
		/// </summary>
		/// <returns></returns>
		public bool Attach()
		{
			// Finds the boss among live group members, then its named bone, and parents this
			// turret there with no local offset, no rotation and unit scale. It returns false
			// until every lookup succeeds.
			if (isAttach)
			{
				return true;
			}

			if (null == parentMonsterData)
			{
				return false;
			}

			parentMonster = CharacterManager.I.GetEnemiesFromGroup(GroupID).Find( o=>o.stageEnemyData == parentMonsterData ) as Monster_2013;
			if (null == parentMonster)
			{
				return false;
			}

			Transform bone = FindTransformInChildren(parentMonster.myTransform, GetParentBoneName());
			if (null == bone)
			{
				return false;
			}

			isAttach = true;
			myTransform.parent = bone;
			myTransform.localPosition = Vector3.zero;
			myTransform.localRotation = Quaternion.identity;
			myTransform.localScale = Vector3.one;
			return true;
		}

		public void ModeChange(eModeType mode)
		{
			ModeChange((int)mode);
		}

		/// <summary>
		/// Maps the raw values 1–5, which are BROKEN through REPAIR_FAILURE, to this enemy's skill
		/// slots 8, 4, 5, 6 and 7, and plays that skill as a mode-change state.
		/// </summary>
		public void ModeChange( int mode )
		{
			if (!IsOriginal && !IsStandalone)
			{
				return;
			}

			if (StateContext.CurrentState is CharacterStateDead)
			{
				return;
			}
			if (isSubMonsterDead)
			{
				return;
			}
			// Requesting the current mode again is ignored, so repeated per-frame requests do not
			// restart the state.
			if ((int)ModeType == mode)
			{
				return;
			}

			int id = 0;
			// 大砲破壊
			if (1 == mode)
			{
				id = GetEnemySkillId(8);
			}
			// 修理準備
			else if (2 == mode)
			{
				id = GetEnemySkillId(4);
			}
			// 修理開始
			else if (3 == mode)
			{
				id = GetEnemySkillId(5);
			}
			// 修理成功
			else if (4 == mode)
			{
				id = GetEnemySkillId(6);
			}
			// 修理失敗
			else if (5 == mode)
			{
				id = GetEnemySkillId(7);
			}
			else
			{
				return;
			}

			// Idle comes first, so whatever the turret was doing is cleared before the mode-change
			// state is entered.
			Idle();

			MonsterStateModeChange stateModeChange = new MonsterStateModeChange( this );
			stateModeChange.Setup( mode, id, 0.0f );
			StateContext.SetState( stateModeChange, true );
		}

		/// <summary>
		/// Applied when the mode-change skill begins. Breaking swaps to the broken body and plays
		/// the effect, the repair steps set their mode, and success restores the intact body.
		/// </summary>
		public override void OnPreModeChange( int id )
		{
			// 大砲破壊
			if (1 == id)
			{
				ChangeMaterial(true);
				PlayEffectBroken();
			}
			// 修理準備
			else if (2 == id)
			{
				ModeType = eModeType.REPAIR_BEGIN;
			}
			// 修理開始
			else if (3 == id)
			{
				ModeType = eModeType.REPAIR_START;
				// Repairing makes the turret targetable again and resets its stun hardening, so
				// hits can stun it and fail the repair.
				IsTargetable = true;
				statusAilments.ResetHarding(Refer.Status.Stun);
			}
			// 修理成功
			else if (4 == id)
			{
				ModeType = eModeType.REPAIR_SUCCESS;
				ChangeMaterial(false);
				StopEffectBroken();
			}
			// 修理失敗
			else if (5 == id)
			{
				ModeType = eModeType.REPAIR_FAILURE;
				IsTargetable = false;
			}
		}

		/// <summary>
		/// Applied when the mode-change skill ends. A break and a failed repair both settle in
		/// BROKEN with a fresh 5–10 second lottery; a successful repair refills HP unless the
		/// turret was killed, then returns to DEFAULT.
		/// </summary>
		public override void OnModeChange( int id )
		{
			// 大砲破壊
			if (1 == id || 5 == id)
			{
				ModeType = eModeType.BROKEN;
				// A broken turret cannot be targeted and shows no HP bar until a repair starts.
				HideHpBar();
				IsTargetable = false;
				repairLotteryTimeCnt = UnityEngine.Random.Range(repairLotteryTimeCntMin, repairLotteryTimeCntMax);
				repairLotteryTimeCntTotal = 0.0f;
			}
			// 修理準備
			else if (2 == id)
			{
			}
			// 修理開始
			else if (3 == id)
			{
			}
			// 修理成功
			else if (4 == id)
			{
				// 死亡した時はHPを設定しない
				if (false == isSubMonsterDead)
				{
					Hp = MaxHp;
				}
				ModeType = eModeType.DEFAULT;
			}
		}

		/// <summary>
		/// Duration in seconds for the next REPAIR_START countdown.
		/// </summary>
		public virtual void SetupRepairCompletionTime(float time)
		{
			RepairCount = time;
		}

		/// <summary>
		/// Exactly one of the two bodies is active at a time.
		/// </summary>
		private void ChangeMaterial(bool isBroken)
		{
			body.SetActive(!isBroken);
			bodyBraek.SetActive(isBroken);
		}

		/// <summary>
		/// A broken turret must stay in play so it can be repaired. Real death goes only through
		/// DeathSubMonster.
		/// </summary>
		public override void Death()
		{
			// 死亡させない
		}

		public override void PlayMotionIdleStun()
		{
		}

		public override void PlayMotionDamage()
		{
		}

		public override void PlayMotionWalk()
		{
		}

		public override void PlayMotionRun()
		{
		}

		public override void PlayMotionGuard()
		{
		}

		public override void UpdatePosition()
		{
		}

		/// <summary>
		/// The turrets are hidden from the boss-appearance name display and from the minimap, and
		/// they cannot be knocked back.
		/// </summary>
		public override bool IsShowNameBossAppear()
		{
			return false;
		}

		public override bool IsDisplayMinimap()
		{
			return false;
		}

		protected override bool CanKnockBack()
		{
			return false;
		}
	}
}

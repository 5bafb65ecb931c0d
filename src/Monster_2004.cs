/*
 * Builds a boss body that stays in place and wires up two arm enemies and up to two summon entries
 * from the stage data, all found by fixed offsets from the boss's own entry. Start either looks up
 * existing core, arm and summon entries by val1 offsets, or, when no core entry exists, spawns the
 * arms itself from stage params found by smonId offsets. Update applies buffered hits at most once
 * every six frames, adopts arm enemies that appear later, and drops references to dead arms. Once
 * both arms are handled and gone, it sets the AI's isLostWeapon flag. Core hits use the core
 * entry's monster table defences, and SetCoreInvincible blocks them until the current action ends.
 */
using UnityEngine;
using System.Collections.Generic;
using AISystem;

public class Monster_2004 : BossMonster
{
    /// <summary>
    /// Arm references: null until an arm is spawned or adopted, and set back to null once that arm
    /// is dead.
    /// </summary>
    private Monster_2005 rMonster;
    private Monster_2006 lMonster;

	/// <summary>
	/// Set only in the branch where the stage has no core entry; CreateDamageData falls back to it
	/// for core defences.
	/// </summary>
	private QuestGenerateModel.Stage.EnemyParam coreEnemyParam;
	/// <summary>
	/// AI parameter looked up in Start; if it was not ready then, Update keeps retrying.
	/// </summary>
	private BoolParameter isLostWeaponParameter;

	/// <summary>
	/// While true, core hits are rejected and no weak points are offered; OnActionEnd clears it
	/// after every action.
	/// </summary>
	private bool isCoreInvincible;

	private InGameManager.Enemy coreEnemyData;

	/// <summary>
	/// Entries matched by val1 offsets +2 to +5 from this boss; they stay null in the branch that
	/// spawns the arms from params.
	/// </summary>
	private InGameManager.Enemy rMonsterData;
	private InGameManager.Enemy lMonsterData;
	private InGameManager.Enemy s1MonsterData;
	private InGameManager.Enemy s2MonsterData;

	/// <summary>
	/// True once an arm is attached or has no entry, which stops Update from searching for it; the
	/// shown code only ever sets these to true.
	/// </summary>
	private bool isAttachMonsterR;
	private bool isAttachMonsterL;

    /// <summary>
    /// Summon limit handed to both arms; a positive val2 in this boss's stage data replaces the
    /// default of 10.
    /// </summary>
    private int popEnemyMaxCount = 10;

	/// <summary>
	/// Frame counter that limits buffered damage to one application every six frames.
	/// </summary>
	protected int damageProcessCount;
	/// <summary>
	/// Holds the arguments of one DamageProcess call so the hit can be applied later from Update.
	/// </summary>
	protected class DamageInfo
	{
		public GameObject hitObj;
		public StageObject attacker;
		public AttackTable.HitData hit;
		public StatusData status;
		public DamageData damage;

		public DamageInfo(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
		{
			this.hitObj = hitObj;
			this.attacker = attacker;
			this.hit = hit;
			this.status = status;
			this.damage = damage;
		}
	}
	protected List<DamageInfo> damageInfos = new List<DamageInfo>();
	/// <summary>
	/// Stays null unless a WeakPoint_Core transform with a SphereCollider is found.
	/// </summary>
	private List<Character.ExtWeakPointInfo> m_WeakPoints;

    protected override void Awake()
    {
        base.Awake();

		// Slow turning; BaseAngry raises this to 1.0.
		RotateSpeed = 0.4f;

		// WeakPoint初期化
		Transform trans;
		HitListener hitListener;

		// The HitListener forwards core hits to this character; the core only becomes an extended
		// weak point if it has a SphereCollider, and the collider's radius is used.
		trans = SearchTransform("WeakPoint_Core");
		if (null != trans) {
			hitListener = trans.gameObject.AddComponent<HitListener>();
			hitListener.SetSendCharacter(this);

			SphereCollider sphere = trans.GetComponent<SphereCollider>();
			if (null != sphere) {
				if (m_WeakPoints == null) {
					m_WeakPoints = new List<ExtWeakPointInfo>();
				}

				m_WeakPoints.Add(new ExtWeakPointInfo() {
					transform = trans,
                    radius = sphere.radius });
			}
		}
    }
	
    protected override void Start()
    {
        base.Start();

		InGameManager.Stage stageData = null;
		// Takes the first stage whose enemy list holds this boss's entry.
		foreach (var stage in Singleton<InGameManager>.I.stages) {
			if (stage.Value.enemies.Contains(stageEnemyData)) {
				stageData = stage.Value;

				break;
			}
		}

        // Zero or negative val2 keeps the default limit.
        if (0 < stageEnemyData.data.val2)
        {
            popEnemyMaxCount = stageEnemyData.data.val2;
        }

	    // Core is the same-group entry with val1 one higher. Example: boss val1 10 gives core 11,
	    // right arm 12, left arm 13, summons 14 and 15.
	    coreEnemyData = stageData.enemies.Find ((InGameManager.Enemy o) => {
		    return o.data.group == stageEnemyData.data.group
			    && o.data.val1 == stageEnemyData.data.val1 + 1;
	    });

	    // The stage already lists the parts, so the arms are expected as separate enemies and are
	    // adopted in Update rather than spawned here.
	    if (null != coreEnemyData) {
		    List<InGameManager.Enemy> list;

		    list = stageData.enemies.FindAll ((InGameManager.Enemy o) => {
			    return o.data.group == stageEnemyData.data.group;
		    });

		    rMonsterData = list.Find ((InGameManager.Enemy o) => {
			    return o.data.val1 == stageEnemyData.data.val1 + 2;
		    });

		    lMonsterData = list.Find ((InGameManager.Enemy o) => {
			    return o.data.val1 == stageEnemyData.data.val1 + 3;
		    });

		    s1MonsterData = list.Find ((InGameManager.Enemy o) => {
			    return o.data.val1 == stageEnemyData.data.val1 + 4;
		    });

		    s2MonsterData = list.Find ((InGameManager.Enemy o) => {
			    return o.data.val1 == stageEnemyData.data.val1 + 5;
		    });

			// With no arm entry the side counts as attached with a null arm, so it is never
			// searched for and counts as lost for the weapon check.
			if (rMonsterData == null) {
				isAttachMonsterR = true;
			}

			if (lMonsterData == null) {
				isAttachMonsterL = true;
			}

	    } else {
		    // Same +1 to +5 pattern, using smonId on stage params instead of val1 on entries.
		    coreEnemyParam = stageData.data.stageEnemyParams.Find (delegate(QuestGenerateModel.Stage.EnemyParam o) {
			    return (int)o.smonId == (int)stageEnemyData.param.smonId + 1;
		    });

            QuestGenerateModel.Stage.EnemyParam rMonsterParam = stageData.data.stageEnemyParams.Find(delegate (QuestGenerateModel.Stage.EnemyParam o) {
                return (int)o.smonId == (int)stageEnemyData.param.smonId + 2;
            });
            QuestGenerateModel.Stage.EnemyParam lMonsterParam = stageData.data.stageEnemyParams.Find(delegate (QuestGenerateModel.Stage.EnemyParam o) {
                return (int)o.smonId == (int)stageEnemyData.param.smonId + 3;
            });
            QuestGenerateModel.Stage.EnemyParam s1MonsterParam = stageData.data.stageEnemyParams.Find(delegate (QuestGenerateModel.Stage.EnemyParam o) {
                return (int)o.smonId == (int)stageEnemyData.param.smonId + 4;
            });
            QuestGenerateModel.Stage.EnemyParam s2MonsterParam = stageData.data.stageEnemyParams.Find(delegate (QuestGenerateModel.Stage.EnemyParam o) {
                return (int)o.smonId == (int)stageEnemyData.param.smonId + 5;
            });

            // Integer division drops the last digit, so monsterId 20000050 through 20000059 all
            // pass. The arm is spawned on its anchor and receives the limit and the summon params.
            if (rMonsterParam != null && (int)rMonsterParam.monsterId / 10 == 2000005)
            {
                rMonster = (Monster_2005)PopEnemy(rMonsterParam, StageObject.FindTransformInChildren(myTransform, "Arm_R_pos"));
                rMonster.SetPopEnemyMaxCount(popEnemyMaxCount);
                if (s1MonsterParam != null) rMonster.AddSpawnEnemyParam(s1MonsterParam);
                if (s2MonsterParam != null) rMonster.AddSpawnEnemyParam(s2MonsterParam);
            }
            if (lMonsterParam != null && (int)lMonsterParam.monsterId / 10 == 2000006)
            {
                lMonster = (Monster_2006)PopEnemy(lMonsterParam, StageObject.FindTransformInChildren(myTransform, "Arm_L_pos"));
                lMonster.SetPopEnemyMaxCount(popEnemyMaxCount);
                if (s1MonsterParam != null) lMonster.AddSpawnEnemyParam(s1MonsterParam);
                if (s2MonsterParam != null) lMonster.AddSpawnEnemyParam(s2MonsterParam);
            }
            isAttachMonsterR = true;
            isAttachMonsterL = true;
        }

        // The AI controller may not be ready yet; Update retries the lookup.
        var aiController = controller as EnemyAIController;
        if (null != aiController && null != aiController.aiRuntimeController)
        {
            isLostWeaponParameter = (BoolParameter)aiController.aiRuntimeController.controller.GetParameter("isLostWeapon");
        }
    }

    /// <summary>
    /// Builds a new entry from the param plus this boss's stage data, so it shares this boss's
    /// group. It spawns at the origin, then is parented to the anchor with a zeroed local transform
    /// so it follows the body. Returns null if either argument is null.
    /// </summary>
    private Character PopEnemy(QuestGenerateModel.Stage.EnemyParam enemyParam, Transform parentTransform)
    {
        if (null == enemyParam || null == parentTransform) return null;

        QuestGenerateModel.Stage.Enemy enemyData = ((InGameManager.Enemy)baseData).data;
        InGameManager.Enemy enemy = new InGameManager.Enemy(enemyParam, enemyData);
        Character centry = Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemy, Vector3.zero, Quaternion.identity);
        centry.stageEnemyData = enemy;
        centry.SetupSensorArea();
        centry.SetupHpBar();
        centry.GroupID = enemyData.group;
        centry.SetupItems(enemyParam, enemyData);

        centry.myTransform.parent = parentTransform;
        centry.myTransform.localPosition = Vector3.zero;
        centry.myTransform.localRotation = Quaternion.identity;
        centry.myTransform.localScale = Vector3.one;
        return centry;
    }

    protected override void Update()
    {
        base.Update();

        // 被ダメージ情報溜まっていたら処理する
		damageProcessCount ++;
		// The counter runs 1 to 6 and work happens on 6. Hits landing on frames 1 through 6
		// produce a single damage application on frame 6.
		if (5 < damageProcessCount) {
			damageProcessCount = 0;

			// 溜まっていたコアへの被ダメージ優先して処理
			if (0 < damageInfos.Count) {
				DamageInfo useDamage = null;
				foreach (DamageInfo damageInfo in damageInfos) {
					if (damageInfo.hitObj.name == "WeakPoint_Core") {
						useDamage = damageInfo;

						break;
					}
				}

				if (useDamage == null) {
					useDamage = damageInfos[0];
				}

				// Calls the base method directly, because this class's override only buffers.
				base.DamageProcess(useDamage.hitObj, useDamage.attacker, useDamage.hit, useDamage.status, useDamage.damage);

				// 一応クリアしておく
				damageInfos.Clear();
			}
		}

        var aiController = controller as EnemyAIController;
        // Runs while the parameter is still missing. Each attempt enables hit mode and idles; once
        // the lookup succeeds the flag starts false and this block stops.
        if (null != aiController && null != aiController.aiRuntimeController && null == isLostWeaponParameter)
        {
            isLostWeaponParameter = (BoolParameter)aiController.aiRuntimeController.controller.GetParameter("isLostWeapon");
            if (null != isLostWeaponParameter) isLostWeaponParameter.Value = false;

            SetHitMode(true);

            Idle();
        }

        if (isAttachMonsterR)
        {
            // A dead arm is dropped so the weapon check sees it gone and OnCompleteDead does not
            // kill it again.
            if (null != rMonster && rMonster.IsDead())
            {
                rMonster = null;
            }
        }
        else
        {
            // Looks for the group member holding this exact entry object. The cast yields null if
            // that character is not a Monster_2005.
            rMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find((Character o) => {
                return o.stageEnemyData == rMonsterData;
            }) as Monster_2005;

            // On adoption the arm gets the limit and the summon entries (as data, not params) and
            // snaps to its anchor.
            if (null != rMonster)
            {
                isAttachMonsterR = true;
                rMonster.SetPopEnemyMaxCount(popEnemyMaxCount);
                if (s1MonsterData != null) rMonster.AddSpawnEnemyData(s1MonsterData);
                if (s2MonsterData != null) rMonster.AddSpawnEnemyData(s2MonsterData);

                rMonster.myTransform.parent = StageObject.FindTransformInChildren(myTransform, "Arm_R_pos");
                rMonster.myTransform.localPosition = Vector3.zero;
                rMonster.myTransform.localRotation = Quaternion.identity;
                rMonster.myTransform.localScale = Vector3.one;
            }
        }

        if (isAttachMonsterL)
        {
            if (null != lMonster && lMonster.IsDead())
            {
                lMonster = null;
            }
        }
        else
        {
            lMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find((Character o) => {
                return o.stageEnemyData == lMonsterData;
            }) as Monster_2006;

            if (null != lMonster)
            {
                isAttachMonsterL = true;
                lMonster.SetPopEnemyMaxCount(popEnemyMaxCount);
                if (s1MonsterData != null) lMonster.AddSpawnEnemyData(s1MonsterData);
                if (s2MonsterData != null) lMonster.AddSpawnEnemyData(s2MonsterData);

                lMonster.myTransform.parent = StageObject.FindTransformInChildren(myTransform, "Arm_L_pos");
                lMonster.myTransform.localPosition = Vector3.zero;
                lMonster.myTransform.localRotation = Quaternion.identity;
                lMonster.myTransform.localScale = Vector3.one;
            }
        }

        // The weapon counts as lost only when both sides are attached or absent and both
        // references are null. The flag is set once and this class never resets it.
        if (null != isLostWeaponParameter && null == rMonster && isAttachMonsterR && null == lMonster && isAttachMonsterL && !isLostWeaponParameter.Value) isLostWeaponParameter.Value = true;
    }

	public override float GetWalkSpeed()
	{
		// Zero walk and run speeds keep the body in place.
		return 0.0f;
	}

	public override float GetRunSpeed()
	{
		return 0.0f;
	}

	// 攻撃状態とかをハジく用に
	public override void Status(StatusData status)
	{
		// Status changes are ignored while an action state is running.
		if (this.StateContext.CurrentState is CharacterStateAction) {
			return;
		}

		base.Status(status);
	}

	protected override void DamageProcess (GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
	{
		// Only buffers the hit; Update decides which buffered hit is applied.
		damageInfos.Add(new DamageInfo(hitObj, attacker, hit, status, damage));
	}

	// ダメージを受ける状態かチェック
	protected override bool IsDamageableState (GameObject hitObj, AttackCollision ac)
	{
		// Only core hits are rejected while invincible; other parts fall through to the base
		// check.
		if (isCoreInvincible) {
			if (hitObj.name == "WeakPoint_Core") {
				return false;
			}
		}

		return base.IsDamageableState(hitObj, ac);
	}

    public override List<ExtWeakPointInfo> GetExtWeakPointsTransform(StageObject attacker)
    {
        // Returning null while invincible offers no weak points to attackers.
        if (isCoreInvincible) {
			return null;
		}

		return m_WeakPoints;
    }

	protected override DamageData CreateDamageData (GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		#region Check Back Attack
		// Only Player attackers are tested for back attacks; the OR keeps a true value that was
		// passed in.
		if (ac != null) {
			Player player = ac.Attacker as Player;
			if (player != null) {
				isBackAttack |= BackAttack(player);
			}
		}
		#endregion

		// Hits on the body use its own defence. Core hits build a fresh Defence from the core's
		// MonsterTable row, with the core entry taking precedence over the core param. With
		// neither, the body's defence is used.
		StageObject.Defence tempDefence = defence;
		if (hitObj.name == "WeakPoint_Core") {
			MonsterTable.Data originalEnemyData = null;
			if (coreEnemyData != null) {
				originalEnemyData = MonsterTable.Datas[(int)coreEnemyData.param.monsterId];
			} else if (coreEnemyParam != null) {
				originalEnemyData = MonsterTable.Datas[(int)coreEnemyParam.monsterId];
			}

			if (originalEnemyData != null) {
				tempDefence = new StageObject.Defence();

				tempDefence.AttributeBlock.FireBlock = originalEnemyData.fireBlock;
				tempDefence.AttributeBlock.WaterBlock = originalEnemyData.waterBlock;
				tempDefence.AttributeBlock.ThunderBlock = originalEnemyData.thunderBlock;
				tempDefence.AttributeBlock.DarkBlock = originalEnemyData.darkBlock;
				tempDefence.AttributeBlock.LightBlock = originalEnemyData.lightBlock;

				tempDefence.WeaponAttributeBlock.SlashBlock = originalEnemyData.slashBlock;
				tempDefence.WeaponAttributeBlock.BeatBlock = originalEnemyData.beatBlock;
				tempDefence.WeaponAttributeBlock.StabBlock = originalEnemyData.stabBlock;
				tempDefence.WeaponAttributeBlock.MagicBlock = originalEnemyData.magicBlock;

				tempDefence.StatusAilmentsBlock.knockBack [0] = originalEnemyData.knockBack1;
				tempDefence.StatusAilmentsBlock.knockBack [1] = originalEnemyData.knockBack2;
				tempDefence.StatusAilmentsBlock.knockBack [2] = originalEnemyData.knockBack3;
				tempDefence.StatusAilmentsBlock.faint = originalEnemyData.faint;
				tempDefence.StatusAilmentsBlock.flame = originalEnemyData.flame;
				tempDefence.StatusAilmentsBlock.slow = originalEnemyData.slow;
				tempDefence.StatusAilmentsBlock.shock = originalEnemyData.shock;
				tempDefence.StatusAilmentsBlock.poison = originalEnemyData.poison;
				tempDefence.StatusAilmentsBlock.dark = originalEnemyData.dark;
				tempDefence.StatusAilmentsBlock.freeze = originalEnemyData.freeze;
			}
		}

		DamageData damage = ac.CreateDamageData(tempDefence, isBackAttack);
		// Tags the damage with the part that was hit.
		damage.HitObjName = hitObj.name;
		return damage;
	}

	protected override bool CanKnockBack ()
	{
		return false;
	}

	public override void OnCompleteDead ()
	{
		// Kills any arm still referenced; arms that already died were nulled in Update.
		if (null != lMonster)
        {
            lMonster.Death();
        }
        if (null != rMonster)
        {
            rMonster.Death();
        }

        base.OnCompleteDead();
	}

	protected override void Angry (float time)
	{
		// Replaces the base angry handling with an expression state played with a fixed motion.
		MonsterStateAngryExpression state = new MonsterStateAngryExpression(this);
		state.Setup(time, "act_12004011");
		StateContext.SetState(state);
	}
	
	protected void BaseAngry(float time)
	{
		// Faster turning while angry, then the base angry handling runs.
		RotateSpeed = 1.0f;
		
		base.Angry(time);
	}

	public override void PlayMotionIdle()
	{
		// Angry and calm states use different motion indices: 6 or 0 for idle, 7 or 3 for damage.
		if (IsAngly()) {
			currentAnimationName = GetMotionName(6);
			Motion.CrossFade (animation, currentAnimationName);
		} else {
			currentAnimationName = GetMotionName(0);
			Motion.CrossFade (animation, currentAnimationName);
		}
	}
	
	public override void PlayMotionDamage()
	{
		if (IsAngly()) {
			currentAnimationName = GetMotionName(7);
			Motion.CrossFade (animation, currentAnimationName);
		} else {
			currentAnimationName = GetMotionName(3);
			Motion.CrossFade (animation, currentAnimationName);
		}
	}

	public void SetCoreInvincible(bool isInvincible)
	{
		isCoreInvincible = isInvincible;
	}

	public override void OnActionEnd (ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);

		// Every action end clears core invincibility, so it never outlasts the action that set it.
		SetCoreInvincible(false);
	}
}

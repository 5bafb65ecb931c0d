/*
 * Implements a boss that spawns three element enemies (fire, ice, thunder) and the three enemy
 * types that attach to it. The boss's Start finds three templates in its stage's enemy list, and
 * PopEnemy spawns one copy of each. Each frame the boss's UpdateMonster checks which copies are
 * alive, mirrors that into three AI bool parameters, and makes CreateDamageData use a fully
 * blocking defence while any copy lives. Each summoned type finds its parent in Start by the
 * opposite val1 offset, attaches to a bone of the parent, and calls Death when the parent is
 * missing or dead.
 */
using AISystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boss that spawns the element enemies, runs the fire breath area and blocks attribute damage
/// while any summoned enemy is alive.
/// </summary>
public class Monster_2025 : BossMonster
{
    /// <summary>
    /// Entry in the same group whose val1 is one above the boss's and whose appear is 6; PopEnemy
    /// copies it, and UpdateMonster uses it to recognize the live copy.
    /// </summary>
    InGameManager.Enemy popFireEnemy;                           // 生み出す炎属性の敵
    InGameManager.Enemy popIceEnemy;                            // 生み出す氷属性の敵
    InGameManager.Enemy popThunderEnemy;                        // 生み出す雷属性の敵
    /// <summary>
    /// Non-null while a breath area exists; FireDamageImp keeps ticking only while this is set.
    /// </summary>
    AngleArea fireBreathArea;                                   // ブレス判定用
    /// <summary>
    /// Stays null until an EnemyAIController with a runtime controller is found, either in Start or
    /// in a later Update.
    /// </summary>
    AIRuntimeController aiRuntimeController;                    // ランタイムコントローラ
    /// <summary>
    /// Null when no runtime controller or no such parameter was obtained; every write to it is
    /// guarded.
    /// </summary>
    BoolParameter isValidFireParameter;                         // 生み出した炎属性の敵がいるかのフラグ
    BoolParameter isValidIceParameter;                          // 生み出した氷属性の敵がいるかのフラグ
    BoolParameter isValidThunderParameter;                      // 生み出した雷属性の敵がいるかのフラグ

    /// <summary>
    /// Cached so that Update can push the current values once the runtime controller appears after
    /// Start.
    /// </summary>
    bool isValidFire = false;                                   // 生み出した炎属性の敵がいるかのフラグ
    bool isValidIce = false;                                    // 生み出した氷属性の敵がいるかのフラグ
    bool isValidThunder = false;                                // 生み出した雷属性の敵がいるかのフラグ

    /// <summary>
    /// Replaced in Start by a positive val2: a val2 of 3 gives 3, while 0 or a negative value keeps
    /// 2.
    /// </summary>
    int downDamageRate = 2;                                     // ダウン時の被ダメージ倍率

    /// <summary>
    /// Used instead of defence by CreateDamageData while any summoned element enemy is alive;
    /// filled in Start.
    /// </summary>
    StageObject.Defence elementDefence = new StageObject.Defence();

    protected override void Awake() {
        base.Awake();

        RotateSpeed = 0.5f;

        // Adds plain sphere colliders to the hand and toe bones; AddSphereCollider skips any bone
        // it cannot find.
        AddSphereCollider("Hand_L", 0.7f, Vector3.zero);
        AddSphereCollider("Hand_R", 0.7f, Vector3.zero);
        AddSphereCollider("Toe_R", 0.5f, Vector3.zero);
        AddSphereCollider("Toe_L", 0.5f, Vector3.zero);
    }

    /// <summary>
    /// Attaches a SphereCollider to the named child transform and does nothing when SearchTransform
    /// returns null.
    /// </summary>
    void AddSphereCollider(string name, float radius, Vector3 center) {
        Transform t = SearchTransform(name);
        if (null == t) {
            return;
        }
        SphereCollider cc = t.gameObject.AddComponent<SphereCollider>();
        cc.radius = radius;
        cc.center = center;
    }

    protected override void SetupShadow() {
        // Searches the bones only while the shadow list is empty, so a second call keeps the
        // existing list; the base setup always runs with 3.0.
        if (0 == shadows.Count) {
            string[] namePattern = { "Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Wing3_R", "Wing3_L", "Tail3", "Head" };
            SearchShadows(namePattern, myTransform, ref shadows);
        }
        base.SetupShadow(3.0f);
    }

    protected override void Start() {
        base.Start();

        // 生き物生成リストの取得
        InGameManager.Stage findStage = null;
        // Takes the stage whose enemy list holds this boss's entry; the loop has no break, so the
        // last matching stage wins.
        foreach (KeyValuePair<int, InGameManager.Stage> o in Singleton<InGameManager>.I.stages) {
            if (o.Value.enemies.Contains(stageEnemyData)) {
                findStage = o.Value;
            }
        }

        if (0 < stageEnemyData.data.val2) {
            downDamageRate = stageEnemyData.data.val2;
        }

        // 出現リストから生み出す敵を毎回取得する
        if (findStage != null) {
            // Each template shares the boss's group, has val1 offset by 1, 2 or 3, and has appear
            // 6. Find returns the first match or null, and a null template makes that element's
            // flag false and stops PopEnemy.
            popFireEnemy = findStage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 1 && o.data.appear == 6);
            popIceEnemy = findStage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 2 && o.data.appear == 6);
            popThunderEnemy = findStage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 + 3 && o.data.appear == 6);
        }

        // 出現フラグの制御
        EnemyAIController aiController = controller as EnemyAIController;
        // Starts all three AI flags at false; if the runtime controller is not ready yet, Update
        // obtains it later.
        if (null != aiController) {
            aiRuntimeController = aiController.aiRuntimeController;
            if (null != aiRuntimeController) {
                isValidFireParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsValidFire");
                if (null != isValidFireParameter) {
                    isValidFireParameter.Value = false;
                }
                isValidIceParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsValidIce");
                if (null != isValidIceParameter) {
                    isValidIceParameter.Value = false;
                }
                isValidThunderParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsValidThunder");
                if (null != isValidThunderParameter) {
                    isValidThunderParameter.Value = false;
                }
            }
        }

        // 各属性の無効化状態
        elementDefence.defencer = this.defence.defencer;
        elementDefence.DefenseValue = this.defence.DefenseValue;

        elementDefence.WeaponAttributeBlock.SlashBlock = 100;   // 斬属性補正値　100% 無効
        elementDefence.WeaponAttributeBlock.BeatBlock = 100;    // 打属性補正値　100% 無効
        elementDefence.WeaponAttributeBlock.StabBlock = 100;    // 刺属性補正値　100% 無効
        elementDefence.WeaponAttributeBlock.MagicBlock = 100;   // 魔属性補正値　100% 無効
        elementDefence.AttributeBlock.FireBlock = 100;          // 火属性補正値　100% 無効
        elementDefence.AttributeBlock.WaterBlock = 100;         // 水属性補正値　100% 無効
        elementDefence.AttributeBlock.ThunderBlock = 100;       // 雷属性補正値　100% 無効
        elementDefence.AttributeBlock.DarkBlock = 100;          // 闇属性補正値　100% 無効
        elementDefence.AttributeBlock.LightBlock = 100;         // 光属性補正値　100% 無効
        elementDefence.ElementInvalid.IsFireInvalid = true;     // 火属性補正値100%無効
        elementDefence.ElementInvalid.IsWaterInvalid = true;    // 水属性補正値100%無効
        elementDefence.ElementInvalid.IsThunderInvalid = true;  // 雷属性補正値100%無効
        elementDefence.ElementInvalid.IsDarkInvalid = true;     // 闇属性補正値100%無効
        elementDefence.ElementInvalid.IsLightInvalid = true;    // 光属性補正値100%無効
        elementDefence.StatusAilmentsBlock.faint = this.defence.StatusAilmentsBlock.faint;          // 気絶耐性
        elementDefence.StatusAilmentsBlock.flame = this.defence.StatusAilmentsBlock.flame;          // 発火耐性
        elementDefence.StatusAilmentsBlock.slow = this.defence.StatusAilmentsBlock.slow;            // 減速耐性
        elementDefence.StatusAilmentsBlock.shock = this.defence.StatusAilmentsBlock.shock;          // 感電耐性
        elementDefence.StatusAilmentsBlock.poison = this.defence.StatusAilmentsBlock.poison;        // 毒耐性
        elementDefence.StatusAilmentsBlock.dark = this.defence.StatusAilmentsBlock.dark;            // 暗闇耐性
        elementDefence.StatusAilmentsBlock.freeze = this.defence.StatusAilmentsBlock.freeze;        // 凍結耐性
        // knockBack is read at indices 0 to 2, so both arrays need at least three entries.
        elementDefence.StatusAilmentsBlock.knockBack[0] = this.defence.StatusAilmentsBlock.knockBack[0];    // ノックバック耐性
        elementDefence.StatusAilmentsBlock.knockBack[1] = this.defence.StatusAilmentsBlock.knockBack[1];    // ノックバック耐性
        elementDefence.StatusAilmentsBlock.knockBack[2] = this.defence.StatusAilmentsBlock.knockBack[2];    // ノックバック耐性
    }

    protected override void Update() {
        base.Update();

        // Runs first so the cached flags are current before the retry below pushes them.
        UpdateMonster();

        // Retry path for the case where Start ran before the AI runtime controller existed.
        if (null == aiRuntimeController) {
            EnemyAIController aiController = controller as EnemyAIController;
            if (null != aiController) {
                aiRuntimeController = aiController.aiRuntimeController;
                if (null != aiRuntimeController) {
                    isValidFireParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsValidFire");
                    if (null != isValidFireParameter) {
                        isValidFireParameter.Value = isValidFire;
                    }
                    isValidIceParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsValidIce");
                    if (null != isValidIceParameter) {
                        isValidIceParameter.Value = isValidIce;
                    }
                    isValidThunderParameter = (BoolParameter)aiRuntimeController.controller.GetParameter("IsValidThunder");
                    if (null != isValidThunderParameter) {
                        isValidThunderParameter.Value = isValidThunder;
                    }
                }

                // This block runs in any pass that finds aiController, even if its runtime
                // controller is still null. It removes a leftover breath area at once and restores
                // hit mode, targeting, rendering and idle state.
                if (null != fireBreathArea) {
                    EraseAngleArea(fireBreathArea, 0.0f);
                    fireBreathArea = null;
                }

                // 停止中時の制御
                SetHitMode(true);
                IsTargetable = true;
                SetShowRender(true);
                Idle(false);
            }
        }
    }

    protected void UpdateMonster() {
        // 生み出された属性モンスター出現状況のチェック
        List<Character> chaList = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID);

        // When popFireEnemy is null the predicate is false for every entry, so the flag stays
        // false.
        Monster ficitonFire = chaList.Find(o => null != popFireEnemy && o.stageEnemyData.data.val1 == popFireEnemy.data.val1 && o.stageEnemyData.data.appear == popFireEnemy.data.appear) as Monster;
        isValidFire = (null != ficitonFire);
        if (null != isValidFireParameter) {
            isValidFireParameter.Value = isValidFire;
        }

        // Same check for the ice template.
        Monster ficitonIce = chaList.Find(o => null != popIceEnemy && o.stageEnemyData.data.val1 == popIceEnemy.data.val1 && o.stageEnemyData.data.appear == popIceEnemy.data.appear) as Monster;
        isValidIce = (null != ficitonIce);
        if (null != isValidIceParameter) {
            isValidIceParameter.Value = isValidIce;
        }

        // Same check for the thunder template.
        Monster ficitonThunder = chaList.Find(o => null != popThunderEnemy && o.stageEnemyData.data.val1 == popThunderEnemy.data.val1 && o.stageEnemyData.data.appear == popThunderEnemy.data.appear) as Monster;
        isValidThunder = (null != ficitonThunder);
        if (null != isValidThunderParameter) {
            isValidThunderParameter.Value = isValidThunder;
        }
    }

    /// <summary>
    /// args[0] chooses between create and erase; args[1] to args[3] are floats passed to
    /// CreateAngleArea, and args[3] is also the erase delay. For example, {false, 0f, 0f, 0.5f}
    /// erases the current area with 0.5.
    /// </summary>
    void CreateFireBreath(object[] args) {
        bool create = (bool)args[0];
        if (create) {
            fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
        }
        else if (null != fireBreathArea) {
            EraseAngleArea(fireBreathArea, (float)args[3]);
            fireBreathArea = null;
        }
    }

    /// <summary>
    /// args[0] selects the entry in currentAttack.hitDatas; args[1] is the tick interval.
    /// </summary>
    void FireDamage(object[] args) {
        int attackID = (int)args[0];
        float spaceTime = (float)args[1];
        StartCoroutine(FireDamageImp(attackID, spaceTime));
    }

    /// <summary>
    /// Hits in the middle of each spaceTime interval and starts itself again while fireBreathArea
    /// is set. For example, spaceTime 0.4 gives hits 0.2, 0.6 and 1.0 seconds after the call, and
    /// it stops at the first check that finds the area gone.
    /// </summary>
    IEnumerator FireDamageImp(int attackID, float spaceTime) {
        yield return new WaitForSeconds(spaceTime * 0.5f);

        if (null != fireBreathArea) {
            // 攻撃判定
            List<Character> charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
            // A new AttackCollision is added to the area object on every tick.
            AttackCollision ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();
            ac.SetupAttacker(this);
            ac.attack.IsFlying = true;
            ac.SetCollisionData(1.0f, AttackValue, Hit);
            if (currentAttack != null) {
                // Without a current attack, the hit given to SetCollisionData stays in place.
                ac.hit = currentAttack.hitDatas[attackID];
            }
            foreach (Character chara in charas) {
                chara.BeHurt(chara.gameObject, ac);
            }

            yield return new WaitForSeconds(spaceTime * 0.5f);

            // Each tick starts a fresh coroutine, which waits again before its own area check.
            StartCoroutine(FireDamageImp(attackID, spaceTime));
        }
    }

    /// <summary>
    /// Ending any action restores hit mode and targeting and erases the breath area at once, which
    /// also stops FireDamageImp at its next check.
    /// </summary>
    public override void OnActionEnd(ActionSkillTable.Data skill) {
        base.OnActionEnd(skill);

        // 停止中時の制御
        SetHitMode(true);
        IsTargetable = true;

        if (null != fireBreathArea) {
            EraseAngleArea(fireBreathArea, 0.0f);
            fireBreathArea = null;
        }
    }

    /// <summary>
    /// Knock back never applies to this boss.
    /// </summary>
    protected override bool CanKnockBack() {
        return false;
    }

    /// <summary>
    /// isBackAttack can only be raised here, never cleared; the extra back-attack check applies
    /// only to Player attackers.
    /// </summary>
    protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack) {
        if (null != ac) {
            Player p = ac.Attacker as Player;
            if (null != p) {
                isBackAttack |= BackAttack(p);
            }
        }

        StageObject.Defence defence = this.defence;
        // A single live summoned enemy of any element switches every hit to elementDefence.
        if (isValidFire || isValidIce || isValidThunder) {
            defence = elementDefence;
        }
        DamageData damage = ac.CreateDamageData(defence, isBackAttack);

        damage.HitObjName = hitObj.name;
        return damage;
    }

    /// <summary>
    /// Spawns one copy of each of the three templates.
    /// </summary>
    void PopEnemy() {
        // フィクションが未設定の場合は終了
        if (null == popFireEnemy || null == popIceEnemy || null == popThunderEnemy) {
            return;
        }

        // ホストかを確認する
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        bool isOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
        if (isCoop && !isOwner) {
            return;
        }

        // Stops when the boss's own stage entry has no data.
        QuestGenerateModel.Stage.Enemy enemy = ((InGameManager.Enemy)baseData).data;
        if (null == enemy) {
            return;
        }

        // The boss's own spawn point is only checked to exist; the copies use their own spawnId
        // values.
        EnemySpawnPoint point = Singleton<StageManager>.I.GetEnemySpawnPoint(enemy.spawnId);
        if (null == point) {
            return;
        }

        // Groups the copies by spawnId, so templates that share an id go into one list and one
        // SpawnEnemies call. For example, fire and ice at id 4 with thunder at id 5 give two
        // calls.
        Dictionary<int, List<InGameManager.Enemy>> enemies = new Dictionary<int, List<InGameManager.Enemy>>();
        if (!enemies.ContainsKey(popFireEnemy.data.spawnId)) {
            enemies.Add(popFireEnemy.data.spawnId, new List<InGameManager.Enemy>());
        }
        // Each copy is a new Enemy built from the template's param and data, with isItemDroped set
        // to true.
        InGameManager.Enemy fictionFire = new InGameManager.Enemy(popFireEnemy.param, popFireEnemy.data);
        fictionFire.isItemDroped = true;
        enemies[fictionFire.data.spawnId].Add(fictionFire);

        if (!enemies.ContainsKey(popIceEnemy.data.spawnId)) {
            enemies.Add(popIceEnemy.data.spawnId, new List<InGameManager.Enemy>());
        }
        InGameManager.Enemy fictionIce = new InGameManager.Enemy(popIceEnemy.param, popIceEnemy.data);
        fictionIce.isItemDroped = true;
        enemies[fictionIce.data.spawnId].Add(fictionIce);

        if (!enemies.ContainsKey(popThunderEnemy.data.spawnId)) {
            enemies.Add(popThunderEnemy.data.spawnId, new List<InGameManager.Enemy>());
        }
        InGameManager.Enemy fictionThunder = new InGameManager.Enemy(popThunderEnemy.param, popThunderEnemy.data);
        fictionThunder.isItemDroped = true;
        enemies[fictionThunder.data.spawnId].Add(fictionThunder);

        foreach (KeyValuePair<int, List<InGameManager.Enemy>> pair in enemies) {
            Singleton<StageManager>.I.SpawnEnemies(pair, false);
        }
    }

    /// <summary>
    /// Running plays the walk motion.
    /// </summary>
    public override void PlayMotionRun() {
        PlayMotionWalk();
    }

    public override void PlayMotionDownStart() {
        // The three down phases add _s, _l and _e to the Down motion name for the start, middle
        // and end calls.
        currentAnimationName = GetMotionName((int)MotionIndex.Down) + "_s";
        Motion.CrossFade(animation, currentAnimationName);
    }

    public override void PlayMotionDown() {
        currentAnimationName = GetMotionName((int)MotionIndex.Down) + "_l";
        Motion.CrossFade(animation, currentAnimationName);
    }

    public override void PlayMotionDownEnd() {
        currentAnimationName = GetMotionName((int)MotionIndex.Down) + "_e";
        Motion.CrossFade(animation, currentAnimationName);
    }

    public override bool IsUseDirectRotatePathfinding() {
        return false;
    }
}

/// <summary>
/// Fire-side enemy that attaches to its parent's right hand and dies when the parent is gone.
/// </summary>
public class Monster_2026 : BossMonster
{
    /// <summary>
    /// Parent stage entry; it is compared by reference with each live enemy's stageEnemyData.
    /// </summary>
    InGameManager.Enemy parentEnemy;                                // 生み出し元
    /// <summary>
    /// Null until the parent is found and attached; reset to null when the attach bone is missing.
    /// </summary>
    Monster parentMonster;                                          // 生み出し元

    protected override void Awake() {
        base.Awake();

        // ダメージ判定小
        AddDamageSphere(SearchTransform("Root"), 0.7f, Vector3.zero);
    }

    protected override void Start() {
        base.Start();

        // 生み出し元の検索
        InGameManager.Stage findStage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
        if (findStage != null) {
            // The parent entry has the same group, a val1 one lower and appear 0, matching the
            // boss's val1 + 1 lookup.
            parentEnemy = findStage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 1 && o.data.appear == 0);
        }

        // Attaches, or dies, at once instead of waiting for the first Update.
        UpdateMonster();
    }

    /// <summary>
    /// No CharacterController is created; this enemy moves with the bone it is parented to.
    /// </summary>
    protected override CharacterController SetupCharacterController() {
        return null;
    }

    protected override void Update() {
        base.Update();
        UpdateMonster();
    }

    /// <summary>
    /// Empty override, so position follows the parent transform.
    /// </summary>
    public override void UpdatePosition() {
        // 無し
    }

    /// <summary>
    /// Empty override that ignores status updates.
    /// </summary>
    public override void Status(StatusData status) {
        // 無し
    }

    /// <summary>
    /// Plays the fire effect at Root on each damage evaluation, then returns the base result.
    /// </summary>
    protected override int EvaluateDamageData(DamageData damage) {

        PlayEffect(Effect.ElementFire, "Root", Vector3.zero);

        return base.EvaluateDamageData(damage);
    }

    protected void UpdateMonster() {
        // Search path: finds the parent among live group enemies and parents this transform to its
        // Hand_R_pos bone with zero local offset and rotation.
        if (null == parentMonster) {
            // 生み出し元の検索
            parentMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => o.stageEnemyData == parentEnemy) as Monster;
            if (null != parentMonster) {
                Transform pos = parentMonster.SearchTransform("Hand_R_pos");
                if (null != pos) {
                    myTransform.parent = pos.transform;
                    myTransform.localPosition = Vector3.zero;
                    myTransform.localRotation = Quaternion.identity;
                }
                else {
                    // Without the bone the parent is dropped, so the check below treats it as
                    // absent.
                    parentMonster = null;
                }
            }

            // 生み出し元がいない場合は死ぬ
            if (null == parentMonster && !IsDead()) {
                // Only an IsOriginal or IsStandalone instance calls Death; other instances skip
                // the call.
                if (IsOriginal || IsStandalone) {
                    Death();
                }
            }
        }
        else {
            // 生み出し元が死んでいた場合も死ぬ
            if (parentMonster.IsDead() && !IsDead()) {
                if (IsOriginal || IsStandalone) {
                    Death();
                }
            }
        }
    }

    /// <summary>
    /// The motion overrides are empty, so this enemy plays no idle, stun, walk, run, damage or
    /// guard motion.
    /// </summary>
    public override void PlayMotionIdle() {
    }

    public override void PlayMotionIdleStun() {
    }

    public override void PlayMotionWalk() {
    }

    public override void PlayMotionRun() {
    }

    public override void PlayMotionDamage() {
    }

    public override void PlayMotionGuard() {
    }

    /// <summary>
    /// Empty override, so no exclamation mark is shown.
    /// </summary>
    public override void ShowExplamationMark() {

    }
}

/// <summary>
/// Ice-side enemy that attaches to its parent's left hand and dies when the parent is gone.
/// </summary>
public class Monster_2027 : BossMonster
{
    /// <summary>
    /// Parent stage entry, compared by reference with each live enemy's stageEnemyData.
    /// </summary>
    InGameManager.Enemy parentEnemy;                                // 生み出し元
    Monster parentMonster;                                          // 生み出し元

    protected override void Awake() {
        base.Awake();

        // ダメージ判定小
        AddDamageSphere(SearchTransform("Root"), 0.7f, Vector3.zero);
    }

    protected override void Start() {
        base.Start();

        // 生み出し元の検索
        InGameManager.Stage findStage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
        if (findStage != null) {
            // The parent entry's val1 is two lower, matching the boss's val1 + 2 lookup for the
            // ice template.
            parentEnemy = findStage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 2 && o.data.appear == 0);
        }

        UpdateMonster();
    }

    /// <summary>
    /// No CharacterController; movement comes from the bone it is parented to.
    /// </summary>
    protected override CharacterController SetupCharacterController() {
        return null;
    }

    protected override void Update() {
        base.Update();
        UpdateMonster();
    }

    public override void UpdatePosition() {
        // 無し
    }

    public override void Status(StatusData status) {
        // 無し
    }

    /// <summary>
    /// Plays the ice effect at Root on each damage evaluation, then returns the base result.
    /// </summary>
    protected override int EvaluateDamageData(DamageData damage) {

        PlayEffect(Effect.ElementIce, "Root", Vector3.zero);

        return base.EvaluateDamageData(damage);
    }

    protected void UpdateMonster() {
        if (null == parentMonster) {
            // 生み出し元の検索
            parentMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => o.stageEnemyData == parentEnemy) as Monster;
            if (null != parentMonster) {
                // Attaches to the parent's Hand_L_pos bone with zero local offset and rotation.
                Transform pos = parentMonster.SearchTransform("Hand_L_pos");
                if (null != pos) {
                    myTransform.parent = pos.transform;
                    myTransform.localPosition = Vector3.zero;
                    myTransform.localRotation = Quaternion.identity;
                }
                else {
                    // Without the bone the parent is dropped, so the check below calls Death.
                    parentMonster = null;
                }
            }

            // 生み出し元がいない場合は死ぬ
            if (null == parentMonster && !IsDead()) {
                // Only an IsOriginal or IsStandalone instance calls Death.
                if (IsOriginal || IsStandalone) {
                    Death();
                }
            }
        }
        else {
            // 生み出し元が死んでいた場合も死ぬ
            if (parentMonster.IsDead() && !IsDead()) {
                if (IsOriginal || IsStandalone) {
                    Death();
                }
            }
        }
    }

    /// <summary>
    /// Empty motion overrides: no idle, stun, walk, run, damage or guard motion plays.
    /// </summary>
    public override void PlayMotionIdle() {
    }

    public override void PlayMotionIdleStun() {
    }

    public override void PlayMotionWalk() {
    }

    public override void PlayMotionRun() {
    }

    public override void PlayMotionDamage() {
    }

    public override void PlayMotionGuard() {
    }

    public override void ShowExplamationMark() {

    }
}

/// <summary>
/// Thunder-side enemy that attaches to its parent's tail bone and dies when the parent is gone.
/// </summary>
public class Monster_2028 : BossMonster
{
    /// <summary>
    /// Parent stage entry, compared by reference with each live enemy's stageEnemyData.
    /// </summary>
    InGameManager.Enemy parentEnemy;                                // 生み出し元
    Monster parentMonster;                                          // 生み出し元

    /// <summary>
    /// Unlike the other two types, the damage shape on Root is a capsule, given 0.7 and 4.0.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        // ダメージ判定小
        AddDamageCapsule(SearchTransform("Root"), 0.7f, Vector3.zero, 4.0f);
    }

    protected override void Start() {
        base.Start();

        // 生み出し元の検索
        InGameManager.Stage findStage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
        if (findStage != null) {
            // The parent entry's val1 is three lower, matching the boss's val1 + 3 lookup for the
            // thunder template.
            parentEnemy = findStage.enemies.Find(o => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 3 && o.data.appear == 0);
        }

        UpdateMonster();
    }

    /// <summary>
    /// No CharacterController; movement comes from the bone it is parented to.
    /// </summary>
    protected override CharacterController SetupCharacterController() {
        return null;
    }

    protected override void Update() {
        base.Update();
        UpdateMonster();
    }

    public override void UpdatePosition() {
        // 無し
    }

    public override void Status(StatusData status) {
        // 無し
    }

    protected override int EvaluateDamageData(DamageData damage) {
        // Plays the thunder effect at Root on each damage evaluation, then returns the base
        // result.
        PlayEffect(Effect.ElementThunder, "Root", Vector3.zero);

        return base.EvaluateDamageData(damage);
    }

    protected void UpdateMonster() {
        if (null == parentMonster) {
            // 生み出し元の検索
            parentMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => o.stageEnemyData == parentEnemy) as Monster;
            if (null != parentMonster) {
                // Attaches to the parent's Tail3_pos bone with zero local offset and rotation.
                Transform pos = parentMonster.SearchTransform("Tail3_pos");
                if (null != pos) {
                    myTransform.parent = pos.transform;
                    myTransform.localPosition = Vector3.zero;
                    myTransform.localRotation = Quaternion.identity;
                }
                else {
                    // Without the bone the parent is dropped, so the check below calls Death.
                    parentMonster = null;
                }
            }

            // 生み出し元がいない場合は死ぬ
            if (null == parentMonster && !IsDead()) {
                // Only an IsOriginal or IsStandalone instance calls Death.
                if (IsOriginal || IsStandalone) {
                    Death();
                }
            }
        }
        else {
            // 生み出し元が死んでいた場合も死ぬ
            if (parentMonster.IsDead() && !IsDead()) {
                if (IsOriginal || IsStandalone) {
                    Death();
                }
            }
        }
    }

    /// <summary>
    /// Empty motion overrides: no idle, stun, walk, run, damage or guard motion plays.
    /// </summary>
    public override void PlayMotionIdle() {
    }

    public override void PlayMotionIdleStun() {
    }

    public override void PlayMotionWalk() {
    }

    public override void PlayMotionRun() {
    }

    public override void PlayMotionDamage() {
    }

    public override void PlayMotionGuard() {
    }

    public override void ShowExplamationMark() {

    }
}

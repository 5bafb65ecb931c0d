/*
 * Drives a boss monster that blocks character attacks with a barrier, summons pairs of helper
 * monsters, puts rules on players and pulls friendly characters toward catch points. The barrier
 * is counted in barrierLife: Damage zeroes character hits until the last one becomes a shield
 * break, EvaluateDamageData spends one point per evaluated hit, and Update restores the full
 * barrier once it has been off longer than nonBarrierMaxTime. The IsValidPop, IsValidRule and
 * RuleNoSkillCount AI parameters are fetched from the enemy AI controller and rewritten every
 * frame from timers and counters kept here. The public action methods work in pairs (DrowRoulette
 * before ApplyRule, CreateCatchPos before CatchChara and ReleaseCatch), and OnActionEnd clears
 * catch points and roulette effects so none outlive the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 *  プリズナイズ  1021の挙動.
 */
public class Monster_1021 : BossMonster
{
    // ガードに消費される耐久数 5 or 10
    private int barrierMaxLife = 5;
    // ガードオフ状態維持時間 3 or ∞
    private float nonBarrierMaxTime = 3.0f;

    // 物理バリア残耐久値
    private int barrierLife;

    // ガードオフ状態の場合の経過時間
    private float nonBarrierTime = 0f;

    // 憤怒モード移行残量
    private int yellowGurdTime;
    // 激怒モード移行残量
    private int redGurdTime;

    /**
     *  ガードの色状態をハンドリング.
     */
    private enum GurdStatus
    {
        /// <summary>
        /// UpdateGurdEffect advances Green to Yellow to Red as barrierLife drops; it returns to
        /// Green only from WaitForGurd, while ResetGurd sets Green directly.
        /// </summary>
        Green = 0,
        Yellow = 1,
        Red = 2,
        WaitForGurd = 3
    }

    // ガードの色状態
    private GurdStatus gurdStatus = GurdStatus.Green;

    // ガードするか
    private bool isBarrier = true;
    // 2sガードがオフになる間隔の秒数
    private const float barrierBreakIntervalTime = 2.0f;

    // AIパラメータ ガード判定用
    private AISystem.BoolParameter isBarrierParameter;

    // ガードエフェクト
    private EffectController gurdEffect;

    /**
     *  キャッチ位置.
     */
    private class CatchPos
    {
        // エフェクトオブジェクト
        public EffectController efc = null;
        // 座標
        public Vector3 pos = Vector3.zero;
        // キャラクター名
        public string charaName = string.Empty;
    }

    // キャッチ位置リスト
    private List<CatchPos> catchPosList = new List<CatchPos>();

    // 吸引中か
    private bool isAttracted = false;

    // 湧くモンスターの情報
    private InGameManager.Enemy popMonsterData;

    // 湧くモンスターの待ち時間 30s
    private const float WaitPopMonsterTime = 30.0f;
    // 下記タイマータイム
    private float popMonsterTimer = 0f;

    // 渡されたダメージカウント(0～100(%))
    private int popMonsterDamageCount = 0;
    // 同時存在数 2
    private const int popNum = 2;
    // 現在の同時存在数リミット
    private int popLimit = 2;

    // AIランタイムコントローラ
    private AIRuntimeController aiRuntimeController;
    // AIパラメータ 湧き判定用
    private AISystem.BoolParameter isValidPopParameter;
    // AIパラメータ ルール付与判定用
    private AISystem.BoolParameter isValidRuleParameter;
    // AIパラメータ スキル使用不可カウント
    private AISystem.IntParameter ruleNoSkillCountParameter;

    // ルール付与中
    private float releaseRuleTime = 15.0f; // ルール付与解除時間 15s
    /// <summary>
    /// Starts at 0, so IsValidRule stays off for the first 30 seconds and player rules are removed
    /// 15 seconds after each ApplyRule call, which sets it back to 0.
    /// </summary>
    private float timeFromPreviosRule = 0f; // 最後にルールを付与してからの経過時間
    // ルール付与対象キャラリスト
    private List<Character> ruleApplyCharas = new List<Character>();
    // カードを引くエフェクト
    private List<EffectController> rouletteEffectList = new List<EffectController>();
    // 現在のスキルを使用不可状態にするカウント
    private int ruleNoSkillCount = 0;
    // プレイヤーにルールを適用中
    private bool isPlayerRuleApply = false;

    /**
     * ルール付与予告タイプ
     */
    private enum RuleType
    {
        NoRolling = 0, 		// 回避コマンド不可
        NoSkill = 1, 		// スキル低下
        NoCharaChange = 2, 	// キャラチェンジ不可
    };

    /**
     * 初期化.
     */
    protected override void Awake()
    {
        // Only defers to the base; all boss-specific setup waits until Start, when stageEnemyData
        // is read.
        base.Awake();
    }

    /**
     * 開始.
     */
    protected override void Start()
    {
        // The base Start has to run first because the code below reads stageEnemyData and
        // controller.
        base.Start();

        // ガード数取得
        this.barrierMaxLife = this.stageEnemyData.data.val1;

        // 物理バリア状態維持時間
        if (this.stageEnemyData.data.val2 > 0f)
        {
            // Only a positive val2 overrides the 3 second default; zero or a negative value keeps
            // it.
            this.nonBarrierMaxTime = this.stageEnemyData.data.val2;
        }

        // ResetGurd derives the Yellow and Red thresholds from barrierMaxLife, so it has to run
        // after val1 has been copied into it.
        this.ResetGurd(this.barrierMaxLife);

        // Finds the stage whose enemy list holds this boss; when none does, popMonsterData stays
        // null and UpdatePopMonster and PopEnemy do nothing.
        var stageData = Singleton<InGameManager>.I.stages.FirstOrDefault(o => o.Value.enemies.Contains(this.stageEnemyData)).Value;
        if (stageData != null)
        {
            // 召喚情報を取得
            this.popMonsterData = stageData.enemies.Find(
                o => o.data.group == this.stageEnemyData.data.group &&
                o.data.val1 == 999 &&
                o.data.appear == 6
            );
        }

        // The AI controller may not exist yet here; Update retries the same lookup on every frame
        // until aiRuntimeController is set.
        if(null != controller as EnemyAIController)
        {
            this.aiRuntimeController = (controller as EnemyAIController).aiRuntimeController;
            if (null != this.aiRuntimeController)
            {
                this.isValidPopParameter = this.aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
                // Each parameter is optional: a missing name leaves the field null, and later code
                // checks for null before writing it.
                if (null != this.isValidPopParameter) { this.isValidPopParameter.Value = false; }
                this.isValidRuleParameter = this.aiRuntimeController.controller.GetParameter("IsValidRule") as AISystem.BoolParameter;
                if (null != this.isValidRuleParameter) { this.isValidRuleParameter.Value = false; }
                this.ruleNoSkillCountParameter = this.aiRuntimeController.controller.GetParameter("RuleNoSkillCount") as AISystem.IntParameter;
                if (null != this.ruleNoSkillCountParameter) { this.ruleNoSkillCountParameter.Value = this.ruleNoSkillCount; }
            }

        }

    }

    /**
     * ガード状態を初期化.
     */
    private void ResetGurd(int maxLife)
    {
        // 物理バリア残耐久値
        this.barrierLife = maxLife;

        //物理バリア状態
        this.isBarrier = true;

        // ガードオフ状態の場合の経過時間を初期化
        this.nonBarrierTime = 0f;

        // 初期ガード状態
        this.gurdStatus = GurdStatus.Green;
        // 残り６割で憤怒モード移行
        this.yellowGurdTime = Mathf.FloorToInt(this.barrierMaxLife * 0.6f);
        // 残り２割で激怒モード移行
        this.redGurdTime = Mathf.FloorToInt(this.barrierMaxLife * 0.2f);

        StopEffect(this.gurdEffect);
        this.gurdEffect = this.PlayEffect(1950, "Root", Vector3.zero);
    }

    /**
     * 更新.
     */
    protected override void Update()
    {
        // The base Update runs before the barrier timer, so anything it does this frame still sees
        // the current barrier state.
        base.Update();

        // ガードオフ状態の場合
        if(!this.isBarrier)
        {
            // DeltaTime3D is used so barrier downtime follows the game's 3D time rather than
            // Unity's raw frame time.
            var deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
            this.nonBarrierTime += deltaTime;

            // Example: with nonBarrierMaxTime 3, the barrier comes back on the first frame where
            // more than 3 seconds have piled up, with full barrierMaxLife.
            if(this.nonBarrierMaxTime < this.nonBarrierTime)
            {
                this.ResetGurd(this.barrierMaxLife);
            }
        }

        // Late binding path: when Start found no AI controller, this repeats its lookup and, once
        // it succeeds, also drops any caught characters and puts the boss back to visible,
        // hittable and idle.
        if(null == this.aiRuntimeController)
        {
            if(null != controller as EnemyAIController)
            {
                this.aiRuntimeController = (controller as EnemyAIController).aiRuntimeController;
                if (null != this.aiRuntimeController)
                {
                    this.isValidPopParameter = this.aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
                    if (null != this.isValidPopParameter) { this.isValidPopParameter.Value = false; }
                    this.isValidRuleParameter = this.aiRuntimeController.controller.GetParameter("IsValidRule") as AISystem.BoolParameter;
                    if (null != this.isValidRuleParameter) { this.isValidRuleParameter.Value = false; }
                    this.ruleNoSkillCountParameter = this.aiRuntimeController.controller.GetParameter("RuleNoSkillCount") as AISystem.IntParameter;
                    if (null != this.ruleNoSkillCountParameter) { this.ruleNoSkillCountParameter.Value = this.ruleNoSkillCount; }
                    // These four calls run once, on the frame the controller is first found,
                    // because aiRuntimeController is non-null afterwards.
                    this.ReleaseAllCatchCharacter(isLast: false);
                    this.SetShowRender(true);
                    this.SetHitMode(true);
                    this.Idle(false);
                }
            }
            
        }

        // ルール効果時間
        this.timeFromPreviosRule += Singleton<TimeManager>.I.DeltaTime3D;
        // IsValidRule is compared against the 30 second summon wait, so a new rule is allowed only
        // 30 seconds after the last ApplyRule.
        if(this.timeFromPreviosRule > WaitPopMonsterTime)
        {
            if(null != this.isValidRuleParameter)
            {
                if (!this.isValidRuleParameter.Value) { this.isValidRuleParameter.Value = true; }
            }
        }
        // The rule timer is never reset here, so this check stays true after 15 seconds;
        // isPlayerRuleApply makes sure RemoveRuleForceAllPlayer runs only once per applied rule.
        if(this.timeFromPreviosRule > this.releaseRuleTime)
        {
            if (this.isPlayerRuleApply)
            {
                Singleton<InGameManager>.I.RemoveRuleForceAllPlayer();
                this.isPlayerRuleApply = false;
            }
            
        }

        // キャラクターをキャッチ位置に引き寄せる
        if(this.isAttracted)
        {
            // Pulling only happens between CreateCatchPos, which turns isAttracted on, and
            // DeleteCatchPos, which turns it off.
            foreach(var chara in Singleton<CharacterManager>.I.GetFriends())
            {
                if(!chara.gameObject.activeInHierarchy ||
                    chara.IsDead() ||
                    !chara.characterController.enabled)
                {
                    // 非アクティブ中・死亡中・アタッチされていない
                    continue;
                }

                // Catch points are matched to characters by name, so a character that had no
                // friend entry when CreateCatchPos ran is not pulled.
                var catchPos = this.catchPosList.Find(cp => cp.charaName == chara.name);
                if(null == catchPos) { continue; }

                // The offset from the catch point is flattened to the ground plane and normalized,
                // so the pull is horizontal and its speed does not depend on distance.
                var dir = chara.myTransform.position - catchPos.pos;
                dir.y = 0f;
                dir.Normalize();

                // Negating the offset moves the character toward its catch point at 2 units per
                // second; SimpleMove also applies gravity.
                chara.characterController.SimpleMove(-dir * 2f);

            }
        }

        // Both helpers run every frame after the barrier timer and the pull, so effect colour and
        // summon flags match the state set above.
        this.UpdateGurdEffect();
        this.UpdatePopMonster();
    }

    /**
     * ガードエフェクトを更新.
     */
    private void UpdateGurdEffect()
    {
        // ガードオフならなにもしない
        if (!this.isBarrier)
        {
            // While the barrier is off there is no guard effect to recolour; ResetGurd plays the
            // green one again when the barrier returns.
            return;
        }

        // 通常モード
        if (this.barrierLife > this.yellowGurdTime && 
            this.gurdStatus == GurdStatus.WaitForGurd
        )
        {
            // Each branch also needs a specific current status, so a colour change happens once
            // per threshold crossing and not every frame.
            this.gurdStatus = GurdStatus.Green;

            StopEffect(this.gurdEffect);
            this.gurdEffect = this.PlayEffect(1950, "Root", Vector3.zero);
        }
        // 憤怒モード
        else if(this.barrierLife <= this.yellowGurdTime && this.gurdStatus == GurdStatus.Green)
        {
            // Example: with barrierMaxLife 5 the Yellow threshold is floor(3.0) = 3, so the effect
            // switches once barrierLife reaches 3.
            this.gurdStatus = GurdStatus.Yellow;

            StopEffect(this.gurdEffect);
            this.gurdEffect = this.PlayEffect(1951, "Root", Vector3.zero);
        }
        // 激怒モード
        else if (this.barrierLife <= this.redGurdTime && this.gurdStatus == GurdStatus.Yellow)
        {
            // Example: with barrierMaxLife 5 the Red threshold is floor(1.0) = 1; with 10 the
            // thresholds are 6 and 2.
            this.gurdStatus = GurdStatus.Red;

            StopEffect(this.gurdEffect);
            this.gurdEffect = this.PlayEffect(1952, "Root", Vector3.zero);
        }
    }

    /**
     * 召喚モンスターを更新
     */
    private void UpdatePopMonster()
    {
        // 召喚モンスター情報が無い
        if(this.popMonsterData == null)
        {
            // No summon entry was found in Start, so neither the timer nor the AI flags are
            // touched.
            return;
        }

        // 現在の召喚モンスターの数を取得
        var enemies = Singleton<CharacterManager>.I.GetEnemies().FindAll( 
            o => o.stageEnemyData.data.group == this.popMonsterData.data.group &&
            o.stageEnemyData.data.val1 == this.popMonsterData.data.val1 &&
            o.stageEnemyData.data.appear == this.popMonsterData.data.appear
        );

        // 召喚までのクールタイム
        if(null != this.isValidPopParameter)
        {
            // While the timer counts down, IsValidPop is off. Once it reaches 0, the next
            // frame turns the flag on. The flag stays on until the limit check below or other AI
            // code clears it.
            if(0 < this.popMonsterTimer)
            {
                // While the 30 second cooldown set by PopEnemy runs, the flag is forced off every
                // frame; when the timer drops to 0 or below it is clamped to 0.
                this.isValidPopParameter.Value = false;
                this.popMonsterTimer -= Singleton<TimeManager>.I.DeltaTime3D;
                if(0 >= this.popMonsterTimer)
                {
                    this.popMonsterTimer = 0;
                }
            }
            else
            {
                // After the cooldown this turns the flag on again each frame, and the limit check
                // below can still clear it in the same frame.
                this.isValidPopParameter.Value = true;
            }
        }

        // モンスター召喚数リミット
        if (null != this.isValidPopParameter)
        {
            // A new pair must fit under popLimit with the live summons. Example: popLimit 2 with
            // no summons gives 0 + 2 > 2, false, so popping is allowed; with one summon alive, 1 +
            // 2 > 2 blocks it.
            if ((enemies.Count + popNum) > this.popLimit)
            {
                this.isValidPopParameter.Value = false;
            }
        }

        if(null != this.ruleNoSkillCountParameter)
        {
            // Pushes the count that NoSkillCountIncl raises to the AI every frame, so the AI
            // always sees the latest value.
            this.ruleNoSkillCountParameter.Value = this.ruleNoSkillCount;
        }
    }

    /**
     * ダメージ処理.
     */
    public override int Damage(DamageData damage)
    {
        // The current state is captured before any damage handling so the skill check below sees
        // the action the boss is in right now.
        CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;

        // ガードがオンならダメージ無効化
        if (this.isBarrier)
        {
            // キャラからのアタックかを判定
            var attChara = damage.Attacker as Character;
            // Only hits from Character attackers are guarded; any other attacker's damage passes
            // to the base unchanged even while the barrier is on.
            if (null != attChara)
            {
                // プレイヤーの最後のアタック かつ ガードオフじゃない
                if (this.barrierLife <= 1 && (this.IsOriginal || this.IsStandalone))
                {
                    // 歯を食いしばった次のアクションの場合
                    if (stateAction != null && stateAction.SkillId == GetEnemySkillId(6))
                    {
                        // 高速回避モーシュンに変更
                        CharacterStateAction action = new CharacterStateAction(this);
                        // On the final barrier hit during enemy skill 6, the boss switches to this
                        // action and the hit is dropped, returning 0 without reaching the base
                        // Damage.
                        action.SetupSkillPath("act_12022008");
                        this.StateContext.SetState(action);
                        // Because the base is skipped here, EvaluateDamageData does not run for
                        // this hit, so barrierLife is not spent.
                        return 0;
                    }
                    // シールドブレイク
                    damage.IsShieldBreak = true;
                }
                else
                {
                    // 攻撃のみガードを行う
                    damage.DamageValue = 0;
                    // A guarded hit still reaches the base with zero damage and IsGuard set, so it
                    // can still count against barrierLife in EvaluateDamageData.
                    damage.ElementDamageValue = 0;
                    damage.IsGuard = true;
                }
            }
        }
        return base.Damage(damage);
    }

    /**
     * ダメージ評価.
     */
    protected override int EvaluateDamageData(DamageData damage)
    {
        // Spends one barrier point per evaluated hit and never goes below 0. Example: 1 becomes 0,
        // and 0 stays 0.
        this.barrierLife = this.barrierLife - 1 > 0 ? this.barrierLife - 1 : 0;

        // ガードブレイクかどうか
        if (damage.IsShieldBreak)
        {
            // ガードブレイク時のエフェクトをセット
            damage.shieldBreakEffectId = 1869;

            // A shield break turns the barrier off and restarts the downtime timer that Update
            // uses to call ResetGurd.
            this.isBarrier = false;
            this.nonBarrierTime = 0;

            StopEffect(this.gurdEffect);
            // Clearing the reference means the next ResetGurd has no guard effect left to stop
            // before it plays a new one.
            this.gurdEffect = null;
        }

        return base.EvaluateDamageData(damage);
    }

    /**
     *  早く倒したときのガードブレイク処理.
     */
    public void BreakGuard(int efId)
    {
        // Turns the barrier off without spending barrierLife; Update brings it back after
        // nonBarrierMaxTime, just as it does after a shield break.
        this.isBarrier = false;
        this.nonBarrierTime = 0;

        // エフェクト再生
        this.PlayEffect(efId, this.name, Vector3.zero);

        // ガードのエフェクトを消す
        StopEffect(this.gurdEffect);
    }

    /**
     * アクション終了時.
     */
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        // Resets the count and removes catch points and roulette effects every time an action
        // ends, so none carry over to the next action.
        this.popMonsterDamageCount = 0;

        this.DeleteCatchPos();
        this.DeleteRouletteEffect();

        // The base runs last, after this boss's own action state has been cleared.
        base.OnActionEnd(skill);
    }

    /**
     * カードを引くエフェクトを破棄
     */
    private void DeleteRouletteEffect()
    {
        // Stops every roulette effect that DrowRoulette created, then empties the list so each
        // effect is stopped only once.
        foreach(var eff in this.rouletteEffectList)
        {
            StopEffect(eff);
        }

        this.rouletteEffectList.Clear();
    }

    /**
     * 召喚モンスターの数を設定
     */
    public void SetPopMonsterDamageCount(int count)
    {
        // The count also becomes the barrier's remaining life; ResetGurd then turns the barrier on
        // with that life, while the Yellow and Red thresholds stay based on barrierMaxLife.
        this.popMonsterDamageCount = count;
        this.barrierLife = count;

        this.ResetGurd(this.barrierLife);
    }

    /**
     * モンスターの同時存在数を制限.
     */
    public void SetLimitPop(int limit)
    {
        // The new limit takes effect on the next UpdatePopMonster check against the live summon
        // count.
        this.popLimit = limit;
    }

    /**
     * ルールを適用する.
     */
    public void ApplyRule(object[] args)
    {
        // Once the game manager is gone the rule is not applied, and the timers and flags below
        // are left as they are.
        if (!Singleton<InGameManager>.IsValid())
        {
            // ゲームが終了してるならなにもしない
            return;
        }
        // Rule hits are built from the current attack's table entry, so without an attack or with
        // an id of 0 or less nothing is applied.
        if(null == this.currentAttack)
        {
            return;
        }
        if(this.currentAttack.attackId <= 0)
        {
            return;
        }

        // args[0] has to be a boxed int or the cast throws.
        int ruleNo = (int)args[0];

        if(null == this.ruleApplyCharas)
        {
            // Normally the list comes from the DrowRoulette that came before, so rules reach the
            // players the roulette was shown over.
            this.ruleApplyCharas = this.GetPlayersInsideSensorArea();
        }

        var atkData = AttackTable.Datas[this.currentAttack.attackId];
        var rate = 1.0f;

        // ルールを付与する
        foreach(var chara in this.ruleApplyCharas)
        {
            // Each rule is given as a box attack collision at rate 1.0 from the current attack,
            // and the target handles it through BeHurt.
            AttackCollision atkCol = AttackCollision.CreateAttackBoxCollision(this, chara.gameObject, atkData, 0, Vector3.zero, Vector3.zero, string.Empty, rate);
            chara.BeHurt(chara.gameObject, atkCol);
        }

        // Restarts the rule timer that Update uses to remove the rule after 15 seconds and to
        // allow the next one after 30.
        this.timeFromPreviosRule = 0f;
        this.isPlayerRuleApply = true;

        if(null != this.isValidRuleParameter)
        {
            // Turned off right away so the AI cannot apply another rule before the 30 second wait
            // in Update passes.
            this.isValidRuleParameter.Value = false;
        }

        //  カードを引くエフェクトを破棄
        this.DeleteRouletteEffect();
    }

    /**
     *  カードを引くエフェクトを派生する.
     */
    public void DrowRoulette(int effId)
    {
        // An id of 0 or less draws nothing and keeps the previous target list.
        if(effId <= 0)
        {
            return;
        }

        // The players found here are kept as the targets for the next ApplyRule.
        this.ruleApplyCharas = this.GetPlayersInsideSensorArea();

        // ルールを選択するエフェクトを付与
        foreach(var chara in this.ruleApplyCharas)
        {
            // Each effect is attached to the character's status transform and kept there without
            // following its rotation, so it moves with the character.
            Transform parent = chara.statusTransform;
            EffectController eff = Singleton<EffectManager>.I.Create(effId, parent);
            if (eff != null)
            {
                eff.Parent = parent;
                eff.LocalPosition = Vector3.zero;
                eff.LocalScale = Vector3.one;
                eff.isDependRotation = false;

                // Recorded so DeleteRouletteEffect can stop it when the rule is applied or the
                // action ends.
                this.rouletteEffectList.Add(eff);
            }
        }
    }

    /**
     *  スキル使用猶予を消費してスキル使用不可残り時間を+1する.
     */
    public void NoSkillCountIncl()
    {
        // The new value reaches the AI on the next frame through UpdatePopMonster.
        this.ruleNoSkillCount++;
    }

    /**
     * プレイヤーのみを取得.
     */
    private List<Character> GetPlayersInsideSensorArea()
    {
        // With no sensor area this returns an empty list, so roulette and rules then reach no one.
        if (this.SensorArea == null)
		{
            // センサー範囲が無い
            return new List<Character>();
        }

        var charas = base.GetCharactersInsideSensorArea();

        var retCharas = new List<Character>();
        foreach(var chara in charas)
        {
            // Keeps every character that is not an enemy.
            if(!chara.IsEnemy()) { retCharas.Add(chara); }
        }

        return retCharas;
    }

    /**
     * 分裂か合体.
     */
    public void Warp(int type)
    {
        // A type of 0 picks the first start animation and any other value picks the second; both
        // end with the same animation.
        MonsterStateWarp state = new MonsterStateWarp(this);
        state.startAnimationName = (type == 0)? "anm_12022005" : "anm_12022006";
        state.endAnimationName = "anm_12022007";
        state.moveTime = 2f;
        // Speed is twice the move time, so a 2 second move gives a speed of 4.
        state.moveSpeed = state.moveTime * 2f;
        state.stepMove = true;
        // A random heading about the vertical axis; y is set to 0 so the step stays on the ground
        // plane.
        state.moveDirection = (Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward);
        state.moveDirection.y = 0f;

        // The warp state replaces the current state before the back effect is played.
        StateContext.SetState(state);

        // 分離時、背中のエフェクトを再生
        this.PlayEffect(1866, this.name, Vector3.zero);
    }

    /**
     * モンスターを召喚する.
     */
    private void PopEnemy(object[] args)
    {
        // args[0] and args[1] name the two anchor transforms, one for each of the two summons.
        string firstNodeName = (string)args[0];
        string secondNodeName = (string)args[1];

        Transform[] anchors = new Transform[2];
        anchors[0] = SearchTransform(firstNodeName);
        anchors[1] = SearchTransform(secondNodeName);

        if (null == anchors[0] || null == anchors[1])
        {
            return;
        }

        if (this.popMonsterData == null)
        {
            return;
        }

        var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        var isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();

        // In co-op only the room owner spawns, and the positions are then broadcast below.
        if (isCoop && !isRoomOwner)
        {
            return;
        }

        // ウェーブデータ取得
        var wave = ((InGameManager.Enemy)this.baseData).data;
        if (wave == null)
        {
            return;
        }

        // 配置位置取得
        EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(wave.spawnId);
        if (null == spawnPoint)
        {
            return;
        }

        // The dictionary always holds a single key, the summon's spawnId, in the form SpawnEnemies
        // expects.
        var spawnEnemiesDicOne = new Dictionary<int, List<InGameManager.Enemy>>();
        if(!spawnEnemiesDicOne.ContainsKey(this.popMonsterData.data.spawnId))
        {
            spawnEnemiesDicOne.Add(this.popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
        }

        for(int i = 0; i < popNum; i++)
        {
            // Each copy gets a new Enemy built from the summon's param and data, with item drops
            // turned off.
            InGameManager.Enemy enemyData = new InGameManager.Enemy(this.popMonsterData.param, this.popMonsterData.data);
            enemyData.isItemDroped = true; // アイテムはドロップさせない
            spawnEnemiesDicOne[enemyData.data.spawnId].Add(enemyData);
        }

        foreach( var spawnEnemies in spawnEnemiesDicOne)
        {
            int[] instanceIdArray = Singleton<StageManager>.I.SpawnEnemies(spawnEnemies, false);
            // A null result skips this group, and popMonsterTimer is still set at the end.
            if (null == instanceIdArray) { continue; }
            // Each spawned monster is paired with the transform at its index. The first instance
            // goes to anchors[0] and the second to anchors[1]; any extra instance keeps its
            // spawner position.
            var instanceIdAndIndexArray = instanceIdArray.Select((int v, int i) => new WithIndex<int, int>(v, i));
            foreach (var spawned in instanceIdAndIndexArray)
            {
                var monster = Singleton<StageManager>.I.GetStageObject(spawned.v) as Monster;

                if (null == monster)
                {
                    // 生成に失敗
                    continue;
                }

                // ターゲット設定
                if (null != TargetObject)
                {
                    // Each summon gets the boss's current target with zero hate added, so it
                    // starts on the same target.
                    monster.AddHate(TargetObject, 0.0f, 1.0f);
                }

                // Only the first two instances are moved to anchors; any more keep the position
                // SpawnEnemies gave them.
                if (anchors.Length <= spawned.i) { continue; }

                // 座標は指定されたTransformの位置
                Vector3 spawnPos = anchors[spawned.i].position;

                // Ray飛ばしてStageを当たり判定にする
                // Layerビット対象レイヤ取得（通常のStage）
                int lMask = 0;
                // Masking the layer index with 31 keeps the shift within the 32 bits of an int.
                lMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
                lMask |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
                lMask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
                lMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
                lMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
                lMask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);

                //| ボスから召喚モンスターへのレイを判定
                Vector3 rayDirection = spawnPos - this.myTransform.position;
                // Casts from the boss to the anchor so a summon is never placed behind stage
                // geometry.
                var bossToSpawnRay = new Ray(this.myTransform.position, rayDirection);
                RaycastHit hitInfo = new RaycastHit();

                // 間にStageと当たり判定があった場合
                if (Physics.Raycast(bossToSpawnRay, out hitInfo, rayDirection.magnitude, lMask))
                {
                    //| 当たり判定のところより手前の座標をスポーン場所に設定し直す
                    var hitPos = hitInfo.point + (rayDirection * -1).normalized * (monster.characterController.radius * 4.0f);
                    // Backs off four controller radii from the hit point toward the boss and keeps
                    // the result at y 0 or above.
                    if (0f > hitPos.y)
                    {
                        hitPos.y = 0f;
                    }
                    spawnPos = hitPos;
                }

                // レイヤー情報取得
                int layerMask = 0;
                layerMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
                layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);

                // The ground and wall checks only use the Stage and StageCharaHit layers.
                var ray = new Ray(spawnPos, Vector3.down); // Ray飛ばしてStageを当たり判定にする

                // Rayを下向きに照射して、Stageと当たり判定がない場合
                if (!Physics.Raycast(ray, float.PositiveInfinity, layerMask))
                {
                    //| ボスの座標を設定し直す
                    spawnPos = myTransform.position;
                }
                else if(!Physics.Raycast(new Ray(spawnPos, Vector3.forward), float.PositiveInfinity, layerMask) ||
                        !Physics.Raycast(new Ray(spawnPos, Vector3.back), float.PositiveInfinity, layerMask) ||
                        !Physics.Raycast(new Ray(spawnPos, Vector3.right), float.PositiveInfinity, layerMask) ||
                        !Physics.Raycast(new Ray(spawnPos, Vector3.left), float.PositiveInfinity, layerMask)
                )
                {
                    //| ボスの座標を設定し直す
                    spawnPos = myTransform.position;
                }

                // The summon takes the boss's facing as well as the final position.
                monster.myTransform.position = spawnPos;
                monster.myTransform.rotation = myTransform.rotation;

                // Online
                if (isCoop)
                {
                    // Coop position
                    var coopPos = new Coop_Model_Position();
                    coopPos.position = monster.myTransform.position;
                    coopPos.direction = monster.myTransform.rotation.eulerAngles.y;
                    coopPos.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(monster);
                    // Sends the final position so other clients place the summon in the same spot.
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coopPos, true, null);
                }
            }
        }

        // Only reached after the early checks pass; it starts the 30 second cooldown during which
        // UpdatePopMonster keeps IsValidPop off.
        this.popMonsterTimer = WaitPopMonsterTime;
    }

    /**
     * キャッチ位置を作成.
     */
    public void CreateCatchPos(int effectId)
    {
        // モンスター以外のキャラを検索
        var friends = Singleton<CharacterManager>.I.SearchValidFriends();
        foreach(var chara in friends)
        {
            var catchPos = new CatchPos();
            catchPos.pos = chara.myTransform.position;
            // One catch point and effect for each valid friend, at that friend's current position;
            // new points are added to any that already exist.
            catchPos.efc = Singleton<EffectManager>.I.Create(effectId, catchPos.pos, Quaternion.identity);
            catchPos.charaName = chara.name;

            this.catchPosList.Add(catchPos);
        }

        // Pulling in Update is only turned on when at least one catch point was made.
        if(0 < this.catchPosList.Count)
        {
            this.isAttracted = true;
        }
    }

    /**
     * キャッチ位置を削除.
     */
    public void DeleteCatchPos()
    {
        foreach(var catchPos in this.catchPosList)
        {
            if(null == catchPos) { continue; }
            // Effects are destroyed here and the list is cleared after the loop, so no point
            // outlives this call.
            if (null != catchPos.efc)
            {
                // エフェクトを破棄
                Singleton<EffectManager>.I.Destroy(catchPos.efc, true);
            }
        }

        this.catchPosList.Clear();
        this.isAttracted = false;
    }

    /**
     * キャッチ位置にいるキャラクターをキャッチ.
     */
    public void CatchChara(object[] args)
    {
        // Characters caught before are always released first, so each call starts with no catches
        // held.
        this.ReleaseAllCatchCharacter(isLast: false);

        if (this.catchPosList.Count <= 0) { return; }

        // args[0] is the catch radius and args[1] names the node the caught characters are
        // attached to.
        float radius = (float)args[0];
        string nodeName = (string)args[1];
        Transform nodeTransform = SearchTransform(nodeName);
        if(null == nodeTransform) { return; }
        
        this.SetCatchTransform(nodeTransform);

        //| 範囲から検索
        var charas = Singleton<CharacterManager>.I.SearchValidFriends();

        foreach (var chara in charas)
        {
            // Only locally controlled characters are caught, so each client catches its own
            // player.
            if (!(chara.IsOriginal || chara.IsStandalone)) 
            {
                // プレイヤー以外はとっつかない
                continue;
            }
            // A character already in a predation state is left alone.
            if (chara.StateContext.CurrentState is CharacterStatePredation)
            {
                // 捕食中は何もしない
                continue;
            }

            foreach(var catchPos in this.catchPosList)
            {
                // キャッチエフェクトを表示させる位置から指定範囲内
                if((chara.GetCenterPosition() - catchPos.pos).sqrMagnitude < (radius * radius))
                {
                    // キャッチできるかを実行
                    if(this.CatchCharacter(chara))
                    {
                        // Once a character is caught, its other catch points are not checked.
                        break;
                    }
                }
            }
        }
    }

    /**
     * キャッチしているキャラにダメージを与える.
     */
    public void CatchDamage(int attackId)
    {
        Character[] chara = this.GetCatchCharacters();
        if (chara == null)
        {
            //| キャッチキャラクターはいなかったようだ。
            return;
        }
        // Builds one collision at rate 0.1 for the given attack id and uses it for every caught
        // character.
        AttackCollision atkCol = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, this.currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
        foreach (var character in chara)
        {
            // Each hit targets the caught character's weak point transform as seen from this boss.
            character.BeHurt(character.GetWeakPointTransform(this).gameObject, atkCol);
        }
    }

    /**
     * キャッチ解除.
     */
    public void ReleaseCatch()
    {
        // Catch points go first so pulling stops before the characters are released with isLast
        // set.
        this.DeleteCatchPos();
        this.ReleaseAllCatchCharacter(isLast: true);
    }

    /**
     * アクション終了.
     */
    protected override void OnActionEndRelease(ActionSkillTable.Data skill)
    {
        // When the release skill, enemy skill 8, ends and no action is running, the base release
        // is skipped.
        if (skill != null && !this.IsActingAction() && this.GetEnemySkillId(8) == skill.skillId)
        {
            // 解放スキル発動時は解放しない
            return;
        }
        base.OnActionEndRelease(skill);
    }

    /**
     * キャッチ可能か.
     */
    protected override bool IsValidCatchCharacter(Character target)
    {
        // Every target is accepted; the player and predation filters live in CatchChara.
        return true;
    }

    /**
     * 攻撃弾生成.
     */
    public void DropBullet(object[] args)
    {
        // args holds the hit index, speed and bullet id, in that order, with the exact boxed types
        // cast here.
        int hitIndex = (int)args[0];
        float speed = (float)args[1];
        int bulletId = (int)args[2];
        // With no target the bullet starts 2 units in front of the boss; with one it starts at the
        // target; either way it is then raised 5 units.
        Vector3 pos = myTransform.position + myTransform.rotation * (Vector3.forward * 2);

        // ターゲットがいるので、上から降る。
        if (TargetObject != null)
        {
            pos = TargetObject.myTransform.position;
        }

        pos += Vector3.up * 5;

        // The bullet collision is tagged with the current action's skill id, or -1 when the boss
        // is not in an action state.
        int skillId = -1;
        if (this.StateContext != null && this.StateContext.CurrentState != null)
        {
            CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
            if (stateAction != null)
            {
                skillId = stateAction.SkillId;
            }
        }

        int damage = this.GetAttackValue(currentAttack.hitDatas[hitIndex]);
        // Aimed straight down so it falls onto the chosen point, with damage computed from the
        // chosen hit data.
        BulletController bullet = this.Shoot(currentAttack.hitDatas[hitIndex], bulletId, speed, pos, Util.LookRotation(Vector3.down),
            damage, this.Hit, this.myTransform, false);
        if (bullet.attackCollision != null)
        {
            bullet.attackCollision.skillId = skillId;
        }
    }
}

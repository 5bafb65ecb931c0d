/*
 * Holds a player character's combat state and its setup and teardown for character changes. The
 * state covers movement speeds, shield and guard fields, passive-skill condition lists,
 * per-element and per-skill-category attack bonus arrays, and kill-buff parameters. Awake finds
 * bones and renderers by name, installs the idle state and resets stats, and OnDestroy releases
 * the effect controllers. Element bonuses are summed into arrays index by index through the Add
 * methods and read back through the Get methods; the normal and action-skill rate getters also add
 * the kill buff's matching array. On a character change the leaving player runs
 * OnBeforeCharaChangeReturn and then OnCompleteCharaChangeReturn, and the arriving one runs
 * OnCompleteCharaChangeApper to take over user control, camera and leadership.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Character
{
    // 歩行速度
    private const float DefaultWalkSpeed = 2.5f;

    // 走行速度
    private const float DefaultRunSpeed = 3.5f;

    // 無敵時間
    public const float DeadChangeNoDamageTime = 2f;

    // HPの自然回復間隔.
    private const float TIME_REGENERATION = 5.0f;

    // モーションの種類(パペット時のエフェクト切り替えに使用).
    public int motionType = 0;

    // 自分を追うカメラ.
    public FieldCamera MainCamera;

    // スタイル機能でのモーション切り替えに使用.
    public CardModel.Param.JobStyleScene jobStyleScene;

    // 右手に武器をアタッチする基準.
    private Transform attachHandR;

    // 左手に武器をアタッチする基準.
    private Transform attachHandL;

    // 右足.
    private Transform footR;

    // 左足.
    private Transform footL;

    // オプション基準.
    private Transform optionNode;

    // 移動速度.
    private float baseWalkSpeed = 2.5f;
    /// <summary>
    /// Awake sets both base speeds again from DefaultWalkSpeed and DefaultRunSpeed, so these
    /// initializers only hold until Awake runs.
    /// </summary>
    private float baseRunSpeed = 3.5f;

    // ------------------------------
    // 基本情報.
    // ------------------------------
    private bool isSkillUsable;              // スキルが使用可能か.

    // キャラチェンジ等で参加する条件を満たすまで非参加.
    public bool IsEventHelper;

    // イベント用のボス登場用インクリメントフラグ.
    public bool IsEventHelperAppearBoss;

    /// <summary>
    /// InitWeaponActionSkill takes its own unit argument, which hides this field inside that
    /// method.
    /// </summary>
    public UnitModel.Param unit;

    // コントローラー関係

    //  パペット前のコントローラ
    public ControllerBase prevPlayerController;

    // パペット時のエフェクト
    private EffectController puppetEffectCtrl;

    private int puppetRingleaderObjectId = (-1);

    // =======================================
    // シールド関係.
    // =======================================

    // シールドの回復率.
    public XorFloat ShieldRecoverRate;

    // シールドのブレイク時間の最大値.
    public static readonly XorFloat ShieldBreakTimeMax = 0f;

    // シールドのエフェクト関係の定義値.
    private Color m_ShieldEffectDefaultColor = Color.white;

    private float m_ShieldEffectDefaultAlphaPower = 1.571429f;

    // エフェクトコントローラー（持続系）.
    private EffectController m_ShieldEffect;
    private EffectController m_JustGurdEffect;
    private EffectController m_ChatchGurdEffect;
    private float shieldHitEffectTimerMax = 0.33f;
    private bool isShielding = false;
    private float shieldGenerateEffectTimer = 0.0f;
    private float shieldHitEffectTimer = 0.0f;

    public bool isJustGurdJudging; //ジャストガード中かどうか
    private float justGurdTimer; //ジャストガード中の経過時間
    private int gurdNum; //連続ガード回数

    public int rollingActionId = 0;

    // 詠唱スキル用エフェクトコントローラー.
    private EffectController m_ChargeEffect;
    private int chargeMode = -1;

    // 回避スキルリスト

    private static readonly int[] justDodgeSkillIds = new int[9] { 0, 10191, 0, 0, 0, 0, 0, 70190, 0 };

    // -----------------------------------
    // EM521用
    // -----------------------------------
    // 一定確率で切断
    public bool HasPatience { get; private set; }

    // 確率切断でかけ直し時に使われるかけ直し確率
    private float patienceRate = 100.0f;

    // 我慢状態で切断されるためのHP設定
    public XorInt PatienceHp { get; private set; }

    public bool HasInstantDeath { get; private set; }

    public float InstantDeathRate { get; private set; }

    // SP軽減率(集計値).
    public float SpCostReductionRate { get; private set; }

    // SP減少条件のパッシブ(EnoughSP/PinchSP)リスト.
    private List<PassiveSkillCondition> hpEnoughConditions = new List<PassiveSkillCondition>();
    private List<PassiveSkillCondition> hpPinchConditions = new List<PassiveSkillCondition>();

    private List<PassiveSkillMultiCondition> multiHpEnoughConditions = new List<PassiveSkillMultiCondition>();

    private List<PassiveSkillMultiCondition> multiHpPinchConditions = new List<PassiveSkillMultiCondition>();

    private List<PassiveSkillMultiSpCondition> multiSpEnoughConditions = new List<PassiveSkillMultiSpCondition>();

    private List<PassiveSkillMultiSpCondition> multiSpPinchConditions = new List<PassiveSkillMultiSpCondition>();

    private List<PassiveSkillKillGain> multiKillGainConditions = new List<PassiveSkillKillGain>();
    private List<StatusAilmentCondition> statusAilmentCondtions = new List<StatusAilmentCondition>();
    private List<StatusAilmentConditionDown> statusAilmentCondtionsDown = new List<StatusAilmentConditionDown>();

    // チャージアップ情報のリスト.
    private List<PassiveSkill.ChargeUpInfo> chargeUpInfoArray = new List<PassiveSkill.ChargeUpInfo>();

    private List<PassiveSkill.HpSpRatioUpParam> hpSpRatioUpConditions = new List<PassiveSkill.HpSpRatioUpParam>();

    public XorFloat ShieldBreakTime { get; private set; }

    private XorFloat ShieldValueFloat { get; set; }

    /// <summary>
    /// Shield amount as an integer over the float store ShieldValueFloat. Both the getter and the
    /// setter go through an int cast, so values written here are whole numbers. Code that writes
    /// ShieldValueFloat directly may store a fraction, and this getter does not return it.
    /// </summary>
    public XorInt ShieldValue
    {
        get { return (int)ShieldValueFloat; }
        set { ShieldValueFloat = (int)value; }
    }

    public XorInt ShieldValueMax { get; private set; }

    public bool IsShieldBreak { get; private set; }

    /// <summary>
    /// True only when the global player info has lancerImproveOpen and ShieldValueMax is above
    /// zero. For example, ShieldValueMax of 0 gives false even when the flag is open. The
    /// &amp;&amp; short-circuits, so ShieldValueMax is not read when the flag is off.
    /// </summary>
    public bool LancerImproveEnable
    {

        get
        {
            return
                Singleton<GlobalDataManager>.I.m_Player.info.lancerImproveOpen
                &&
                ((int)ShieldValueMax > 0);
        }
    }

    private PassiveSkill.PenetrateType m_penetrateType;

    // ---------------
    // キルバフ対応用
    // ---------------
    private void InitKillBuff()
    {

        // An existing KillBuffParam is reused and only re-initialised; a new one is created only
        // when the reference is null. The kill-aware element getters check OnKillBuff for null, so
        // they add nothing until this has run.
        if (OnKillBuff == null)
            OnKillBuff = new KillBuffParam();
        OnKillBuff.Init();
        hasKillBuff = false;
    }

    public Transform AttachHandR { get { return attachHandR; } }

    public Transform AttachHandL { get { return attachHandL; } }

    /// <summary>
    /// Awake sets this to -1; the character-change methods pass it to GetUISlotNo to find the
    /// matching playerInfos entry.
    /// </summary>
    public int PlayerSlotNo { get; set; }

    public bool IsFirstAttack { get; set; }

    public bool IsHelper { get; set; }

    public bool IsEnemyPuppet { get; set; }

    public XorInt Sp { get; set; }

    public XorInt MaxSp { get; set; }

    private int sprUp { get; set; }

    private int sprMaxUp { get; set; }

    public int ComboNum { get; private set; }

    public bool IsReturning { get; set; }

    public bool IsAppearing { get; set; }

    public float NonTargetingTimer { get; set; }

    public bool IsIgnoreMove { get; set; }

    // 所持パッシブスキルの一覧.
    public List<PassiveSkill> PassiveSkills { get; private set; }

    /// <summary>
    /// Percentage rates and flat values for the same stats are kept in separate fields, and all of
    /// them start at zero.
    /// </summary>
    private float spConditionRate = 0.0f;
    private float spLeaderSkillRate = 0.0f;
    private float hpUpRate = 0.0f;
    private float spUpRate = 0.0f;
    private float atkUpRate = 0.0f;
    private float defUpRate = 0.0f;
    private float hitUpRate = 0.0f;

    private float hpUpValue = 0.0f;
    private float spUpValue = 0.0f;
    private float atkUpValue = 0.0f;
    private float defUpValue = 0.0f;
    private float hitUpValue = 0.0f;

    private float attackDamageUpRate;
    private float damageTakenOffRate;

    private float damageTakenOffFlyingRate;

    public float AttackDamageUpRate
    {
        get { return attackDamageUpRate; }
        private set { attackDamageUpRate = value; }
    }

    public float DamageHpAbsorptionRate { get; private set; }

    public float CounterRate { get; private set; }

    public float CounterSpRecoverValue { get; private set; }

    public float BackAttackDamageUpValue { get; private set; }
    public float BackAttackDamageUpRate { get; private set; }

    public float CounterAttackDamageUpRate { get; private set; }
    public float CounterAttackElementUpRate { get; private set; }

    public float JustTouchTimeUpRate { get; private set; }

    // 回復補正率(キルバフ分を加算).
    public override float GetHealUpRate()
    {
        // Adds killHealUpRate on top of the base rate. For example, a base of 0.2 with
        // killHealUpRate 0.1 returns 0.3.
        float healUp = base.GetHealUpRate();

        return healUp + killHealUpRate;
    }

    // バフ/デバフ用ステータス.

    public int hpRegenerationValue = 0;
    public float hpRegenerationRate = 0.0f;
    private float hpRegenerationRateTimer = 0.0f;

    private float sensorUpRate = 0.0f;
    private float sensorUpValue = 0.0f;

    private float shieldUpValue;
    private float shieldUpRate;

    private float shieldSPRUpValue;

    private int sprUpValue = 0;
    private int sprMaxUpValue = 0;
    private float spDistributeRate = 0.0f;

    public override bool IsTargetable
    {
        get
        {
            // While IsStealth() is true the getter reports false whatever value is stored. The
            // setter writes the base value without checking stealth, so a value set during stealth
            // takes effect once stealth ends.
            if (IsStealth())
                return false;
            return base.IsTargetable;
        }
        set
        {
            base.IsTargetable = value;
        }
    }

    void InitActionSkillCategoryBuff()
    {
        int i = 0;
        // Count is the number of ActionSkillCategory names, the same expression that sizes
        // actionSkillCategoryBuffArray, so every slot is filled. The array starts full of nulls,
        // so SetActionSkillCategoryBuff and the category getters would dereference null if they
        // ran before this.
        int Count = System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;
        for (; i < Count; ++i)
        {
            actionSkillCategoryBuffArray[i] = new PassiveSkill.ActionSkillCategoryBuff();
        }
    }

    void SetActionSkillCategoryBuff(PassiveSkill.ActionSkillCategoryBuff[] categoryBuffs)
    {
        // The input is added to the stored values rather than replacing them. For example, a
        // stored atkUpRate of 0.1 plus an input of 0.05 gives 0.15, and applying the same array
        // twice adds it twice. Iteration follows the input's length, so the input must be no
        // longer than the category count; a shorter input leaves the trailing categories
        // unchanged.
        for (int i = 0; i < categoryBuffs.Length; i++)
        {
            actionSkillCategoryBuffArray[i].atkUpRate += categoryBuffs[i].atkUpRate;
            actionSkillCategoryBuffArray[i].elementAtkUpRate += categoryBuffs[i].elementAtkUpRate;
        }
    }

    public float GetActionSkillCategoryAtkBuffRate(int skillId)
    {
        // A skill id missing from ActionSkillTable.Datas yields 0. A known id is read twice, once
        // by ContainsKey and once by the indexer, and its category selects the buff slot.
        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            var skillData = ActionSkillTable.Datas[skillId];
            return actionSkillCategoryBuffArray[(int)skillData.category].atkUpRate;
        }

        return 0;
    }

    public float GetActionSkillCategoryElementAtkBuffRate(int skillId)
    {
        // Uses the same lookup rule as the attack rate above, but returns the elemental part of
        // the category buff.
        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            var skillData = ActionSkillTable.Datas[skillId];
            return actionSkillCategoryBuffArray[(int)skillData.category].elementAtkUpRate;
        }

        return 0;
    }

    // 攻撃の属性を取得する.
    public Refer.ElementType GetElement(AttackTable.HitData hit, bool isActionSkill)
    {
        // The sources are checked in a fixed order and the first one that applies wins. An action
        // skill takes the hit's element. Otherwise an ElementUp status supplies the element.
        // Otherwise, with ShadowCloneFunnel active, the hit's element is used unless it is None.
        // Last comes the equipped weapon. For example, a normal attack under the funnel with
        // hit.elem None falls through to EquipWeapon.Element.
        if (isActionSkill)
        {
            return (Refer.ElementType)hit.elem;
        }

        CharacterStatusElementUp elementUpStatus = GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
        if (elementUpStatus != null)
        {
            return elementUpStatus.GetElement();
        }

        CharacterStatusShadowCloneFunnel funnelStatus = GetStatus(Refer.Status.ShadowCloneFunnel) as CharacterStatusShadowCloneFunnel;
        if (funnelStatus != null)
        {
            Refer.ElementType hitElement = (Refer.ElementType)hit.elem;
            if (hitElement != Refer.ElementType.None)
            {
                return hitElement;
            }
        }

        return EquipWeapon.Element;
    }

    // 攻撃の属性値を取得する.
    public int GetElementAttack(AttackTable.HitData hit, bool isActionSkill)
    {
        // Follows GetElement's order but has no funnel branch. A normal attack under
        // ShadowCloneFunnel can therefore take its element from the hit while its element value
        // comes from the weapon.
        if (isActionSkill)
        {
            return hit.elemAtk;
        }

        CharacterStatusElementUp elementUpStatus = GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
        if (elementUpStatus != null)
        {
            return elementUpStatus.GetElementAttack();
        }

        return EquipWeapon.ElementAttack;
    }

    [SerializeField]
    private float _actionSkillBuffRate = 0.0f;

    public float ActionSkillBuffRate
    {
        get { return _actionSkillBuffRate; }
        private set
        {
            // The AI cache is cleared before the new rate is stored. Assigning
            // _actionSkillBuffRate directly would skip this step.
            ClearCachedSkillAttackValueForAI();
            _actionSkillBuffRate = value;
        }
    }

    /// <summary>
    /// 通常攻撃ダメージ上昇レート.
    /// </summary>
    public float ActionUpRate { get; set; }

    /// <summary>
    /// アクションを起こしたさいにずっと適応する
    /// </summary>
    public float ActionUpRateToTheEnd { get; set; }

    /// <summary>
    /// スキルダメージ上昇レート.
    /// </summary>
    public float ActionSkillDamageRate { get; set; }

    public void AddElementUpRate(float[] upRateArray)
    {
        // Summed index by index into the general element rate array; the input must be no longer
        // than the number of element types.
        for (int i = 0; i < upRateArray.Length; i++)
        {
            elementUpRateArray[i] += upRateArray[i];
        }
    }

    public float GetElementUpRate(int elementType)
    {

        // Reads the raw slot with no kill-buff part. elementType is the ElementType value as an
        // int and must be below the element count.
        return elementUpRateArray[elementType];
    }

    public int GetElementUpRateValue(int attackValue, int elementType)
    {

        float elemUpValue = GetElementUpRate(elementType);

        // When the current skill is a just-dodge attack, CounterAttackElementUpRate is added to
        // the element rate. For example, attackValue 200 with a rate of 0.1 and a counter rate of
        // 0.05 passes about 30 to Util.Ftoi.
        if (IsJustDodgeAttack(GetCurrentSkillId()))
        {
            elemUpValue += CounterAttackElementUpRate;
        }

        return Util.Ftoi(attackValue * elemUpValue);
    }

    public void AddElementUpFixed(int[] upFixedArray)
    {
        // Flat bonuses are summed per element in the same way as the rates.
        for (int i = 0; i < upFixedArray.Length; i++)
        {
            elementUpFixedArray[i] += upFixedArray[i];
        }
    }

    public int GetElementUpFixed(int elementType)
    {
        return elementUpFixedArray[elementType];
    }

    //通常につかう
    public void AddElementNormalUpRate(float[] upRateArray)
    {
        for (int i = 0; i < upRateArray.Length; i++)
        {
            elementNormalUpRateArray[i] += upRateArray[i];
        }
    }

    public float GetElementNormalUpRate(int elementType)
    {
        // Before InitKillBuff creates OnKillBuff, only the stored rate is returned. After it, the
        // kill buff's slot is added: 0.1 stored plus 0.05 from kills gives 0.15.
        float killVal = OnKillBuff == null ? 0 : OnKillBuff.addElementNormalUpRateArray[elementType];
        return elementNormalUpRateArray[elementType] + killVal;
    }

    public int GetElementNormalUpRateValue(int attackValue, int elementType)
    {
        // Unlike GetElementUpRateValue, this adds no just-dodge counter bonus.
        float elemUpValue = GetElementNormalUpRate(elementType);
        return Util.Ftoi(attackValue * elemUpValue);
    }

    public void AddElementNormalUpFixed(int[] upFixedArray)
    {
        // Flat normal-attack bonuses are summed index by index, and the input must be no longer
        // than the element count.
        for (int i = 0; i < upFixedArray.Length; i++)
        {
            elementNormalUpFixedArray[i] += upFixedArray[i];
        }

    }

    public int GetElementNormalUpFixed(int elementType)
    {
        return elementNormalUpFixedArray[elementType];
    }

    public void AddElementActionSkillUpRate(float[] upRateArray)
    {
        for (int i = 0; i < upRateArray.Length; i++)
        {
            elementActionSkillUpRateArray[i] += upRateArray[i];
        }
    }

    public float GetElementActionSkillUpRate(int elementType)
    {
        // Mirrors GetElementNormalUpRate but uses the action-skill arrays, including the kill
        // buff's action-skill array.
        float killVal = OnKillBuff == null ? 0 : OnKillBuff.addElementActionSkillUpRateArray[elementType];
        return elementActionSkillUpRateArray[elementType] + killVal;
    }

    public int GetElementActionSkillUpRateValue(int attackValue, int elementType)
    {
        // No just-dodge counter bonus is added here either; only the action-skill rate scales
        // attackValue.
        float elemUpValue = GetElementActionSkillUpRate(elementType);
        return Util.Ftoi(attackValue * elemUpValue);
    }

    public void AddElementActionSkillUpFixed(int[] upFixedArray)
    {
        // Flat action-skill bonuses are summed per element in the same way.
        for (int i = 0; i < upFixedArray.Length; i++)
        {
            elementActionSkillUpFixedArray[i] += upFixedArray[i];
        }

    }

    public int GetElementActionSkillUpFixed(int elementType)
    {
        return elementActionSkillUpFixedArray[elementType];
    }

    private float actionUpRateTmp = 0.0f;
    private float damageCutRateTmp = 0.0f;
    private float reduceChargeTimeRate = 0.0f;
    /// <summary>
    /// Awake resets this to 0, and only this class can set it.
    /// </summary>
    public float ReduceChargeTimeRate
    {
        get
        {
            return reduceChargeTimeRate;
        }
        private set
        {
            reduceChargeTimeRate = value;
        }
    }

    private float justGuardHpRecoverRate = 0.0f;
    private float justGuardSpRecoverRate = 0.0f;

    private bool hasShieldLevelBuffBoost = false;

    private PassiveSkill.ShieldLevelBuffBoostParam shieldLevelBuffBoostParam = new PassiveSkill.ShieldLevelBuffBoostParam();

    private bool hasGuard = false;
    private float guardRate = 0f;

    /// <summary>
    /// InitWeaponActionSkill fills these only when it finds a skill of type 1, so each stays -1
    /// when no such skill is found.
    /// </summary>
    private int weaponActionSkill1 = -1;
    private int weaponActionSkill2 = -1;

    // 被ダメージ動作でSP減少したとき,その量を記録するのに使用するスキルSPの保存変数。
    private int spBeforeSkill = 0;

    private bool hasCounterBuff = false;

    /// <summary>
    /// OnCounterBuff and OnParameterUpBuffNumBoost are created with the object. OnKillBuff below
    /// has no initializer and stays null until InitKillBuff runs.
    /// </summary>
    private CounterBuffParam OnCounterBuff = new CounterBuffParam();

    private bool hasParameterUpBuffNumBoost = false;
    private ParameterUpBuffNumBoost OnParameterUpBuffNumBoost = new ParameterUpBuffNumBoost();
    //
    // カウンター属性変更のためのSPパーセント
    // -------------------------------------
    private Dictionary<int, float> counterSPRUpValue = new Dictionary<int, float>();

    private bool isAttracted = false;
    private float attractRadius;
    private float attractSpeed;
    private Vector3 attractOffset;

    private float counterTime = 0f;

    // 毒ダメージ用カウンタ.
    private bool isGroundDamaged = false;
    private float groundDamageCounter = 0f;

    public System.Action OnStart;

    /// <summary>
    /// InitKillBuff sets this back to false each time it runs.
    /// </summary>
    private bool hasKillBuff = false;
    // キルバフ関連のパラメータ
    private KillBuffParam OnKillBuff;

    // メンタルアップセージ
    private bool isEnableMentalUpsage;
    private MentalUpsageParam paramMentalUpsage;
    public MentalUpsageParam ParamMentalUpsage { get { return paramMentalUpsage; } }

    public float tmpAttackSpeedUp;

    // キル数
    private int killCount = 0;

    private float killHealUpRate;
    private float killDamageCutRate;

    /// <summary>
    /// Awake assigns these by child renderer name, "head" and "body". Each stays null when no child
    /// has that name, and when several share a name the last one found wins.
    /// </summary>
    public SkinnedMeshRenderer headRenderer, bodyRenderer;
    public Transform OptionNode { get { return optionNode; } }

    EffectController counterEffect;
    EffectController spReceiveEf;

    bool? _isHealer = null;

    /// <summary>クエスト制限.</summary>
    public QuestGenerateModel.Handicap questHandicap = null;

    /// <summary>
    /// 固定SP判定フラグ.
    /// </summary>
    private bool IsTouchableOnSkill = false;
    private int tapNumOnSkill = 0;
    private int maxTapNumOnSkill = 0;
    private float touchableLimitTime = 0;
    private float touchableTimer = 0;

    private int handicapSpr = 0;    // ハンデによるSUPPORT率低下値

    public bool handicapSkillBanned = false;
    public List<int> HandicapBanSkillSlotList = new List<int>();

    //奥義タイプごとのタップ可能時間、ミスする検索間隔
    float tapInvalidTimer = 0;
    List<int> tapIndexes = new List<int>();
    List<float> tapInvalidLimitTimeList = new List<float>();
    public List<RaceKillerSkillData> psRaceKillerSkillData = new List<RaceKillerSkillData>();
    static readonly int MISS_ACTION_INDEX = 0;
    float successTime = 0;
    int tapNum = 0;
    int missNum = 0;
    bool forceEndFlag;

    /// <summary>
    /// Awake seeds this with the current position.
    /// </summary>
    Vector3 prevFramePosition = Vector3.zero;

    //
    // element up
    //
    [SerializeField]
    private float[] elementUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
    [SerializeField]
    private int[] elementUpFixedArray = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
    [SerializeField]
    private float[] elementActionSkillUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
    [SerializeField]
    private int[] elementActionSkillUpFixedArray = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
    [SerializeField]
    private int[] elementNormalUpFixedArray = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length];
    [SerializeField]
    private float[] elementNormalUpRateArray = new float[System.Enum.GetNames(typeof(Refer.ElementType)).Length];

    /// <summary>
    /// These properties return the arrays themselves, so a caller writing through them changes this
    /// player's stored bonuses directly.
    /// </summary>
    public float[] ElementUpRateArray { get { return elementUpRateArray; } }
    public int[] ElementUpFixedArray { get { return elementUpFixedArray; } }
    public float[] ElementActionSkillUpRateArray { get { return elementActionSkillUpRateArray; } }
    public int[] ElementActionSkillUpFixedArray { get { return elementActionSkillUpFixedArray; } }
    public int[] ElementNormalUpFixedArray { get { return elementNormalUpFixedArray; } }
    public float[] ElementNormalUpRateArray { get { return elementNormalUpRateArray; } }

    /// <summary>
    /// Sized by the ActionSkillCategory name count. The elements stay null until
    /// InitActionSkillCategoryBuff fills them.
    /// </summary>
    [SerializeField]
    private PassiveSkill.ActionSkillCategoryBuff[] actionSkillCategoryBuffArray = new PassiveSkill.ActionSkillCategoryBuff[System.Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length];

    private readonly Color32 sripTileColor = new Color32(0, 0, 255, 255);
    private readonly Color32 _spPoisonColor = new Color32(0, 120, 20, 255);

    protected bool m_EnableSpreadReinforcement;
    public override bool EnableSpreadReinforcement
    {
        get
        {
            return m_EnableSpreadReinforcement;
        }
        protected set
        {
            m_EnableSpreadReinforcement = value;
        }
    }

    /// <summary>
    /// Returns 0 when no SkillSpDownTimes status is present; otherwise it returns that status's
    /// rate.
    /// </summary>
    private float nextSkillSpDownRate
    {
        get
        {
            float rate = 0.0f;

            CharacterStatusSkillSpDownTimes status = GetStatus(Refer.Status.SkillSpDownTimes) as CharacterStatusSkillSpDownTimes;
            if (status != null)
            {
                rate = status.GetRate();
            }
            return rate;
        }

    }
    #region - setup

    /// <summary>
    /// 初期化.
    /// </summary>
    protected override void Awake()
    {
        // The base Awake runs first, then the idle state is installed as the starting state before
        // any bones are looked up.
        base.Awake();

        // 状態クラスのインスタンスを作成する.
        StateContext = new PlayerStateContext();
        StateContext.SetState(new CharacterStateIdle(this), true);

        // 武器のアタッチ基準を取得する.
        attachHandR = SearchTransform("WepPos_R");
        attachHandL = SearchTransform("WepPos_L");

        // 足を取得する.
        footR = SearchTransform("Foot_R");
        footL = SearchTransform("Foot_L");

        // ステータス基準を取得する.
        statusTransform = SearchTransform("Head");
        // When no "Head" bone exists, the root transform is used, so statusTransform is non-null
        // whenever myTransform is.
        if (statusTransform == null)
        {
            statusTransform = myTransform;
        }

        SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer r in renderers)
        {
            if (r.name == "head")
            {
                headRenderer = r;
            }
            else if (r.name == "body")
            {
                bodyRenderer = r;
            }
        }

        // 最初の攻撃フラグ.
        IsFirstAttack = true;

        // 所持パッシブスキルの初期化.
        PassiveSkills = new List<PassiveSkill>();

        TeamID = 0;

        // C# assigns right to left, so Hp is set before MaxHp. MaxHp receives int.MaxValue itself
        // rather than a re-read of Hp.
        MaxHp = Hp = System.Int32.MaxValue;
        SpCostReductionRate = 0f;
        HasPatience = false;

        Height = 1.0f;

        DamageHpAbsorptionRate = 0f;
        CounterRate = 0f;

        // Going through the property setter also clears the AI's cached skill attack values.
        ActionSkillBuffRate = 0f;

        IsReturning = false;
        IsAppearing = false;
        IsNoDamage = false;
        NoDamageTimer = 0f;
        NonTargetingTimer = 0f;
        // -1 stands for a player not yet placed in a slot.
        PlayerSlotNo = -1;

        HasInstantDeath = false;
        InstantDeathRate = 0f;

        IsTargetable = true;
        IsIgnoreMove = false;

        prevFramePosition = myTransform.position;

        baseWalkSpeed = DefaultWalkSpeed;
        baseRunSpeed = DefaultRunSpeed;

        CounterSpRecoverValue = 0f;
        ReduceChargeTimeRate = 0f;

        justGuardHpRecoverRate = 0f;
        justGuardSpRecoverRate = 0f;

    }

    /// <summary>
    /// 後始末.
    /// </summary>
    protected override void OnDestroy()
    {
        // The base teardown runs first. The puppet effect is destroyed only when the EffectManager
        // singleton is still valid, and its reference is then cleared.
        base.OnDestroy();

        // パペットエフェクトの破棄.
        if (Singleton<EffectManager>.IsValid() && null != puppetEffectCtrl)
        {
            Singleton<EffectManager>.I.Destroy(puppetEffectCtrl, true);
            puppetEffectCtrl = null;
        }

        // シールドエフェクトの破棄.
        DeleteShieldEffect();

        // チャージエフェクトを削除
        DeleteChargeEffect();

        // ジャストガードエフェクトの破棄.
        DeleteJustGurdEffect();

        // キャッチガードエフェクトを削除
        DeleteChatchGuardEffect();

        if (spReceiveEf != null)
        {
            Singleton<EffectManager>.I.Destroy(spReceiveEf, true);
        }
    }

    #endregion

    #region - private methods

    /// <summary>
    /// スキル終了時の処理.
    /// </summary>
    /// <param name="skill">Skill.</param>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        // これ以上の効力がないので削除.
        ActionUpRate = 0.0f;
        ActionUpRateToTheEnd = 0.0f;

        // The action rates are cleared and telepo mode is set before base.OnActionEnd runs.
        SetTelepoMode(true);
        base.OnActionEnd(skill);
        // A null skill still clears the rates and calls the base method, but skips releasing
        // attraction and ending the tap-count state.
        if (skill != null)
        {
            Attracted(false);

            //
            // 固定SP対象スキルが終了したとき
            // -----------
            EndTapOnSkill2();
        }
    }

    /// <summary>
    /// 武器奥義ID取得.
    /// </summary>
    private void InitWeaponActionSkill(UnitModel.Param unit)
    {
        // Worked cases: types 1 and 1 store wsId1 and wsId2; type 1 in the second slot only stores
        // wsId2 as skill 1; with no type-1 skill neither field changes. Earlier ids are not reset,
        // so a repeat call keeps them where nothing new matches.
        if (unit == null) return;
        if (unit.Weapon == null) return;

        if (unit.Weapon.wsType1 == 1) // 1は奥義.
        {
            weaponActionSkill1 = unit.Weapon.wsId1;

            if (unit.Weapon.wsType2 == 1)
            {
                weaponActionSkill2 = unit.Weapon.wsId2;
            }

        }
        else if (unit.Weapon.wsType2 == 1)
        {
            weaponActionSkill1 = unit.Weapon.wsId2;
        }
    }

    /// <summary>
    /// パペット時のキャラチェンジ通知.
    /// </summary>
    public void OnPuppetCharaChangePacket(Player oldPlayer)
    {
        // Only the previous character is cleaned up, and a null argument does nothing.
        if (oldPlayer != null)
        {
            oldPlayer.RemoveAllMentalUpsage();
            //
            oldPlayer.RemoveShieldLevelBuff();
        }
    }

    /// <summary>
    /// キャラクターチェンジ時の演出など出現開始時
    /// </summary>
    public void OnCompleteCharaChangeApper(Character oldPlayer)
    {
        // 入れ替わりで必ずやるやつ
        killCount = 0;
        // The kill count is always reset, but the kill-buff stacks are cleared only when
        // IsGainBuffValid() allows it.
        if (IsGainBuffValid())
            OnKillBuff.ClearStack();

        IsFirstAttack = true;

        // コライダーをONにする.
        characterController.enabled = true;

        // AIコンポーネントを削除.
        FriendAIController contFriendAI = gameObject.GetComponent<FriendAIController>();
        // Unity's Destroy takes effect at the end of the frame, so the AI component still exists
        // for the rest of this frame even though UserController is added below.
        if (contFriendAI != null)
        {
            Destroy(contFriendAI);
        }

        // The arriving player drops its own mental upsage and shield level buff too, not only the
        // old player's.
        RemoveAllMentalUpsage();
        RemoveShieldLevelBuff();

        if (oldPlayer != null)
        {
            // 集中状態の解除.
            CharacterStatus status = oldPlayer.GetStatus(Refer.Status.MentalConcentration);
            // The status's End runs before it is removed from the old character.
            if (status != null)
            {
                status.End();
                oldPlayer.RemoveStatus(Refer.Status.MentalConcentration);
            }

            // メンタルアップセージ
            Player oldPlayerCasted = oldPlayer as Player;
            if (oldPlayerCasted != null)
            {
                // 切れてる.
                oldPlayerCasted.RemoveAllMentalUpsage();
                //
                oldPlayerCasted.RemoveShieldLevelBuff();
            }
            
            // 召喚スキル状態の解除.
            if (oldPlayer.GetStatus(Refer.Status.SummonsMonster) is CharacterStatusSummonsMonster)
            {
                // The is-check above guarantees that this cast succeeds.
                CharacterStatusSummonsMonster summonsMonsterStatus = oldPlayer.GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;
                summonsMonsterStatus.ReturningMonster();
            }

            // SPの移転.
            Player oldPlayerCasted2 = oldPlayer as Player;
            // The transfer depends on the old player's spDistributeRate, not on this player's. It
            // happens only when the old character is a Player with a rate above zero.
            if ((oldPlayerCasted2 != null) && (oldPlayerCasted2.spDistributeRate > 0.0f))
            {
                SpDistribute(oldPlayerCasted2);
            }

        }

        // ユーザー操作を設定する.
        UserController controller = gameObject.AddComponent<UserController>();
        controller.virtualStick = Singleton<InGameManager>.I.virtualStick;

        // レイヤー設定をPlayerにする.
        gameObject.layer = LayerMask.NameToLayer("Player");

        // カメラのターゲットを自身に設定する.
        Singleton<StageManager>.I.mainCamera.TargetCharacter = this;

        PlayVoice(SoundManager.VoiceType.Appear);

        // Clearing the target before Idle lets the new controlled character start with no target.
        LostTarget();

        Idle();

        // The appear effect is created only when IsRenderingAll is on, and it is parented to this
        // transform so it follows the character.
        if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll == true)
        {
            // 登場時のエフェクトを生成する.
            EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.PlayerAppear, myTransform);
            effect.Parent = myTransform;
            effect.PlayDefault();
        }

        // パーティメンバーのリーダーキャラクターを自身に切り替える.
        foreach (Character character in Singleton<CharacterManager>.I.GetFriends(null))
        {
            // The skipped cases are non-Player friends, this player itself, and friends without a
            // controller; every other friend gets this player as leader.
            if (!(character is Player))
            {
                continue;
            }
            if (character == this)
            {
                continue;
            }
            if (character.controller == null)
            {
                continue;
            }
            character.controller.SetLeaderCharacter(this);
        }

        // キャラクター交代可能にする.
        int UiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(PlayerSlotNo);
        // The UI slot comes from PlayerSlotNo through GetUISlotNo, and its entry is marked
        // changeable again.
        Singleton<InGameManager>.I.InGameUI.playerInfos[UiSlotNo].IsPlayerChangeable = true;

        IsAppearing = false;

        System.Action<CharacterStatus> statusUpdateCall = (CharacterStatus s) =>
        {
            // Every status gets this callback only after control, camera and leadership have moved
            // to this player.
            s.OnCompleteCharaChangeApper();
        };
        ForEachStatus(statusUpdateCall);
    }

    /// <summary>
    /// キャラクターチェンジ時の演出など、退場開始時
    /// </summary>
    public void OnBeforeCharaChangeReturn()
    {
        // 運搬状態ならメンバー退場する前に解除する.
        if (isCarrying())
        {
            // Carrying is removed before the member leaves, so it is not left running on an
            // inactive object.
            RemoveCarrying();
        }
    }

    /// <summary>
    /// キャラクターチェンジ時の演出など退場終了時
    /// </summary>
    public void OnCompleteCharaChangeReturn()
    {
        // 色・光演出を削除する.
        ResetColor();

        // ユーザー制御の削除
        Destroy(gameObject.GetComponent<UserController>());

        LostTarget(); //チェンジしたタイミングで状態を更新しておかないと具合が悪い

        // 非トリガー対象にする.
        gameObject.layer = LayerMask.NameToLayer("Friend");

        // Idleではない状態の処理.
        if (StateContext.CurrentState is PlayerStateMove)
        {
            Idle();
        }

        // 無敵演出がコルーチンにより消えてしまうため、終わりの時に再度かけなおし
        StopCoroutine("ResetDamageFlag");
        // The flag is cleared directly after ResetDamageFlag is stopped, so the leaving character
        // is not left flagged as damaged. StopCoroutine with a string stops only coroutines that
        // were started by name.
        isDamage = false;

        // オブジェクトの入れ替え処理
        gameObject.SetActive(false);

        // This method keeps running after SetActive(false). The UI slot is marked changeable again
        // and IsReturning is cleared last.
        int UiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(PlayerSlotNo);
        Singleton<InGameManager>.I.InGameUI.playerInfos[UiSlotNo].IsPlayerChangeable = true;
        IsReturning = false;
    }
    #endregion
}

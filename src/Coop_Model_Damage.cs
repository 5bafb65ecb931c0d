/*
 * Carries one damage event across the co-op link by mirroring a DamageData into short-named public
 * fields. The DamageData constructor copies every value and turns the attacker object into a stage
 * object id through StageManager. ConvertToDamageData reverses this: it resolves the id back to an
 * object and passes all values to DamageData.Setup. Enum-typed values such as element, efficacy,
 * SE and font color are held as plain ints and cast back in the property getters. Each long-named
 * property only reads or writes its backing field.
 */
using System.Text;	//Encode用
using UnityEngine;

/// <summary>
/// ダメージ内容
/// </summary>
public class Coop_Model_Damage : Coop_Model_Base
{
    /// <summary>
    /// ダメージ値
    /// </summary>
    public int dv;
    public int DamageValue { get { return dv; } set { dv = value; } }

    /// <summary>
    /// 属性タイプ
    /// </summary>
    public int elm;
    /// <summary>
    /// Held as an int and cast on read and write; an int with no matching ElementType member still
    /// comes back as that raw value rather than failing.
    /// </summary>
    public Refer.ElementType Element { get { return (Refer.ElementType)elm; } set { elm = (int)value; } }

    /// <summary>
    /// 属性ダメージ値
    /// </summary>
    public int edv;
    public int ElementDamageValue { get { return edv; } set { edv = value; } }

    /// <summary>
    /// 攻撃者座標
    /// </summary>
    public Vector3 atp;
    public Vector3 AttackerPosition { get { return atp; } set { atp = value; } }

    /// <summary>
    /// 攻撃者ID
    /// </summary>
    public int aid;
    /// <summary>
    /// Holds a stage object id, not the attacker itself; the DamageData constructor fills it via
    /// StageManager.GetStageObjectId, and ConvertToDamageData resolves it back with GetStageObject.
    /// </summary>
    public int AttackerObjectId { get { return aid; } set { aid = value; } }

    /// <summary>
    /// スキルID
    /// </summary>
    public int asl;
    public int AttackSkillId { get { return asl; } set { asl = value; } }

    /// <summary>
    /// 吸収するスキルID
    /// </summary>
    public int das;
    public int DrainAttackSkillId { get { return das; } set { das = value; } }

    /// <summary>
    /// ダメージを受けるオブジェクトの名前
    /// </summary>
    public string hon;
    public string HitObjName { get { return hon; } set { hon = value; } }

    /// <summary>
    /// 攻撃効果タイプ
    /// </summary>
    public int hec;
    /// <summary>
    /// Same int-backed enum pattern as Element: the property casts the stored int to
    /// DamageData.Efficacy on read and back to int on write.
    /// </summary>
    public DamageData.Efficacy HitEfficacy { get { return (DamageData.Efficacy)hec; } set { hec = (int)value; } }

    /// <summary>
    /// 被ダメージ時エフェクト
    /// </summary>
    public int het;
    public int HitEffect { get { return het; } set { het = value; } }

    /// <summary>
    /// 被ダメージID(エディット用)
    /// </summary>
    public int hid;
    public int HitId { get { return hid; } set { hid = value; } }

    /// <summary>
    /// 被ダメージSE
    /// </summary>
    public int hse;
    public SoundManager.SE HitSE { get { return (SoundManager.SE)hse; } set { hse = (int)value; } }

    /// <summary>
    /// クリティカルかどうか
    /// </summary>
    public bool icr;
    public bool IsCritical { get { return icr; } set { icr = value; } }

    /// <summary>
    /// ガードできるかどうか
    /// </summary>
    public bool igd;
    public bool IsGuard { get { return igd; } set { igd = value; } }

    /// <summary>
    /// 遠距離武器かどうか
    /// </summary>
    public bool ipw;
    public bool IsProjectileWeapon { get { return ipw; } set { ipw = value; } }

    /// <summary>
    /// 弓かどうか
    /// </summary>
    public bool ib; 
    public bool IsBow { get { return ib; } set { ib = value; } }

    /// <summary>
    /// 背後からの攻撃かどうか
    /// </summary>
    public bool iba; 
    public bool IsBackAttack { get { return iba; } set { iba = value; } }

    /// <summary>
    /// 継続ダメージかどうか
    /// </summary>
    public bool isd;
    public bool IsSlipDamage { get { return isd; } set { isd = value; } }

    /// <summary>
    /// 攻撃が破壊、または、破壊したかどうか
    /// </summary>
    public bool ide;
    public bool IsDestruct { get { return ide; } set { ide = value; } }

    /// <summary>
    /// 強制的にSPを追加するかどうか
    /// </summary>
    public bool ifcsa;
    public bool IsForcedCutSpAdd { get { return ifcsa; } set { ifcsa = value; } }

    /// <summary>
    /// 多段ヒットかどうか
    /// </summary>
    public int hn;
    /// <summary>
    /// Held as an int value and copied unchanged in both directions.
    /// </summary>
    public int HitNum { get { return hn; } set { hn = value; } }

    /// <summary>
    /// フォントの色のタイプ
    /// </summary>
    public int fc;
    public DamageFont.ColorType FontColorType { get { return (DamageFont.ColorType)fc; } set { fc = (int)value; } }

    /// <summary>
    /// 即死ダメージかどうか
    /// </summary>
    public bool iid;
    public bool IsInstantDeath { get { return iid; } set { iid = value; } }

    /// <summary>
    /// 距離
    /// </summary>
    public float dst;
    public float Distance { get { return dst; } set { dst = value; } }

    /// <summary>
    /// シールドかどうか
    /// </summary>
    public bool isild;
    public bool IsShield { get { return isild; } set { isild = value; } }

    /// <summary>
    /// ジャストガードかどうか
    /// </summary>
    public bool isjg;
    public bool IsJustGurd { get { return isjg; } set { isjg = value; } }

    /// <summary>
    /// シールド破壊かどうか
    /// </summary>
    public bool isildb;
    public bool IsShieldBreak { get { return isildb; } set { isildb = value; } }

    /// <summary>
    /// シールド減少値
    /// </summary>
    public int sildv;
    public int ShieldValue { get { return sildv; } set { sildv = value; } }

    /// <summary>
    /// バリア保持状態かどうか
    /// </summary>
    public bool isbar;
    public bool IsBarrier { get { return isbar; } set { isbar = value; } }

    /// <summary>
    /// ダメージ無視かどうか
    /// </summary>
    public bool isid;
    public bool IsIgnoreDamage { get { return isid; } set { isid = value; } }

    /// <summary>
    /// 種族キラーグループID
    /// </summary>
    public int rkgid;
    public int RaceKillerGroupId { get { return rkgid; } set { rkgid = value; } }
    
    /// <summary>
    /// Only sets the packet type; every other field keeps its default (0, false, null or a zero
    /// vector) until assigned.
    /// </summary>
    public Coop_Model_Damage()                              //コンストラクタ
        : base()
    {
        base.packet_type = PACKET_TYPE.DAMAGE;
    }

    /// <summary>
    /// Does not chain to this(), so it sets the DAMAGE tag itself; both constructors must keep the
    /// same packet type.
    /// </summary>
    public Coop_Model_Damage(DamageData damage)
    {
        base.packet_type = PACKET_TYPE.DAMAGE;
        
        // Copies go through the properties, so enum values such as Element, HitEfficacy, HitSE and
        // FontColorType are stored as ints on the way in.
        DamageValue = damage.DamageValue;
 	    Element = damage.Element;
        ElementDamageValue = damage.ElementDamageValue;
       	AttackerPosition = damage.AttackerPosition;
        // The attacker becomes an id from the StageManager singleton, so a StageManager instance
        // must exist whenever this constructor runs.
        AttackerObjectId = Singleton<StageManager>.I.GetStageObjectId(damage.Attacker);
        AttackSkillId = damage.SkillId;
        DrainAttackSkillId = damage.DrainSkillId;
        HitObjName = damage.HitObjName;
        HitEfficacy = damage.HitEfficacy;
        HitEffect = damage.HitEffect;
        HitId = damage.HitId;
        HitSE = damage.HitSE;
        IsCritical = damage.IsCritical;
        IsGuard = damage.IsGuard;
        IsProjectileWeapon = damage.IsProjectileWeapon;
        IsBow = damage.IsBow;
        IsBackAttack = damage.IsBackAttack;
        IsSlipDamage = damage.IsSlipDamage;
        IsDestruct = damage.IsDestruct;
        IsForcedCutSpAdd = damage.IsForcedCutSpAdd;
        HitNum = damage.HitNum;
        IsInstantDeath = damage.IsInstantDeath;
        FontColorType = damage.FontColorType;
        Distance = damage.Distance;
        IsShield = damage.IsShield;
        IsJustGurd = damage.IsJustGurd;
        IsShieldBreak = damage.IsShieldBreak;
        ShieldValue = damage.ShieldValue;
        IsBarrier = damage.IsBarrier;
        IsIgnoreDamage = damage.IsIgnoreDamage;
        RaceKillerGroupId = damage.RaceKillerGroupId;
    }

    
    //ダメージデータに変換する関数
    public DamageData ConvertToDamageData()
    {
        DamageData damage = new DamageData();

        // Argument order must match DamageData.Setup's parameter order exactly. Many neighbouring
        // arguments are bools, so swapping two of them would still compile but would mix up the
        // flags. The attacker is looked up again by id, so it resolves to whatever object holds
        // that id on the receiving side.
        damage.Setup(DamageValue, Element, ElementDamageValue, AttackerPosition, Singleton<StageManager>.I.GetStageObject(AttackerObjectId),
            AttackSkillId, DrainAttackSkillId, HitObjName, HitEfficacy, HitEffect, HitId, HitSE, IsCritical, IsGuard, IsProjectileWeapon, IsBow, IsBackAttack,
            IsSlipDamage, IsDestruct, IsForcedCutSpAdd, HitNum, IsInstantDeath, FontColorType, Distance, IsShield, IsJustGurd, IsShieldBreak, ShieldValue, IsBarrier, IsIgnoreDamage, RaceKillerGroupId);

         return damage;
    }
}

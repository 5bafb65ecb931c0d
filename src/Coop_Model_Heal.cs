/*
 * Carries a heal across the co-op link by mirroring a HealData's value, font flag and target type.
 * It also carries a separate reserve flag that only this model holds.
 */
using System.Text;	//Encode用
using UnityEngine;

public class Coop_Model_Heal : Coop_Model_Base
{
    //初期
    public int hv;
    public bool idf;
    public int tt;
    public bool hr;
    
    public int HealValue { get { return hv; } set { hv = value; } }
    public bool IsDrawFont { get { return idf; } set { idf = value; } }
    /// <summary>
    /// Target type is held as an int and cast to Refer.AttackTarget on read.
    /// </summary>
    public Refer.AttackTarget TargetType { get { return (Refer.AttackTarget)tt; } set { tt = (int)value; } }
    public bool HealReserves { get { return hr; } set { hr = value; } }

    public Coop_Model_Heal()                              //コンストラクタ
        : base()
    {
        base.packet_type = PACKET_TYPE.HEAL;
    }

    /// <summary>
    /// 受け取った値からコンストラクタする
    /// </summary>
    public Coop_Model_Heal(HealData heal) : this()
    {

        // Chains to this() first, so the HEAL tag is set before the values are copied.
        HealValue = heal.HealValue;
        IsDrawFont = heal.IsDrawFont;
        TargetType = heal.TargetType;
        
    }
    
    public Coop_Model_Heal(HealData heal, bool healReserves) : this(heal)
    {
        // Runs after the HealData copy via this(heal), so all four values end up set.
        HealReserves = healReserves;
    }

    /// <summary>
    /// ヒールデータに変換する
    /// </summary>
    /// <returns>ヒールデータ</returns>
    public HealData ConvertToHealData()
    {
        // Only the value, font flag and target type go into HealData; HealReserves stays on the
        // model.
        HealData healData = new HealData(HealValue, IsDrawFont, TargetType);

        return healData;
    }
}

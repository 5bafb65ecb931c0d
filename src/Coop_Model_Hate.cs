using System.Collections.Generic;
using static Character;

/// <summary>
/// Carries an enemy's threat values as three parallel lists, one entry per target, so the message
/// can be serialized.
/// </summary>
public class Coop_Model_Hate : Coop_Model_Base
{
    public List<int> tids = new List<int>();
    public List<float> acs = new List<float>();
    public List<float> vls = new List<float>();

    public Coop_Model_Hate()
    {
        packet_type = PACKET_TYPE.HATE;
    }

    /// <summary>
    /// Both accessors rely on tids, acs and vls having equal length; index i of each describes the
    /// same target. Only the three lists travel; the map is rebuilt from them.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public List<HateWrapper> HateMap
    {
        get
        {
            List<HateWrapper> result = new List<HateWrapper>();
            for(int i = 0; i < tids.Count; i++){
                // The target is looked up by id when read, so the result depends on the stage
                // objects present at that moment.
                StageObject stageOBJ = Singleton<StageManager>.I.GetStageObject(tids[i]);
                Hate hv = new Hate();
                hv.Accumulation = acs[i];
                hv.Volatilization = vls[i];
                result.Add(new HateWrapper(stageOBJ, hv));
            }

            return result;
        }
        set
        {
            // Setting replaces the whole map; earlier entries never survive.
            tids.Clear();
            acs.Clear();
            vls.Clear();

            for(int i = 0; i < value.Count; i++){
                HateWrapper hw = value[i];
                int stageOBJ = Singleton<StageManager>.I.GetStageObjectId(hw.Key);
                Hate hv = hw.Value;

                tids.Add(stageOBJ);
                acs.Add(hv.Accumulation);
                vls.Add(hv.Volatilization);
            }
        }
    }
}

/*
 * Placed goal that looks up its attack data from the generate data's atkId during quest setup and
 * returns it from getAttackTableData.
 */
using UnityEngine;

public class GoalPoint : PlacementObject
{
    private AttackTable.Data attackData;

    public AttackTable.Data AttackData
    {
        get { return attackData; }
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        InGameManager.PlacementObject objectData = baseData as InGameManager.PlacementObject;
        if (null == objectData) return;

        if (objectData.generateData == null) return;
        int attackId = objectData.generateData.atkId;
        // An unknown atkId or missing data leaves attackData null.
        if (!AttackTable.Datas.ContainsKey(attackId)) return;

        attackData = AttackTable.Datas[attackId];
    }

    public override AttackTable.Data getAttackTableData()
    {
        return attackData;
    }
}

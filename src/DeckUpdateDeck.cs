/*
 * Request and response for saving a deck: a deck number plus up to four user card ids, answered
 * with the full deck list.
 */
using UnityEngine;
using System;

public class DeckUpdateDeck : BaseModel
{
    public static string URL = "ajax/deck/updatedeck";

    public Param result = new Param();

    [Serializable]
    public class Param : DeckAllListModel.Param
    {
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();
    }
}

public class DeckUpdateDeckSendParam
{
    // デッキナンバー
    public int dn;
    // 1つ目のユーザーカードid
    public string ueid0 = (-1).ToString();
    // 2つ目のユーザーカードid
    public string ueid1 = (-1).ToString();
    // 3つ目のユーザーカードid
    public string ueid2 = (-1).ToString();
    // 4つ目のユーザーカードid
    public string ueid3 = (-1).ToString();

    /// <summary>
    /// Copies ueId from the first four array entries. A null entry or a missing position leaves
    /// that slot at "-1", so an empty hand position is sent as "-1".
    /// </summary>
    public void SetUeids(UnitModel.Param[] handUnits)
    {
        var count = handUnits.Length;
        if (count > 0 && handUnits[0] != null) ueid0 = handUnits[0].ueId;
        if (count > 1 && handUnits[1] != null) ueid1 = handUnits[1].ueId;
        if (count > 2 && handUnits[2] != null) ueid2 = handUnits[2].ueId;
        if (count > 3 && handUnits[3] != null) ueid3 = handUnits[3].ueId;
    }
}

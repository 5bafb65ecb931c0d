/*
 * Counts a hit in the in-game result's placement-object damage total when the local player's own
 * character touches this floor.
 */
using UnityEngine;

/// <summary>
/// 練成床トラップ
/// </summary>
public class EnchantFloorTrapObject : EnchantFloorObject
{
    protected override void OnHitPlayer(Player player)
    {
        if (player != Singleton<CharacterManager>.I.myChara)
            return;
        InGameManager.Result result = Singleton<InGameManager>.I.result;
        ++result.TotalDamageNumFromPlacementObject;

    }
}

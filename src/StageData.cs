using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージのマップ情報. The asset a stage's map is made from: its map chip, the placed objects
/// and doors, the events with the enemy and treasure box spawn points (as the stage editor saves
/// them), the background music and time of day, and whether it is a boss stage.
/// </summary>
[System.Serializable]
public class StageData : UnityEngine.Object
{
	public int MapChipID;
	public bool IsBoss;
	public string DefaultBgmID = string.Empty;
	public string DefaultBgmID2 = string.Empty;
	public Refer.TimeZone TimeZone1;
	public List<PlacementObject.SaveData> Objects = new List<PlacementObject.SaveData>();
	public List<Door.SaveData> Doors = new List<Door.SaveData>();
	public List<StageEvent.SaveData> Events = new List<StageEvent.SaveData>();
	public List<EnemySpawnPoint.SaveData> EnemySpawnPoints = new List<EnemySpawnPoint.SaveData>();
	public List<TreasureBoxSpawnPoint.SaveData> TreasureBoxSpawnPoints = new List<TreasureBoxSpawnPoint.SaveData>();
}

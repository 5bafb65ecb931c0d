/*
 * Marks a stage spot where a treasure box appears: it writes its placement and treasure type into
 * save data, and spawns a box whose placement object kind follows the rarity.
 */
using UnityEngine;

/// <summary>
/// 宝箱の出現場所
/// </summary>
public class TreasureBoxSpawnPoint : StageEvent
{
	/// <summary>
	/// 宝箱の種類
	/// </summary>
	public int treasureId = -1;


	/// <summary>
	/// 場所のデータを作成する
	/// </summary>
	/// <returns>場所のデータ</returns>
	public SaveData CreateSaveData()
	{
		SaveData data = new SaveData();
		data.SetParam( this );
		// treasureId is set after SetParam has filled the base fields.
		data.treasureId = treasureId;

		return data;
	}


	/// <summary>
	/// 宝箱を出現させるとき
	/// </summary>
	/// <param name="data">宝箱のデータ</param>
	/// <returns>出現した宝箱</returns>
	public TreasureBox PopTreasureBox( InGameManager.TreasureBox data )
	{
		TreasureBox box = null;
		// Rarity must be 0 to 2; anything else spawns nothing.
		if( data.data.rarity < 0 || 2 < data.data.rarity )
			return null;

		// The placement object number is rarity plus one, so rarity 0 gives 1 and rarity 2 gives
		// 3.
		box = ( TreasureBox )Singleton<StageManager>.I.PopPlacementObject( data.data.rarity + 1, myTransform.position, myTransform.rotation, myTransform.localScale, EventID );
		if( box == null )
			return null;

		box.treasureId = this.treasureId;
		box.inGameTreasureBox = data;
		return box;
	}

	/// セーブデータ
	[System.Serializable]
	public new class SaveData : StageEvent.SaveData
	{
		/// 宝箱の種類
		public int treasureId = -1;
	}
}

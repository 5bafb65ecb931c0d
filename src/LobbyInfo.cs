/*
 * Describes one lobby entry: the host user, a bpName, a gameType condition code, nested quest and
 * location details and an invite code.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LobbyInfo {
	public int hostUserId;
	public string bpName;

	/// <summary>
	/// 設定中の受け取り条件
	///   0:条件なし,
	///   1:レベルは問わない(JSONからくる値は1),
	///   2:Aクラス以上のみ(JSONからくる値は2),
	///   3:Sクラス以上のみ(JSONからくる値は3)
	/// </summary>
	public int gameType;
	/// <summary>
	/// Null until set; no default QuestInfo or LocationInfo instance is created.
	/// </summary>
	public QuestInfo questInfo;

	public class QuestInfo {
		public int questId;
		public string name;
		public string clearRequirement;
		public int teamBp;

		// 難易度(星の数に使う)
		public int difficulty;
	}
		
	public LocationInfo locationInfo;

	public class LocationInfo {
		public int locationId;
		public int areaId;
		public string name;
		public string bgImg;
		public int secretFlag;
	}

	public string inviteCode;
}

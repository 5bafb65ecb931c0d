/*
 * One message on a board: who wrote it (as a friend entry, so the board can open the writer's
 * profile), its kind and text, and for a matching notice the quest it invites to.
 */
using System;

public class BoardMessageModel : BaseModel
{
	public enum MessageType
	{
		Default = 0,
		SystemMessage,
		RequestJoinGuild,
		Scout,
		GuildMatching,
		TwoPlayCoopMatching,
	}

	[Serializable]
	public class QuestData
	{
		public int areaId;
		public int locationId;
		public int questId;
		public int difficulty;
		public int isHard;
		public int epicFlag;
		public int eventFlag;
	}

	[Serializable]
	public class Param : FriendInfo
	{
		public int type;
		public string message = string.Empty;
		public string systemMessage = string.Empty;
		public string timestamp = string.Empty;
		public int alreadyRead;
		public int guildId;
		public int lobbyId;
		public int gameType;
		public string description1 = string.Empty;
		public string description2 = string.Empty;
		public string description3 = string.Empty;
		public QuestData questData = new QuestData();

		/// <summary>
		/// True for the player's own messages.
		/// </summary>
		public bool IsMe
		{
			get { return userInfo.id == Singleton<GlobalDataManager>.I.m_Player.info.id; }
		}
	}

	public Param result = new Param();
}

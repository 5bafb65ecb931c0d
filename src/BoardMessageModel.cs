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
		public CoopQuestModel.Quest questData = new CoopQuestModel.Quest();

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

/*
 * The co-op portal's quest list: the missions (quest groups by location), the event missions and
 * the quests in them, and whether the public room list is open.
 */
using System;
using System.Collections.Generic;

public class CoopQuestModel : BaseModel
{
	[Serializable]
	public class Mission
	{
		public int locationId;
		public string name = string.Empty;
	}

	[Serializable]
	public class EventMission : Mission
	{
		public string newsUrl = string.Empty;
		public string bgImg = string.Empty;

		public bool hasBgImg()
		{
			return !string.IsNullOrEmpty(bgImg);
		}

		public string GetImageAssetPath()
		{
			return AreaModel.GetEventImageAssetPath(bgImg);
		}
	}

	/// <summary>
	/// A quest of a mission; listId is the mission's locationId. A board's matching notice names
	/// its quest in this form too.
	/// </summary>
	[Serializable]
	public class Quest : QuestModel.Param
	{
		public int listId;
		public int teamExp;
		public int difficulty;
		public int areaId;
		public int isHard;
		public int eventFlag;
	}

	[Serializable]
	public class Param
	{
		public List<Mission> coopLists = new List<Mission>();
		public List<Quest> coopQuests = new List<Quest>();
		public bool publishListOpen;
		public bool enableOnlineMatch;
		public bool changeChara;
		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();
	}

	public Param result = new Param();
}

/*
 * Carries a story-read request (quest id, baType, difficulty, skip flag) and its response of user
 * status, present count and a reward. The path sits in the static addres field.
 */
using System;

public class TalkReadModel : BaseModel {
	public static string addres = "ajax/quest/talkread";

	public TalkReadModel.Param result = new TalkReadModel.Param();
	[Serializable]
	public class Param
	{
		public UserStatusModel.Param userStatus;

		public int presentNum;

		/// <summary>
		/// Allocated up front, so reward is non-null even when the response omits it.
		/// </summary>
		public QuestCompleteModel.SubMissionReward.ClearIds.Info reward = new QuestCompleteModel.SubMissionReward.ClearIds.Info();
	}

	// Whether the talk read is the one before or after the quest's battle.
	public enum BaType
	{
		BEFOREBATTLE = 0,
		AFTERBATTLE = 1,
	}

	public class RequestSendForm {
		public int qid;

		public BaType baType;

		public int hard;

		public int skipFlg;
	}
}

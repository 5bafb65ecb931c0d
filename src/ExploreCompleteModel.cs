/*
 * Response for finishing an exploration: the reward summary plus updated cards, weapons, items,
 * user cards, explore slots and user status. The Rank enum values run Fail 0, Success 1,
 * GrateSuccess 2.
 */
using System;
using System.Collections.Generic;

public class ExploreCompleteModel : BaseModel
{
	public static string URL = "ajax/explore/complete";

	public Param result = new Param();

	public enum Rank
	{
		Fail,
		Success,
		GrateSuccess,
	}

	public class Param
	{
		public ExploreReward retReward = new ExploreReward();

		public List<CardModel.Param> cards = new List<CardModel.Param>();
		
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();

		public List<ItemModel.Param> items = new List<ItemModel.Param>();

		public List<QuestCompleteModel.UserCard> userCards = new List<QuestCompleteModel.UserCard>();
		
		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
		
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}

	[Serializable]
	public class ExploreReward
	{
		public int getMoney;
		public int getSoul;
		public List<int> getItems = new List<int>();
		public List<string> getCards = new List<string>();
		public List<string> getWeapons = new List<string>();
		public List<int> getOrnaments = new List<int>();
		public int rank;
		public int questId;
		public int isQuest;
		public int questEnvType;

		/// <summary>
		/// True only when isQuest is 1 and questId is positive. For example, isQuest 1 with questId
		/// 0 gives false.
		/// </summary>
		public bool HasQuest { get { return this.isQuest == 1 && this.questId > 0; } }
		/// <summary>
		/// Casts questEnvType only when it names a defined EnvType member and otherwise falls back
		/// to plain, so an unknown number never yields an undefined enum value.
		/// </summary>
		public ExploreCutScene.EnvType QuestEnvType { get { return Enum.IsDefined(typeof(ExploreCutScene.EnvType), this.questEnvType) ? (ExploreCutScene.EnvType)this.questEnvType : ExploreCutScene.EnvType.plain; } }
	}
}

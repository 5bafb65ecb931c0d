/*
 * Describes the guild skill tree list response for the ajax/guildskilltree/list path: a result
 * Param holding the skill nodes plus active guild bonuses. Each Skill keeps its learn state as a
 * raw int with an enum view, a board position, a prevNo value and a LearnCost of item lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildSkillTreeListModel:BaseModel
{
	public static string URL = "ajax/guildskilltree/list";

	public Param result = new Param ();

	[System.Serializable]
	public class Param
	{
		public List<GuildSkillTreeListModel.Skill> skillTree = new List<Skill>();
		/// <summary>
		/// Read-only alias for skillTree; both names return the same list instance.
		/// </summary>
		public List<GuildSkillTreeListModel.Skill> skills 
		{
			get{ return skillTree;}
		}

		///<summary>稼働ギルドボーナス</summary>
		public UserStatusModel.GuildAddParam guildAddParam 	= new UserStatusModel.GuildAddParam();

		///<summary>稼働ギルドボーナス(クエスト専用)</summary>
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus 	= new UserStatusModel.GuildAddQuestBonus();
	}

	[System.Serializable]
	public class Skill
	{
		public int no;
		public int learnStatus;

		/// <summary>
		/// Casts learnStatus both ways without range checks, so a stored value outside 0 to 2 gives
		/// an enum value with no named member.
		/// </summary>
		public LearnStatusIndex LearnStatus {
			get {return (LearnStatusIndex)learnStatus;}
			set{ learnStatus = (int)value;}
		}

		/// <summary>
		/// True only for status 2; both Lock and Learnable return false.
		/// </summary>
		public bool IsLearned()
		{
			return LearnStatus == LearnStatusIndex.Learned;
		}

		public enum LearnStatusIndex{
			Lock = 0,
			Learnable = 1,
			Learned = 2
		}

		// Values of type.
		public enum TypeIndex{
			None = 0,
			ParameterUp = 1,
			QuestBonus = 2
		}

		public int type;
		public string typeName;

		public int effectType;
		public string effectTypeName;

		public float baseVal;
		public int posX;
		public int posZ;

		/// <summary>
		/// Maps posZ onto the vector's y axis with z fixed at 0, so posX 3 and posZ 5 give (3, 5,
		/// 0).
		/// </summary>
		public Vector3 pos{
			get{ return new Vector3(posX, posZ, 0);}
		}

		public int prevNo;

		[System.Serializable]
		public class LearnCost
		{
			/// <summary>
			/// Read-only alias returning the same list instance as itemCost.
			/// </summary>
			public List<ItemModel.Param> items {
				get{ return itemCost;}
			}

			/// <summary>
			///　レベルアップに必要なアイテム
			///</summary>
			public List<ItemModel.Param> itemCost = new List<ItemModel.Param>();

			/// <summary>
			///　現在所持しているSPを消費するアイテム
			///</summary>
			public List<ItemModel.Param> stockedItemList = new List<ItemModel.Param>();

			/// <summary>
			///　あと必要なSPを消費するアイテム
			///</summary>
			public List<ItemModel.Param> needItemList = new List<ItemModel.Param>();

		}
		public LearnCost learnCost = new LearnCost();
	}
}

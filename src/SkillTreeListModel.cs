/*
 * Decodes a card's skill tree together with its card detail, exceed costs and exceed stat bonuses.
 * Each Skill maps its tree coordinates to a Vector3 and its raw learnStatus to an enum. Each Skill
 * also carries a learn cost made of crystals, soul and items. Every list and nested object starts
 * out allocated, so an empty response still gives non-null members.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillTreeListModel : BaseModel {
	public static string URL = "ajax/skilltree/list";

	public SkillTreeListModel.Param result = new SkillTreeListModel.Param();
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Read-only alias that returns the same list instance as skillTree, not a copy.
		/// </summary>
		public List<SkillTreeListModel.Skill> skills
		{
			get
			{
				return this.skillTree;
			}
		}

		public List<SkillTreeListModel.Skill> skillTree = new List<SkillTreeListModel.Skill>();
		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();
		public List<SkillTreeListModel.ExceedCost> exceedCost = new List<SkillTreeListModel.ExceedCost>();
		public SkillTreeListModel.ExceedAddParam exceedAddParam = new SkillTreeListModel.ExceedAddParam();
	}

	[Serializable]
	public class Skill
	{
		/// <summary>
		/// Puts posX on x and posZ on y with z set to 0, so tree ground coordinates land on a flat
		/// plane: posX 3 and posZ 5 give (3, 5, 0).
		/// </summary>
		public Vector3 pos
		{
			get
			{
				return new Vector3((float)this.posX, (float)this.posZ, 0f);
			}
		}

		/// <summary>
		/// Casts the raw int without checking it: 0 is Lock, 1 is Learnable and 2 is Learned, and
		/// any other number yields an unnamed enum value.
		/// </summary>
		public SkillTreeListModel.Skill.LearnStatusIndex LearnStatus
		{
			get
			{
				return (SkillTreeListModel.Skill.LearnStatusIndex)this.learnStatus;
			}
			set
			{
				this.learnStatus = (int)value;
			}
		}

		/// <summary>
		/// True only when learnStatus is 2.
		/// </summary>
		public bool IsLearned()
		{
			return this.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learned;
		}

		public enum LearnStatusIndex
		{
			Lock,
			Learnable,
			Learned
		}

		[Serializable]
		public class LearnCost
		{
			/// <summary>
			/// Read-only alias that returns the same list instance as itemCost.
			/// </summary>
			public List<ItemModel.Param> items
			{
				get
				{
					return this.itemCost;
				}
			}

			public int crystalNum;

			public int soul;

			public List<ItemModel.Param> itemCost = new List<ItemModel.Param>();
		}

		public int no;

		public int learnStatus;

		public int type;

		public string typeName;

		public int effectType;

		public string effectTypeName;

		public int baseVal;

		public int posX;

		public int posZ;

		public int prevNo;

		public SkillTreeListModel.Skill.LearnCost learnCost = new SkillTreeListModel.Skill.LearnCost();
	}

	[Serializable]
	public class ExceedCost
	{
		public string timeInfo = string.Empty;

		public int exceedType;

		public int iId;

		public string name;

		public int num;
	}

	[Serializable]
	public class ExceedAddParam
	{
		public int hp;

		public int sp;

		public int atk;

		public int def;

		public int hit;

		public int agi;
	}
}

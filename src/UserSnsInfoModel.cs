/*
 * The player's links to SNS accounts and the rewards offered for logging in with them.
 */
using System;
using System.Collections.Generic;

public class UserSnsInfoModel : BaseModel
{
	public static string URL = "ajax/user/snsinfo";

	public enum SNS_TYPE
	{
		NONE = 0,
		FACEBOOK,
	}

	/// <summary>
	/// A reward for logging in with an SNS account, shown as a present.
	/// </summary>
	[Serializable]
	public class SnsLoginReward : IPresentItemInfo
	{
		public int type;
		public int id;
		public int num;
		public int rarity;

		public ulong Id { get { return (ulong)id; } }

		public PresentModel.Param.TypeIndex PresentType { get { return (PresentModel.Param.TypeIndex)this.type; } }

		public int Num { get { return this.num; } }

		public int Rarity { get { return this.rarity; } }

		public int cId { get { return PresentType == PresentModel.Param.TypeIndex.Card ? this.id : -1; } }

		public int wId { get { return PresentType == PresentModel.Param.TypeIndex.Weapon ? this.id : -1; } }

		public int iId { get { return PresentType == PresentModel.Param.TypeIndex.Item ? this.id : -1; } }

		public int aId { get { return PresentType == PresentModel.Param.TypeIndex.Accessory ? this.id : -1; } }

		public string buildingModelId { get { return String.Empty; } }

		public int Level { get { return -1; } }
	}

	[Serializable]
	public class SnsInfo
	{
		public int snsType;
		public SnsLoginReward[] rewards;

		public SNS_TYPE SnsType
		{
			get { return (SNS_TYPE)snsType; }
		}
	}

	[Serializable]
	public class Param
	{
		public List<SnsInfo> infoList = new List<SnsInfo>();
	}

	public Param result = new Param();
}

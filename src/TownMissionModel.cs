/*
 * Represents one town mission as a present item. Its reward is described by type plus a
 * comma-separated val string whose fields mean different things per type. The typed getters split
 * val on every read and pick fields by position, returning -1, 1 or an empty string when the type
 * does not match or a field will not parse. The raw int flags sit behind bool properties where
 * only 1 counts as true.
 */
using System;

public class TownMissionModel : BaseModel {
	public TownMissionModel.Param result = new TownMissionModel.Param();
	public class Param : IPresentItemInfo {
		/// <summary>
		/// Numbered from Card = 1 up to Accessory = 12, with Elite set apart at 100.
		/// </summary>
		public enum TypeIndex
		{
			Card = 1,
			Gold,
			Eather,
			Mate,
			Crystal,
			Weapon,
			Building,
			Item,
			Soul,
			Exp,
			Sum,
			Accessory,
			Elite = 100
		}

		/// <summary>
		/// Uses ulong.Parse, so a non-numeric id throws; the default id "0" reads as 0. The setter
		/// stores the decimal text.
		/// </summary>
		public ulong Id
		{
			get
			{
				return ulong.Parse(this.id);
			}
			set
			{
				this.id = value.ToString();
			}
		}

		public TownMissionModel.Param.TypeIndex RewardType
		{
			get
			{
				return (TownMissionModel.Param.TypeIndex)this.type;
			}
			set
			{
				this.type = (int)value;
			}
		}

		/// <summary>
		/// Casts the same raw type number to PresentModel's enum, with no mapping between the two
		/// enums.
		/// </summary>
		public PresentModel.Param.TypeIndex PresentType
		{
			get
			{
				return (PresentModel.Param.TypeIndex)this.type;
			}
		}

		public float Progression
		{
			get
			{
				return this.progression;
			}
		}

		/// <summary>
		/// Only a stored 1 reads as true; the setter writes 1 or 0.
		/// </summary>
		public bool IsCleared
		{
			get
			{
				return this.isCleared == 1;
			}
			set
			{
				this.isCleared = ((!value) ? 0 : 1);
			}
		}

		public bool IsAchieved
		{
			get
			{
				return this.isAchieved == 1;
			}
			set
			{
				this.isAchieved = ((!value) ? 0 : 1);
			}
		}

		public bool IsNew
		{
			get
			{
				return this.isNew == 1;
			}
			set
			{
				this.isNew = ((!value) ? 0 : 1);
			}
		}

		/// <summary>
		/// Card, Weapon, Building and Accessory always count 1. Item reads the second field, so
		/// "501,3" gives 3 and "501" gives 1. Any other type parses the whole of val, so Gold
		/// "2000" gives 2000, and text that will not parse gives 1.
		/// </summary>
		public int Num
		{
			get
			{
				switch (this.RewardType)
				{
				case TownMissionModel.Param.TypeIndex.Card:
				case TownMissionModel.Param.TypeIndex.Weapon:
				case TownMissionModel.Param.TypeIndex.Building:
				case TownMissionModel.Param.TypeIndex.Accessory:
					return 1;
				case TownMissionModel.Param.TypeIndex.Item:
				{
					string[] array = this.val.Split(new char[]
					{
						','
					});
					int result = 0;
					if (array.Length > 1 && int.TryParse(array[1], out result))
					{
						return result;
					}
					return 1;
				}
				default:
				{
					int result2 = 0;
					if (int.TryParse(this.val, out result2))
					{
						return result2;
					}
					return 1;
				}
				}
			}
		}

		/// <summary>
		/// Card reads the second field, so "1001,5" gives 5. Weapon and Accessory read the third
		/// field, so "2001,10,4" gives 4. Other types, or a field that will not parse, give -1.
		/// There is no length check, so a val with too few fields makes the array index throw.
		/// </summary>
		public int Rarity
		{
			get
			{
				switch (this.RewardType)
				{
				case TownMissionModel.Param.TypeIndex.Card:
				{
					string[] array = this.val.Split(new char[]
					{
						','
					});
					int result;
					if (int.TryParse(array[1], out result))
					{
						return result;
					}
					break;
				}
				case TownMissionModel.Param.TypeIndex.Weapon:
				case TownMissionModel.Param.TypeIndex.Accessory:
				{
					string[] array2 = this.val.Split(new char[]
					{
						','
					});
					int result2;
					if (int.TryParse(array2[2], out result2))
					{
						return result2;
					}
					break;
				}
				}
				return -1;
			}
		}

		/// <summary>
		/// First field of a Card val, so "1001,5" gives 1001; any other type, or text that will not
		/// parse, gives -1.
		/// </summary>
		public int cId
		{
			get
			{
				if (this.RewardType == TownMissionModel.Param.TypeIndex.Card)
				{
					string[] array = this.val.Split(new char[]
					{
						','
					});
					int result;
					if (int.TryParse(array[0], out result))
					{
						return result;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// First field of a Weapon val; any other type, or text that will not parse, gives -1.
		/// </summary>
		public int wId
		{
			get
			{
				if (this.RewardType == TownMissionModel.Param.TypeIndex.Weapon)
				{
					string[] array = this.val.Split(new char[]
					{
						','
					});
					int result;
					if (int.TryParse(array[0], out result))
					{
						return result;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// First field of an Item val, so "501,3" gives 501; otherwise -1.
		/// </summary>
		public int iId
		{
			get
			{
				if (this.RewardType == TownMissionModel.Param.TypeIndex.Item)
				{
					string[] array = this.val.Split(new char[]
					{
						','
					});
					int result;
					if (int.TryParse(array[0], out result))
					{
						return result;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// First field of an Accessory val; otherwise -1.
		/// </summary>
		public int aId
		{
			get
			{
				if (this.RewardType == TownMissionModel.Param.TypeIndex.Accessory)
				{
					string[] array = this.val.Split(new char[]
					{
						','
					});
					int result;
					if (int.TryParse(array[0], out result))
					{
						return result;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Second field of a Building val, returned as text; other types, or a val with one field,
		/// give an empty string.
		/// </summary>
		public string buildingModelId
		{
			get
			{
				if (this.RewardType == TownMissionModel.Param.TypeIndex.Building)
				{
					string[] array = this.val.Split(new char[]
					{
						','
					});
					if (array.Length > 1)
					{
						return array[1];
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Second field of a Weapon val, so "2001,10,4" gives 10; other types, or a missing or
		/// non-numeric field, give -1.
		/// </summary>
		public int Level
		{
			get
			{
				if (this.RewardType == TownMissionModel.Param.TypeIndex.Weapon)
				{
					string[] array = this.val.Split(new char[]
					{
						','
					});
					int result;
					if (array.Length > 1 && int.TryParse(array[1], out result))
					{
						return result;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Defaults to "0", so Id parses before any value is set.
		/// </summary>
		public string id = 0.ToString();

		public string name = string.Empty;

		public float progression;

		public string status = string.Empty;

		public string timeInfo = string.Empty;

		public int type;

		/// <summary>
		/// Defaults to "0", so Num parses it as 0 for types that read the whole value.
		/// </summary>
		public string val = 0.ToString();

		public string present = string.Empty;

		public int jumpType;

		public int jumpTarget;

		/// <summary>
		/// Raw flags behind IsCleared, IsAchieved and IsNew, where only 1 means true.
		/// </summary>
		public int isCleared;

		public int isAchieved;

		public int isNew;
	}
}

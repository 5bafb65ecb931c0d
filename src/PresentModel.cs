/*
 * Holds one present entry whose reward is packed into a single comma-separated string, `val`. The
 * properties of `Param` decode that string according to `type`. Each getter re-splits `val` on
 * every call and keeps no cached state. Getters that don't apply to the current type return -1 or
 * an empty string.
 */
using System;
using UnityEngine;

public class PresentModel : BaseModel
{
	/// <summary>
	/// Raw fields store `id` and `val` as strings, and the typed properties parse them on each
	/// read, so changing a raw field changes every derived value at once.
	/// </summary>
	public class Param : IPresentItemInfo
	{
		/// <summary>
		/// These codes are not interchangeable with `QuestCompleteModel.RewardTypeIndex`: here
		/// Elite is 100 and Accessory is 110, while there they are 13 and 12.
		/// </summary>
		public enum TypeIndex
		{
			Card = 1,
			Gold = 2,
			Eather = 3,
			Mate = 4,
			Crystal = 5,
			Weapon = 6,
			Building = 7,
			Item = 8,
			Soul = 9,
			Exp = 10,
			Sum = 11,
			Elite = 100,
			Accessory = 110
		}

		public int type;

		public string id = 0.ToString();

		public string name = string.Empty;

		public string comment = string.Empty;

		public string timeInfo = string.Empty;

		public string expire = string.Empty;

		public string val = 0.ToString();

		/// <summary>
		/// `ulong.Parse` throws if `id` is not a plain unsigned number; the default "0" reads back
		/// as 0.
		/// </summary>
		public ulong Id
		{
			get
			{
				return ulong.Parse(id);
			}
			set
			{
				id = value.ToString();
			}
		}

		/// <summary>
		/// The cast is unchecked, so a `type` with no matching member still yields a `TypeIndex`
		/// value, and the switches below send it to their default paths.
		/// </summary>
		public TypeIndex PresentType
		{
			get
			{
				return (TypeIndex)type;
			}
			set
			{
				type = (int)value;
			}
		}

		/// <summary>
		/// Card, Weapon, Building and Accessory always count as 1. Item reads the second field, so
		/// "12,3" gives 3 and "12" gives 1. Any other type parses the whole string, so Gold "500"
		/// gives 500, and unparseable text falls back to 1.
		/// </summary>
		public int Num
		{
			get
			{
				switch (PresentType)
				{
				case TypeIndex.Card:
				case TypeIndex.Weapon:
				case TypeIndex.Building:
				case TypeIndex.Accessory:
					return 1;
				case TypeIndex.Item:
				{
					string[] array = val.Split(',');
					int result = 0;
					if (array.Length > 1 && int.TryParse(array[1], out result))
					{
						return result;
					}
					return 1;
				}
				}
				int result2 = 0;
				if (int.TryParse(val, out result2))
				{
					return result2;
				}
				return 1;
			}
		}

		/// <summary>
		/// Card takes the second field and Weapon the third, so Weapon "5,10,4" gives rarity 4.
		/// These indexes are not length-checked, so a value with too few fields throws. A field
		/// that isn't numeric, or any other type, gives -1; Accessory gives 0.
		/// </summary>
		public int Rarity
		{
			get
			{
				switch (PresentType)
				{
				case TypeIndex.Card:
				{
					string[] array2 = val.Split(',');
					int result2 = 0;
					if (int.TryParse(array2[1], out result2))
					{
						return result2;
					}
					break;
				}
				case TypeIndex.Weapon:
				{
					string[] array = val.Split(',');
					int result = 0;
					if (int.TryParse(array[2], out result))
					{
						return result;
					}
					break;
				}
				case TypeIndex.Accessory:
					return 0;
				}
				return -1;
			}
		}

		/// <summary>
		/// The `cId`, `wId`, `iId` and `aId` getters all read the first field, each only for its
		/// own type; for example, Card "42,3" gives 42.
		/// </summary>
		public int cId
		{
			get
			{
				if (PresentType != TypeIndex.Card)
				{
					return -1;
				}
				string[] array = val.Split(',');
				int result = 0;
				if (int.TryParse(array[0], out result))
				{
					return result;
				}
				return -1;
			}
		}

		public int wId
		{
			get
			{
				if (PresentType != TypeIndex.Weapon)
				{
					return -1;
				}
				string[] array = val.Split(',');
				int result = 0;
				if (int.TryParse(array[0], out result))
				{
					return result;
				}
				return -1;
			}
		}

		public int iId
		{
			get
			{
				if (PresentType != TypeIndex.Item)
				{
					return -1;
				}
				string[] array = val.Split(',');
				int result = 0;
				if (int.TryParse(array[0], out result))
				{
					return result;
				}
				return -1;
			}
		}

		public int aId
		{
			get
			{
				if (PresentType != TypeIndex.Accessory)
				{
					return -1;
				}
				string[] array = val.Split(',');
				int result = 0;
				if (int.TryParse(array[0], out result))
				{
					return result;
				}
				return -1;
			}
		}

		/// <summary>
		/// Unlike the numeric getters, this returns the second field as raw text, so Building
		/// "7,abc" gives "abc".
		/// </summary>
		public string buildingModelId
		{
			get
			{
				if (PresentType != TypeIndex.Building)
				{
					return string.Empty;
				}
				string[] array = val.Split(',');
				if (array.Length > 1)
				{
					return array[1];
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Weapon level is the second field, so "5,10,4" gives 10; a value with fewer than two
		/// fields gives -1.
		/// </summary>
		public int Level
		{
			get
			{
				if (PresentType != TypeIndex.Weapon)
				{
					return -1;
				}
				string[] array = val.Split(',');
				int result = 0;
				if (array.Length > 1 && int.TryParse(array[1], out result))
				{
					return result;
				}
				return -1;
			}
		}
	}

	public Param result = new Param();
}

/*
 * Town building master data: a building kind (name, shop category, size on the grid) and its
 * levels, each with its cost, build time, bonuses and the model and image it shows.
 */
using System;
using System.Collections.Generic;

public class BuildingModel : BaseModel
{
	/// <summary>
	/// A placed building's status. Construction and LevelUp run on a timer.
	/// </summary>
	public enum Status
	{
		Construction = 0,
		Complete,
		Waste,
		LevelUp,
		Keep,
	}

	[Serializable]
	public class ItemInfo
	{
		public int iId;
		public int num;
	}

	[Serializable]
	public class BuildingInfo
	{
		public int bId;
		public int bLevel;
		public int money;
		public int crystal;
		public int time;					// 建築時間（秒）
		public List<ItemInfo> itemInfo = new List<ItemInfo>();

		public int costUp;
		public int weaponUp;
		public int followUp;
		public int loveUp;
		public float hpUp;
		public float spUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;
		public int addMoney;
		public int addMoneyMax;
		public int addSoul;
		public int addSoulMax;

		public int assetCategory;
		public string assetName = string.Empty;
		public string imageName = string.Empty;
		public string modelId = string.Empty;
		/// <summary>
		/// The model of this level in each town theme, by theme order; a theme without an entry
		/// uses modelId.
		/// </summary>
		public List<string> themeModelIds = new List<string>();

		public string GetModelId(int themeOrder)
		{
			if (0 <= themeOrder && themeOrder < themeModelIds.Count && !string.IsNullOrEmpty(themeModelIds[themeOrder]))
			{
				return themeModelIds[themeOrder];
			}
			return modelId;
		}

		public string GetImagePath(int themeOrder = 0)
		{
			return string.Format("Town/Textures/Building/{0}.png", string.IsNullOrEmpty(imageName) ? GetModelId(themeOrder) : imageName);
		}

		public static string GetImagePath(string modelId)
		{
			return string.Format("Town/Textures/Building/{0}.png", modelId);
		}

		public static string GetModelPath(string modelId)
		{
			return string.Format("Town/Prefabs/Building/{0}.prefab", modelId);
		}
	}

	[Serializable]
	public class Param
	{
		public int bId;
		public string name = string.Empty;
		public string description = string.Empty;
		public int category;
		public int resourceType;				// 生産物 (Refer.BuildingResourceType)
		public int shop;
		public int gridX;
		public int gridZ;
		public int actionMode;					// タップしたときの行動 (TownManager.ActionMode)
		public int actionParam;					// 行動の引数 (TownManager.InHouseMoveParam)
		public int move;						// 0: 動かせない
		public int keep;						// 0: 倉庫にしまえない
		public List<BuildingInfo> cityBuildlingLevelMasterArr = new List<BuildingInfo>();

		/// <summary>
		/// The highest level; null when the building has no levels.
		/// </summary>
		public BuildingInfo GetLastBuildingInfo()
		{
			BuildingInfo last = null;
			foreach (BuildingInfo info in cityBuildlingLevelMasterArr)
			{
				if (last == null || last.bLevel < info.bLevel)
				{
					last = info;
				}
			}
			return last;
		}
	}

	public Param result = new Param();
}

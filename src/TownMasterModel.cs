/*
 * Decodes town master data: field size, carpenter limit, skip cost per second, and tables for
 * buildables, buildings, regions, positions, union recipes, bonuses and trade shops. IsValid gates
 * use of the data on three of those tables being non-empty. GetUnionData does a reverse lookup
 * from a material building to its recipe. Regions give up to five carpenter positions by index.
 * Trade shops decide whether they are open by comparing a time against their parsed start and end
 * dates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TownMasterModel : BaseModel {
	public TownMasterModel.Param result = new TownMasterModel.Param();
	public class Param {
		public int fieldXMax;

		public int fieldZMax;

		public int carpenterNumMax;

		public int skipCrystalPerSecond;

		public List<TownMasterModel.Buildable> cityBuildableMasterArr = new List<TownMasterModel.Buildable>();

		public List<BuildingModel.Param> cityBuildingMasterArr = new List<BuildingModel.Param>();

		public List<TownMasterModel.RegionInfo> cityRegionMasterArr = new List<TownMasterModel.RegionInfo>();

		public List<TownMasterModel.RegionPos> cityPosMasterArr = new List<TownMasterModel.RegionPos>();

		public List<TownMasterModel.UnionInfo> cityBuildingUnionMasterArr = new List<TownMasterModel.UnionInfo>();

		public List<TownMasterModel.BuildingBonus> cityBuildingBonusMasterArr = new List<TownMasterModel.BuildingBonus>();

		public List<TownMasterModel.TradeShopInfo> cityTradeShopBuildingMasterArr = new List<TownMasterModel.TradeShopInfo>();

		/// <summary>
		/// Lives on Param as a static, not on a request class as in the other models.
		/// </summary>
		public static string path = "ajax/city/master";

		/// <summary>
		/// True only when the buildable, building and position tables all hold entries; the region,
		/// union, bonus and trade shop tables may be empty. Each list starts allocated, so Count
		/// does not hit null unless decoding replaces a list with null.
		/// </summary>
		public bool IsValid()
		{
			return this.cityBuildableMasterArr.Count != 0 && this.cityBuildingMasterArr.Count != 0 && this.cityPosMasterArr.Count != 0;
		}

		/// <summary>
		/// Returns the first union whose build materials include id bId, so it finds the recipe
		/// that uses that building rather than the union whose own bId matches. For example, a
		/// union with bId 50 and build [{id 10}, {id 11}] is returned for GetUnionData(10). Returns
		/// null when nothing matches, and a union whose build list is null makes the inner loop
		/// throw.
		/// </summary>
		public TownMasterModel.UnionInfo GetUnionData(int bId)
		{
			foreach (TownMasterModel.UnionInfo unionInfo in this.cityBuildingUnionMasterArr)
			{
				foreach (TownMasterModel.UnionMaterial material in unionInfo.build)
				{
					if (material.id == bId)
					{
						return unionInfo;
					}
				}
			}
			return null;
		}
	}

	public class Buildable
	{
		public int level;

		public int bId;

		public int bLevel;

		public int bNum;
	}

	public class RegionInfo
	{
		public int id;

		public int carpenterNum;

		public int carpenter1PosX;

		public int carpenter1PosZ;

		public int carpenter2PosX;

		public int carpenter2PosZ;

		public int carpenter3PosX;

		public int carpenter3PosZ;

		public int carpenter4PosX;

		public int carpenter4PosZ;

		public int carpenter5PosX;

		public int carpenter5PosZ;

		/// <summary>
		/// Indexes 0 to 4 map to carpenter slots 1 to 5, so index 2 reads carpenter3PosX and
		/// carpenter3PosZ; any other index sets both outputs to -1.
		/// </summary>
		public void GetCarpenterPos(int index, out int posX, out int posZ)
		{
			switch (index)
			{
			case 0:
				posX = this.carpenter1PosX;
				posZ = this.carpenter1PosZ;
				break;
			case 1:
				posX = this.carpenter2PosX;
				posZ = this.carpenter2PosZ;
				break;
			case 2:
				posX = this.carpenter3PosX;
				posZ = this.carpenter3PosZ;
				break;
			case 3:
				posX = this.carpenter4PosX;
				posZ = this.carpenter4PosZ;
				break;
			case 4:
				posX = this.carpenter5PosX;
				posZ = this.carpenter5PosZ;
				break;
			default:
				posX = -1;
				posZ = -1;
				break;
			}
		}
	}

	public class RegionPos
	{
		public int regionId;

		public int posX;

		public int posZ;

		/// <summary>
		/// Raw int that matches Status, where 0 is Valid and 1 is Road.
		/// </summary>
		public int status;
		public enum Status
		{
			Valid,
			Road,
		}
	}

	public class UnionInfo
	{
		public int bId;

		public int money;

		public List<TownMasterModel.UnionMaterial> build;

		public List<TownMasterModel.UnionMaterial> item;
	}

	public class UnionMaterial
	{
		public int id;

		public int num;
	}

	public class BuildingBonus
	{
		public int bonusId;

		public string name;

		public string description;

		public string iconName;

		public float hpUp;

		public float spUp;

		public float atkUp;

		public float defUp;

		public float hitUp;

		public float agiUp;

		public List<TownMasterModel.BuildingTarget> targetBuildingIds = new List<TownMasterModel.BuildingTarget>();

		/// <summary>
		/// Concatenates without checks, so an iconName of "x" gives
		/// "Building/ThumbnailTextures/x.png", and a null iconName gives
		/// "Building/ThumbnailTextures/.png".
		/// </summary>
		public string GetImagePath()
		{
			return "Building/ThumbnailTextures/" + this.iconName + ".png";
		}
	}

	public class BuildingTarget
	{
		public int buildingId;

		public int value1;
	}

	public class TradeShopInfo
	{
		public class WcatDateTime
		{
			public string date;

			public int timezone_type;

			public string timezone;
		}

		public int bId;

		public string assetName;

		public string helpWebView;

		public TownMasterModel.TradeShopInfo.WcatDateTime tradeStartTime = new TownMasterModel.TradeShopInfo.WcatDateTime();

		public TownMasterModel.TradeShopInfo.WcatDateTime tradeEndTime = new TownMasterModel.TradeShopInfo.WcatDateTime();

		/// <summary>
		/// Open only inside the inclusive window from start to end. A null time object leaves its
		/// bound at DateTime.MinValue, so a missing end closes the window for every real time. The
		/// timezone fields are ignored, and DateTime.Parse throws when a date string is null or
		/// cannot be parsed.
		/// </summary>
		public bool EnableOpenTrade(DateTime nowTime)
		{
			DateTime startTime = DateTime.MinValue;
			DateTime endTime = DateTime.MinValue;
			if (this.tradeStartTime != null)
			{
				startTime = DateTime.Parse(this.tradeStartTime.date);
			}
			if (this.tradeEndTime != null)
			{
				endTime = DateTime.Parse(this.tradeEndTime.date);
			}
			return startTime <= nowTime && nowTime <= endTime;
		}

		/// <summary>
		/// Joins APP_HOST and helpWebView directly, with no separator added between them.
		/// </summary>
		public string GetHelpWebViewUrl()
		{
			return NetworkManager.APP_HOST + this.helpWebView;
		}
	}
}

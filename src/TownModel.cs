/*
 * Holds the city info response for the call at path: ship, sky and music choices, placed
 * buildings, walking cards, town mission state, kept and material buildings, and feature flags.
 * Nested classes describe each list entry, along with requests for a friend's city and for a theme
 * change.
 */
using System;
using System.Collections.Generic;

public class TownModel : BaseModel
{
	public Param result = new Param();
	public static string path = "ajax/city/info";

	public class Param
	{
		public List<string> regionModels = new List<string>();

		public int shipVariation;
		public int shipThemeOrder;
		public string shipModel;

		public string skyModel;
		public string bgmName;

		public List<BuiltBuildingInfo> userCityBuildingArr = new List<BuiltBuildingInfo>();
		public List<WalkCardInfo> walkCardArr = new List<WalkCardInfo>();

		public int carpenterNum;
		public int crystalForCarpenter;
		public int regionId;
		public int enableFriendCity;
		public int enableShopList;
		public int hasTownMission;
		public int hasTownMissionNew;
		public int hasTownMissionClear;

		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();
		public string townMissionAccessToken = string.Empty;
		// 町ミッションの受領期間
		public Param.WcatDateTime townMissionClearExpire = new Param.WcatDateTime();
		// 町ミッションの受領期間（新規クエスト）
		public Param.WcatDateTime townMissionNewExpire = new Param.WcatDateTime();

		public List<KeepInfo> keepList = new List<KeepInfo>();
		public List<MaterialInfo> materialList = new List<MaterialInfo>();
		/// <summary>
		/// Takes the static DefaultMultiBuildingNum (10 unless reassigned) when each Param is
		/// built, so a later reassignment only affects Params created afterwards.
		/// </summary>
		public int buildNum = TownModel.DefaultMultiBuildingNum;

		public bool isExploreOpen;
		public bool exploreTutorial;

		public int enableUnion;
		public int isOpenUnion;
		public int unionOpenLv;

		/// <summary>
		/// True only when shipVariation is exactly 1; 0, 2 or any other value reads as false.
		/// </summary>
		public bool IsVariation	{
			get {
				return shipVariation == 1;
			}
		}

		/// <summary>
		/// Keeps the date as a string plus timezone fields, exactly as received.
		/// </summary>
		public class WcatDateTime {
			public string date;
			public int timezone_type;
			public string timezone;
		}
	}

	public class BuiltBuildingInfo
	{
		public int ubId;
		public int bId;
		public int bLevel;
		public int posX;
		public int posZ;
		public int status;
		public int rotation;
		public string buildRestTime;
		public string spendTime;
		public DateTime updatedTime;

		/// <summary>
		/// New entries start with the local clock time, which Copy replaces with the source's
		/// timestamp.
		/// </summary>
		public BuiltBuildingInfo() {
			updatedTime = DateTime.Now;
		}

		public void Copy(BuiltBuildingInfo info) {
			this.ubId = info.ubId;
			this.bId = info.bId;
			this.bLevel = info.bLevel;
			this.posX = info.posX;
			this.posZ = info.posZ;
			this.status = info.status;
			this.buildRestTime = info.buildRestTime;
			this.spendTime = info.spendTime;
			this.updatedTime = info.updatedTime;
		}
	};

	public class KeepInfo {
		public int bId;
		public int bLevel;
		public int num;
	};

	public class MaterialInfo {
		public int bId;
		public int num;
	};

	public class WalkCardInfo
	{
		public string ucId = 0.ToString();
		public bool evolevFlag;
		public List<EvoluCosts> costs = new List<EvoluCosts>();
		public List<EvoluCosts> costs2 = new List<EvoluCosts>();
		public int greetFlag;
		public CardModel.Param card;

		/// <summary>
		/// 進化ボタン表示フラグ
		/// </summary>
		public bool evolveFlag2;

		/// <summary>
		/// Reads ucId as an unsigned decimal, so the default "0" gives 0 and a non-numeric string
		/// makes UInt64.Parse throw; setting 42 stores "42".
		/// </summary>
		public UInt64 UcId
		{
			get { return UInt64.Parse(ucId); }
			set { ucId = value.ToString(); }
		}
	}

	public class EvoluCosts
	{
		public int iId;
		public string name;
		public int num;
	}

	public class RequestFriendTownInfo
	{
		public static string path = "ajax/city/friendinfo";
		public int friendUserId;
	}

	public static int DefaultMultiBuildingNum = 10;

	public class ComposeMaterial {
		private int bId;
		private int num;
	}

	public class ComposeItem {
		private int bId;
		private int num;
	}

	public class ChangeTheme
	{
		/// <summary>
		/// The default matches the value of ShipThemeOrderType.Unknown.
		/// </summary>
		public int shipThemeOrder = -1;
	}

	/// <summary>
	/// テーマ
	/// </summary>
	public enum ShipThemeOrderType
	{
		/// <summary>
		/// Night takes 1 and Max takes 2 by counting on from None.
		/// </summary>
		None  = 0,
		Night,
		Max,
		Unknown = -1
	}
}

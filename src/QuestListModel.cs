/*
 * Holds the quest list response. result carries the area's locations, quests, helper friends, map
 * gachas, badge status, banners, explore timers and the town mission and nightmare flags. Raw
 * integer flags are read through computed properties such as AreaStatus, ShowNightmare,
 * AllowNightmare and IsEnableCoop. ClampDifficulty turns a requested difficulty into one the
 * current area permits, and URL gives the endpoint.
 */
using System;
using System.Collections.Generic;

public class QuestListModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/quest/list";

	// エリアクリア
	public class AreaClear
	{
		public string areaTalkEventName;
		public CardModel.Param card;
	}

	[Serializable]
	public class Param
	{
		// 画面遷移時の日付
		public class WcatDateTime
		{
			public string date;
			public int timezone_type;
			public string timezone;
		}
		public List<LocationModel.Param> locations = new List<LocationModel.Param>();
		public List<QuestModel.Param> quests = new List<QuestModel.Param>();
		public List<HelperInfo> friends = new List<HelperInfo>();
		public List<LocationGachaModel.Param> mapGachas = new List<LocationGachaModel.Param>();
		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();

		public int areaStatus;
		/// <summary>
		/// The cast is unchecked, so integers outside the enum still pass through.
		/// </summary>
		public AreaModel.Param.Status AreaStatus { get { return (AreaModel.Param.Status)areaStatus; } }

		public AreaClear areaClear;
		public string areaAsset;
		public int hideBG;

		// 町クエスト
		public int hasTownMission;
		public int hasTownMissionNew;
		public int hasTownMissionClear;
		public int showTownMission;
		public string townMissionAccessToken = string.Empty;
		public WcatDateTime townMissionClearExpire = new WcatDateTime();
		public WcatDateTime townMissionNewExpire = new WcatDateTime();

		//nightmare
		public int nmFlag;
		public bool ShowNightmare { get { return nmFlag == 1 ? true : false; } }
		/// <summary>
		/// True only when nmFlag is exactly 1 and the status lies from ClearOnce up to but not
		/// including Maintenance. The range relies on the ordinal order of AreaModel.Param.Status.
		/// </summary>
		public bool AllowNightmare { get { return (nmFlag == 1 && AreaStatus >= AreaModel.Param.Status.ClearOnce && AreaStatus < AreaModel.Param.Status.Maintenance) ? true : false; } }

		//専用背景
		public int switchableBgFlag;
		public int switchBtnFlag;
		public string bgmName = string.Empty;

		public int newsId;

		// バナー
		public class Banner
		{
			public int id;                                                   // Bannerの id
			public string bannerImg = string.Empty;                          // Bannerの画像とURLで使うキー
			public int linkType = (int)LinkTypeIndex.None;                   // Bannerを押したときにとぶ場所
			public int linkValue = (int)-1;                                  // linkTypeによる相対Id
			public WcatDateTime endDate = new WcatDateTime();                // Bannerの表示を終わる日時

			[Serializable]
			public class WcatDateTime
			{
				public string date;
				public int timezone_type;
				public string timezone;
			}

			public LinkTypeIndex LinkType
			{
				get { return (LinkTypeIndex)linkType; }
			}

			public int LinkValue
			{
				get { return linkValue; }
			}

			public DateTime endDateUTC
			{
				// A null endDate or an empty date string yields DateTime.MaxValue, so the banner
				// never ends. Otherwise the text goes through DateTime.Parse, which throws on a
				// malformed string.
				get { return (endDate == null || string.IsNullOrEmpty(endDate.date)) ? DateTime.MaxValue : DateTime.Parse(endDate.date); }
			}

			public string GetImagePath() { return GetImagePath(bannerImg); }

			/// <summary>
			/// Builds the asset path from the key; for example, key b01 gives Area/Banner/b01.png.
			/// </summary>
			public static string GetImagePath(string bannerImg) { return string.Format("Area/Banner/{0}.png", bannerImg); }

			public enum LinkTypeIndex
			{
				/// <summary>
				/// None is -1, so the following members count up from 0 and match the integers
				/// stored in linkType.
				/// </summary>
				None = -1,
				GachaChara,         // キャラ召喚
				GachaWeapon,        // 武器召喚
				Item,               // アイテム召喚
				EventQuest,         // 降臨クエスト
				Portal,             // 降臨
				News,               // お知らせ
				Shop,               // ショップ
				Area,               // 町クエ
			}
		}
		public List<Banner> banner = new List<Banner>();

		// 攻略完了ID
		public List<int> exLeftTime = new List<int>();
		/// <summary>
		/// Counts the entries equal to zero; for example, [0, 300, 0] gives 2.
		/// </summary>
		public int ExploreCompleteNum { get { return exLeftTime.FindAll(time => { return time == 0; }).Count; } }

		/// <summary>
		/// 引数で指定されたエリアの難易度に応じて、Hard以上の場合はHardやNightmareのフラグをチェックして、実際に設定可能な難易度を返す
		/// </summary>
		public AreaModel.Param.Difficulty ClampDifficulty( AreaModel.Param.Difficulty testDifficulty )
		{
			// Anything other than an allowed Hard or Nightmare falls back to Normal, including
			// Normal itself. The checks read GlobalDataManager's m_CurrentArea rather than this
			// instance, so that area, and its questList for Nightmare, must be set before calling.
			AreaModel.Param.Difficulty reDifficulty = AreaModel.Param.Difficulty.Normal;

			switch ( testDifficulty )
			{
			case AreaModel.Param.Difficulty.Hard:
				if ( Singleton<GlobalDataManager>.I.m_CurrentArea.hasAreaCleard )
				{
					reDifficulty = AreaModel.Param.Difficulty.Hard;
				}
				break;

			case AreaModel.Param.Difficulty.Nightmare:
				// Nightmare drops to Hard when nightmare is not allowed but the area is cleared,
				// and to Normal otherwise. For example, nmFlag 0 on a cleared area returns Hard.
				if ( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare )
				{
					reDifficulty = AreaModel.Param.Difficulty.Nightmare;
				}
				else if ( Singleton<GlobalDataManager>.I.m_CurrentArea.hasAreaCleard )
				{
					reDifficulty = AreaModel.Param.Difficulty.Hard;
				}
				break;

			}

			return reDifficulty;
		}

		// Multi表示フラグ.
		public int multiFlag = 0;
		/// <summary>
		/// Any positive multiFlag enables coop, not only 1.
		/// </summary>
		public bool IsEnableCoop { get { return multiFlag > 0; } }

		// アップデート推奨の際に画面にバージョンを表示するため
		public string recommendUpdateVersionName = string.Empty;
	}
}

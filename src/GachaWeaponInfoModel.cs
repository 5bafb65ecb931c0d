/*
 * Holds the weapon gacha list reply from URL, along with a terms string. Each Info mirrors one
 * gacha entry with its own link, id and ad placement enums, plus path and URL helpers and the
 * weapons it advertises. WeaponAd derives a weapon type from its id and counts its filled skill
 * slots.
 */
using System.Collections.Generic;
using System;

public class GachaWeaponInfoModel : BaseModel
{
	public GachaWeaponInfoModel.Param result = new GachaWeaponInfoModel.Param();
	public static string URL = "ajax/gacha/weaponinfo";


	[Serializable]
	public class Param
	{
		public List<Info> gachaMasterList = new List<Info>();
		public string termsRune = string.Empty;


		public class Info
		{
			public int id;
			public int crystalNum;
			public int weaponType;
			public int num;
			public int chanceNum;
			public int chanceRarity;
			public int adPlacementType;

			public string name = string.Empty;
			public string description = string.Empty;
			public string bannerImg = string.Empty;
			public string buttonImg = string.Empty;

			/// <summary>
			/// Starts at STORY (3) rather than 0, so it stays STORY unless a value is assigned.
			/// </summary>
			public int linkType = (int)LINK_TYPE.STORY;
			public string linkUrl = string.Empty;

			public List<WeaponAd> weaponAds = new List<WeaponAd>();


			/** url */
			public string PathBannerImg { get { return "TexturesDL/Gacha/Banner/" + this.bannerImg; } }

			/** url */
			public string PathButtonImg { get { return "TexturesDL/Gacha/Button/" + this.buttonImg; } }

			public LINK_TYPE LinkType { get { return (LINK_TYPE)this.linkType; } }

			/// <summary>
			/// An empty or null linkUrl falls back to the news notification URL. Otherwise the path
			/// is appended to the app host.
			/// </summary>
			public string NewsLinkUrl { get { return ((string.IsNullOrEmpty(this.linkUrl)) ? GlobalDataManager.NotificationUrl_News : NetworkManager.APP_HOST + this.linkUrl); } }

			public enum LINK_TYPE
			{
				NONE		= 0,
				NEWS		= 1,
				EXE_GACHA	= 2,
				STORY 		= 3,
			}

			/// <summary>
			/// These ids differ from those in GachaMaster: JUWEL_SINGLE is 1 here but 2 there.
			/// </summary>
			public GACHA_INDEX Id { get { return (GACHA_INDEX)this.id; } }

			public enum GACHA_INDEX
			{
				JUWEL_SINGLE	= 1,	// ジュエル1回引き
				CRYSTAL10		= 3,	// クリスタル10回引き
				JUWEL_WEAPON_5	= 70,	// ジュエル装備ガチャ
				JUWEL_WEAPON_10	= 80,	// ジュエル装備ガチャ10回連
				TUTORIAL		= 100,	// 味見ガチャ
			}

			/// <summary>
			/// Only 0 maps to Top, and any other value maps to ImmediatelyAbove.
			/// </summary>
			public AD_PLACEMENT_TYPE AdPlacementType { get { return ((adPlacementType == 0) ? GachaWeaponInfoModel.Param.Info.AD_PLACEMENT_TYPE.Top : GachaWeaponInfoModel.Param.Info.AD_PLACEMENT_TYPE.ImmediatelyAbove); } }

			public enum AD_PLACEMENT_TYPE
			{
				Top				= 0,	// 一番上（既存）
				ImmediatelyAbove	= 1,	// 引くボタンの直前（新規）
			}


			public class WeaponAd
			{
				public int wId;
				public int rar = 0;
				public string name;
				public int maxAtk;
				public int maxDef;
				public int maxHit;
				public int maxAgi;
				public int elem;
				public int elemAtk;
				public int stat;
				public int statLv;
				public int wsType1;
				public int wsId1;
				public string wsName1;
				public int wsType2;
				public int wsId2;
				public string wsName2;
				public int wsType3;
				public int wsId3;
				public string wsName3;
				public int wsType4;
				public int wsId4;
				public string wsName4;

				public string uwId = (0).ToString();


				public Refer.WeaponType type
				{
					// Takes the fifth digit from the right. For example, a wId of 123456 gives
					// 123456 / 10000 = 12, and 12 % 10 = 2.
					get { return (Refer.WeaponType)((this.wId / 10000) % 10); }
				}

				/** スキル数を取得します */
				public int SkillCount
				{
					get
					{
						// Counting stops at the first zero type, so a filled slot after a zero is
						// not counted. For example, types 5, 0, 7 give 1.
						if (this.wsType1 == 0) return 0;
						if (this.wsType2 == 0) return 1;
						if (this.wsType3 == 0) return 2;
						if (this.wsType4 == 0) return 3;
						return 4;
					}
				}
			}
		}
	}
}

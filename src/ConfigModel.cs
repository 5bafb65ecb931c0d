/*
 * The player's options, saved on the device: volumes, camera, the layout of the in-game buttons,
 * graphics and the sort and filter choices of the unit, weapon and accessory lists.
 */
using System;

public class ConfigModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public enum HandednessType
		{
			R = 0,
			L,
		}

		public enum SkillButtonPos
		{
			Unknown = -1,
			R = 0,
			L,
		}

		public enum MiniMapPos
		{
			Unknown = -1,
			R = 0,
			L,
		}

		public enum FriendIconPos
		{
			Unknown = -1,
			R = 0,
			L,
		}

		public enum SkillActivateType
		{
			Button = 0,
			Slide,
			Both,
		}

		public enum NoHelperLocation
		{
			Up = 0,
			Down,
		}

		public enum GraphicsModeType
		{
			Quality = 0,
			Performance,
		}

		/// <summary>
		/// cameraShake holds the OS-like level 0 to 3; any level above 0 shakes.
		/// </summary>
		public enum CameraShakeType
		{
			None = 0,
			Weak,
			Middle,
			Strong,
		}

		public enum SortOrder
		{
			Asc = 0,
			ASC = 0,
			Desc,
		}

		public enum SortOrderAccessory
		{
			Asc = 0,
			ASC = 0,
			Desc,
		}

		public enum SortTypeCharacter
		{
			Date = 0,
			Level,
			Rare,
			Cost,
			HP,
			SP,
			ATK,
			DEF,
			HIT,
			Total,
			Style,
			Tribe,
			Love,
			Exceed,
		}

		public enum SortTypeWeapon
		{
			Date = 0,
			Level,
			Rare,
			ATK,
			DEF,
			HIT,
			Total,
			Style,
			Evol,
			Sell,
		}

		public enum SortTypeAccessory
		{
			Date = 0,
			Rare,
			NameId,
			Favorite,
			Sell,
		}

		/// <summary>
		/// Weapon kinds share Refer.WeaponType's numbers; a rarity r filters as 10 + r.
		/// </summary>
		public enum FilterTypeCharacter
		{
			Sword = 1,
			Axe,
			Bow,
			Rod,
			Glove,
			Spear,
			DoubleSword,
			RiderLance,
			Rare1 = 11,
			Rare2,
			Rare3,
			Rare4,
			Rare5,
			Rare6,
		}

		public enum FilterTypeWeapon
		{
			Sword = 1,
			Axe,
			Bow,
			Rod,
			Glove,
			Spear,
			DoubleSword,
			RiderLance,
			Rare1 = 11,
			Rare2,
			Rare3,
			Rare4,
			Rare5,
			Rare6,
		}

		public enum FilterTypeAccessory
		{
			Rare1 = 11,
			Rare2,
			Rare3,
			Rare4,
			Rare5,
			Rare6,
		}

		private const int RARITY_FILTER_BEGIN = 11;

		public static bool IsWeaponFilter_Of_FilterTypeWeapon(FilterTypeWeapon type)
		{
			return (int)type < RARITY_FILTER_BEGIN;
		}

		public static bool IsRarityFilter_Of_FilterTypeWeapon(FilterTypeWeapon type)
		{
			return (int)type >= RARITY_FILTER_BEGIN;
		}

		public static bool IsRarityFilter_Of_FilterTypeAccessory(FilterTypeAccessory type)
		{
			return (int)type >= RARITY_FILTER_BEGIN;
		}

		public float volumeBgm = 0.8f;
		public float volumeSe = 0.8f;
		public float volumeVoice = 0.8f;

		public float cameraSlide = 0.5f;
		public float cameraRotate = 0.5f;
		public float cameraDefaultDistanceRate = 0.5f;
		public bool cameraZoom = true;
		public bool cameraAttackHitZoomIn = true;
		public int cameraShake = 3;

		public HandednessType handednessType = HandednessType.R;
		public SkillButtonPos skillButton = SkillButtonPos.R;
		public MiniMapPos miniMap = MiniMapPos.R;
		public FriendIconPos friendIcon = FriendIconPos.L;
		public SkillActivateType skillActivateType = SkillActivateType.Both;
		public NoHelperLocation noHelperLocation = NoHelperLocation.Up;
		public GraphicsModeType graphicsMode = GraphicsModeType.Quality;

		/// <summary>
		/// 0 runs at 30 frames a second, 1 at 60.
		/// </summary>
		public float qualityFPS = 1.0f;

		public bool isValidSkillProduction = true;
		public bool isShowExploreShortCut = true;
		public bool isShowTownMissionShortCut;
		public bool isAlwaysRandomMatching;
		public bool isLowMemoryMode;

		/// <summary>
		/// Set from the log-in reply: non-zero when the server delivers the voice and sound-effect
		/// assets to this player.
		/// </summary>
		public int SE_VOICES = 1;

		public CameraShakeType CameraShake
		{
			get { return (CameraShakeType)cameraShake; }
		}

		public bool IsSkillButtonLeft
		{
			get { return skillButton == SkillButtonPos.L; }
		}

		public bool IsMiniMapLeft
		{
			get { return miniMap == MiniMapPos.L; }
		}

		public bool IsFriendIconLeft
		{
			get { return friendIcon == FriendIconPos.L; }
		}

		public bool ShowSkillActivateShortcut
		{
			get { return skillActivateType != SkillActivateType.Button; }
		}

		public bool IsRenderingAll
		{
			get { return graphicsMode == GraphicsModeType.Quality; }
		}

		public bool IsSEAssetLoad
		{
			get { return SE_VOICES != 0; }
		}

		public int GetTargetFrameRate()
		{
			return qualityFPS < 0.5f ? 30 : 60;
		}
	}
}

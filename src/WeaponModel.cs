/*
 * Describes a weapon record and derives display and loading data from it. Param holds one weapon's
 * stats and up to four skill slots. Its helpers map wId, elem, stat and rar to sprite names,
 * localized text and asset paths. GetMotionPathInGame walks action skills through
 * ActionSkillTable, AttackTable and CharacterManager to collect animation paths. The static
 * WeaponModel methods build prefab and thumbnail paths, pick a default weapon from the global
 * environment, and copy skill details onto a Param. They also select evolution materials from the
 * player's stock weapons, leaving out any weapon equipped in a deck and the weapon being evolved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponModel : BaseModel
{

	[Serializable]
	public class Param
	{
		/// <summary>
		/// Read through mTradeType, which maps the raw tradeType integer onto these members.
		/// </summary>
		public enum TradeType
		{
			NotCovered = 0,
			IsTarget = 1,
			IsExchanged = 2
		}

		/// <summary>
		/// Prefix and suffix that turn an animation name into an asset path, e.g. atk01 becomes
		/// Character/Animations/Player/atk01.anim.
		/// </summary>
		private const string motionPath = "Character/Animations/Player/";
		private const string motionExtention = ".anim";

		/// <summary>
		/// Weapon master id whose digits carry meaning: evolStep reads its last digit and
		/// WeaponType its fifth digit from the right.
		/// </summary>
		public int wId;
		public int rar;
		public int level;
		public int levelMax;
		public int cMoney;
		public int sMoney;
		public int eMoney;
		public int evolMax;
		public int evolve;

		public string evolveName;
		public bool favorite;
		public int abil;
		public int elem;
		public int elemAtk;
		public int knockBack;
		public int faint;
		public int stat;
		public int statLv;
		public int statGain;
		public int statVal1;
		public int statVal2;
		public int atk;
		public int def;
		public int hit;
		public int agi;

		/// <summary>
		/// Skill slot 1; slots 2 to 4 repeat this layout with the slot number as the last digit of
		/// each field name, and a wsType of 0 marks a slot as empty for HasWewponSkill and
		/// SkillCount.
		/// </summary>
		public int wsType1;
		public int wsId1;
		public string wsName1;
		public string wsDesc1;
		public int wsDType1;
		public XorInt wsPType1;
		public XorInt wsNum11;
		public XorInt wsNum21;
		public XorInt wsNum31;
		public XorInt wsNum41;
		public int wsSp1;
		public float wsRange1;
		public int wsCancel1;
		public int wsRecast1;
		public int wsHitFlg1;

		public int wsType2;
		public int wsId2;
		public string wsName2;
		public string wsDesc2;
		public int wsDType2;
		public XorInt wsPType2;
		public XorInt wsNum12;
		public XorInt wsNum22;
		public XorInt wsNum32;
		public XorInt wsNum42;
		public int wsSp2;
		public float wsRange2;
		public int wsCancel2;
		public int wsRecast2;
		public int wsHitFlg2;

		public int wsType3;
		/// <summary>
		/// From slot 3 on the id is an XorInt, so callers cast it to int as GetMotionPathInGame
		/// does.
		/// </summary>
		public XorInt wsId3;
		public string wsName3;
		public string wsDesc3;
		public int wsDType3;
		public XorInt wsPType3;
		public XorInt wsNum13;
		public XorInt wsNum23;
		public XorInt wsNum33;
		public XorInt wsNum43;
		public int wsSp3;
		public float wsRange3;
		public int wsCancel3;
		public int wsRecast3;
		public int wsHitFlg3;

		public int wsType4;
		public XorInt wsId4;
		public string wsName4;
		public string wsDesc4;
		public int wsDType4;
		public XorInt wsPType4;
		public XorInt wsNum14;
		public XorInt wsNum24;
		public XorInt wsNum34;
		public XorInt wsNum44;
		public int wsSp4;
		public float wsRange4;
		public int wsCancel4;
		public int wsRecast4;
		public int wsHitFlg4;


		public int exclusiveUseCardId;
		/// <summary>
		/// Raw trade flag; mTradeType maps 1 and 2 to members and anything else to NotCovered.
		/// </summary>
		public int tradeType;

		/// <summary>
		/// Unique id kept as a decimal string; UwId parses it, and the material search treats the
		/// string "0" on deck units as no weapon.
		/// </summary>
		public string uwId = 0.ToString();
		public string name = string.Empty;
		public List<EvolveItemParam> itemCost = new List<EvolveItemParam>();
		/// <summary>
		/// The fifth and sixth numeric values of each slot start at -1, and AddDetails does not
		/// overwrite them.
		/// </summary>
		public XorInt wsNum51 = (XorInt)(-1);
		public XorInt wsNum61 = (XorInt)(-1);
		public XorInt wsNum52 = (XorInt)(-1);
		public XorInt wsNum62 = (XorInt)(-1);
		public XorInt wsNum53 = (XorInt)(-1);
		public XorInt wsNum63 = (XorInt)(-1);
		public XorInt wsNum54 = (XorInt)(-1);
		public XorInt wsNum64 = (XorInt)(-1);

		public string exclusiveUseCardName = string.Empty;

		public Param()
		{
			// With wId at -1, WeaponType yields 0 because -1 / 10000 truncates to 0, and evolStep
			// yields -1.
			this.wId = -1;
		}

		public UInt64 UwId
		{
			// Throws if uwId is null, not a decimal number, or above UInt64.MaxValue; the default
			// "0" parses to 0.
			get { return UInt64.Parse(this.uwId); }
			set { this.uwId = value.ToString(); }
		}

		// 進化ステップ
		public int evolStep
		{
			// Last decimal digit of wId, e.g. 1234563 gives 3; a negative wId gives zero or a
			// negative step.
			get { return this.wId % 10; }
		}

		// スキルの有無
		public bool HasWewponSkill
		{
			get
			{
				// True when any of the four slots has a nonzero type, even if an earlier slot is
				// empty.
				if (this.wsType1 == 0 && this.wsType2 == 0 && this.wsType3 == 0 && this.wsType4 == 0) 
					return false;
				return true;
			}
		}

		// スキル数
		public int SkillCount
		{
			get
			{
				// Counts filled slots from slot 1 up to the first empty one, so types 1, 0, 1, 0
				// give 1 while HasWewponSkill is true.
				if (this.wsType1 == 0)
					return 0;
				else if (this.wsType2 == 0)
					return 1;
				else if (this.wsType3 == 0)
					return 2;
				else if (this.wsType4 == 0)
					return 3;
				else
					return 4;
			}
		}

		public TradeType mTradeType
		{
			get
			{
				if (this.tradeType == 1)
				{
					return TradeType.IsTarget;
				}
				if (this.tradeType == 2)
				{
					return TradeType.IsExchanged;
				}
				return TradeType.NotCovered;
			}
		}
		public bool IsValidDetail()
		{
			return true;
		}
		public int weaponId
		{
			get { return this.wId; }
			set { this.wId = value; }
		}
		public int rarity
		{
			get { return this.rar; }
			set { this.rar = value; }
		}
		public int attack
		{
			get { return this.atk; }
			set { this.atk = value; }
		}
		public int defense
		{
			get { return this.def; }
			set { this.def = value; }
		}
		public Refer.WeaponType WeaponType
		{
			// Fifth digit from the right of wId, e.g. 1234563 / 10000 = 123 and 123 % 10 = 3, cast
			// to Refer.WeaponType.
			get { return (Refer.WeaponType)(this.wId / 10000 % 10); }
		}
		public Refer.WeaponAttribute WeaponAttribute
		{
			// Casts abil without a range check, so values outside the enum pass through as unnamed
			// members.
			get { return (Refer.WeaponAttribute)this.abil; }
		}
		public Refer.WeaponAttribute AttackType
		{
			get { return this.WeaponAttribute; }
		}
		public string GetModelPath(bool isSub = false)
		{
			// Delegates to the static path builder with this weapon's wId.
			return WeaponModel.GetModelPath(this.wId, isSub);
		}
		public string GetImagePath()
		{
			return WeaponModel.GetImagePath(this.wId);
		}
		
		public string GetSpriteBGName()
		{
			return WeaponModel.Param.GetSpriteBGName(this.WeaponType);
		}
		public static string GetSpriteBGName(Refer.WeaponType type)
		{
			// Any type not listed falls back to the sword frame.
			switch (type)
			{
			case Refer.WeaponType.Sword:
				return "pl_weaponframe_swd";
			case Refer.WeaponType.Glove:
				return "pl_weaponframe_glv";
			case Refer.WeaponType.Axe:
				return "pl_weaponframe_axe";
			case Refer.WeaponType.Spear:
				return "pl_weaponframe_lnc";
			case Refer.WeaponType.Bow:
				return "pl_weaponframe_bow";
			case Refer.WeaponType.Rod:
				return "pl_weaponframe_rod";
			case Refer.WeaponType.DoubleSword:
				return "pl_weaponframe_wswd";
			case Refer.WeaponType.RiderLance:
				return "pl_weaponframe_ride";
			default :
				return "pl_weaponframe_swd";
			}
		}
		public string GetSpriteElmName()
		{
			return WeaponModel.Param.GetSpriteElmName(this.WeaponType);
		}
		public static string GetSpriteElmName(Refer.WeaponType type)
		{
			// Any type not listed falls back to the sword icon.
			switch (type)
			{
			case Refer.WeaponType.Sword:
				return "elm_swd";
			case Refer.WeaponType.Glove:
				return "elm_glv";
			case Refer.WeaponType.Axe:
				return "elm_axe";
			case Refer.WeaponType.Spear:
				return "elm_lnc";
			case Refer.WeaponType.Bow:
				return "elm_bow";
			case Refer.WeaponType.Rod:
				return "elm_rod";
			case Refer.WeaponType.DoubleSword:
				return "elm_wswd";
			case Refer.WeaponType.RiderLance:
				return "elm_ride";
			default :
				return "elm_swd";
			}
		}
		public string GetRarityStarSpriteName(bool isLargeSize = false)
		{
			// The 00 format pads rarity to two digits, e.g. rarity 5 gives icn_raritystar_05 or
			// icn_raritystar_m_05.
			return isLargeSize ? string.Format("icn_raritystar_m_{0:00}", this.rarity) : string.Format("icn_raritystar_{0:00}", this.rarity);
		}
		public string GetRarityFrameSpriteName()
		{
			// Rarity 4 and below use the normal frame, 5 and up the rare frame.
			return this.rarity <= 4 ? "pl_weaponframe_normal" : "pl_weaponframe_rare";
		}
		public string GetSpriteElementName()
		{
			return WeaponModel.Param.GetSpriteElementName(this.elem);
		}
		public static string GetSpriteElementName(int value)
		{
			// Values outside the five listed elements, including 0, give an empty sprite name.
			switch (value)
			{
				case (int)Refer.WeaponElement.Fire:
					return "txt_fire";
				case (int)Refer.WeaponElement.Water:
					return "txt_water";
				case (int)Refer.WeaponElement.Thunder:
					return "txt_thunder";
				case (int)Refer.WeaponElement.Dark:
					return "txt_dark";
				case (int)Refer.WeaponElement.Light:
					return "txt_light";
				default:
					return String.Empty;
			}
		}
		public string GetElementName()
		{
			return WeaponModel.Param.GetElementName(this.elem);
		}
		public static string GetElementName(int value)
		{
			// Looks up localized text through MessageManager; other values give an empty string.
			switch (value)
			{
				case (int)Refer.WeaponElement.Fire:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ELEMENT_FIRE);
				case (int)Refer.WeaponElement.Water:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ELEMENT_WATER);
				case (int)Refer.WeaponElement.Thunder:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ELEMENT_THUNDER);
				case (int)Refer.WeaponElement.Dark:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ELEMENT_DARK);
				case (int)Refer.WeaponElement.Light:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ELEMENT_LIGHT);
				default:
					return String.Empty;
			}
		}
		public bool HasElementDamage()
		{
			return WeaponModel.Param.HasElementDamage(this.elem);
		}
		public static bool HasElementDamage(int value)
		{
			// True only for values from 1 up to the int value of Refer.WeaponElement.Light, so 0
			// and negatives mean no element.
			return 0 < value && value <= (int)Refer.WeaponElement.Light;
		}
		public string GetBadStatusLvText()
		{
			return WeaponModel.Param.GetBadStatusLvText(this.statLv);
		}
		public static string GetBadStatusLvText(int _statLv)
		{
			// The {0,2} format right-aligns the level in two characters, e.g. statLv 3 appends "
			// 3" to the level label.
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + string.Format("{0,2}", _statLv);
		}
		public string GetBadStatusName()
		{
			return WeaponModel.Param.GetBadStatusName(this.stat);
		}
		public static string GetBadStatusName(int value)
		{
			// Returns empty before MessageManager is available, so none of the lookups below run.
			if (!Singleton<MessageManager>.IsValid())
				return String.Empty;

			// Only the seven listed types get their own text; any other value, including 0, gets
			// the WEAPON_ADDEFFECT_NONE text.
			switch (value)
			{
				case (int)Refer.Element_BreakType.Burning:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_BURNING);
				case (int)Refer.Element_BreakType.Slow:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_SLOWDOWN);
				case (int)Refer.Element_BreakType.Shock:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_SHOCK);
				case (int)Refer.Element_BreakType.Poison:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_POISON);
				case (int)Refer.Element_BreakType.Darkness:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_DARKNESS);
				case (int)Refer.Element_BreakType.Freeze:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_FREEZE);
				case (int)Refer.Element_BreakType.DevilFreeze:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_DEVIL_FREEZE);
				default:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_NONE);
			}
		}
		public string GetSpriteBadStatusName()
		{
			return WeaponModel.Param.GetSpriteBadStatusName(this.stat);
		}
		public static string GetSpriteBadStatusName(int value)
		{
			// Nine break types have sprites; any other value gives an empty name.
			switch (value)
			{
				case (int)Refer.Element_BreakType.Burning:
					return "txt_burning";
				case (int)Refer.Element_BreakType.Slow:
					return "txt_slow";
				case (int)Refer.Element_BreakType.Shock:
					return "txt_shock";
				case (int)Refer.Element_BreakType.Poison:
					return "txt_poison";
				case (int)Refer.Element_BreakType.Darkness:
					return "txt_darkness";
				case (int)Refer.Element_BreakType.Freeze:
					return "txt_freeze";
				case (int)Refer.Element_BreakType.Petrification:
					return "txt_petrification";
				case (int)Refer.Element_BreakType.Sleep:
					return "txt_sleep";
				case (int)Refer.Element_BreakType.DevilFreeze:
					return "txt_devil_freeze";
				default:
					return String.Empty;
			}
		}
		public bool HasBadStatus()
		{
			return WeaponModel.Param.HasBadStatus(this.stat);
		}
		public static bool HasBadStatus(int value)
		{
			// Any positive stat counts as a bad status; 0 and negatives do not.
			return 0 < value;
		}


		public List<string> GetMotionPathInGame() {

			// Slots are scanned from 1 to 4 and only those with wsType 1 are loaded; paths are not
			// deduplicated, so an animation used twice appears twice.
			List<string> motionPaths = new List<string>();

			if (wsType1 == 1) {
				AddActionSkillMotionPath(wsId1, motionPaths);
			}
			if (wsType2 == 1) {
				AddActionSkillMotionPath(wsId2, motionPaths);
			}
			if (wsType3 == 1) {
				AddActionSkillMotionPath((int)wsId3, motionPaths);
			}
			if (wsType4 == 1) {
				AddActionSkillMotionPath((int)wsId4, motionPaths);
			}

			return motionPaths;
		}

		/// <summary>
		/// Appends to the caller's list rather than returning one; an id missing from
		/// ActionSkillTable adds nothing.
		/// </summary>
		private void AddActionSkillMotionPath(int actionSkillId, List<string> motionPaths) {

			if (ActionSkillTable.Datas.ContainsKey(actionSkillId)) {
				ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[actionSkillId];

				//アニメーションリソースの読み込みが必要なのはattackIdが持つactionId
				foreach (int i in actionSkill.attackIds) {
					// Attack ids missing from AttackTable are skipped, so one bad id does not stop
					// the rest of the skill.
					if (!AttackTable.Datas.ContainsKey(i)) {
						continue;
					}

					// When LoadAction returns null this attack contributes no paths.
					var actionObject = Singleton<CharacterManager>.I.LoadAction(AttackTable.Datas[i].actionId);
					if (actionObject != null) {
						ActionObjectTable aot = (ActionObjectTable)actionObject;
						foreach (ActionObject ao in aot.actionObjects) {
							//アニメーション指定がない場合は、読まないようにする。
							if (string.IsNullOrEmpty(ao.animeName)) {
								continue;
							}
							//アニメーションの読み込みは読み込んでいる本体を読み込むようにする。
							//ファイルはPath指定にすり替えているので、予めpath名を指定しておく
							motionPaths.Add(motionPath + ao.animeName + motionExtention);

							//タッチ行動の場合はタッチバリエーション文字列を追加する
							if (actionSkill.Touchable && ao != null) {
								// Adds one entry per touch variation, e.g. animeName atk01 with
								// TouchActionLength 2 adds atk01_tap_0 and atk01_tap_1.
								for (int touchCount = 0; touchCount < actionSkill.TouchActionLength; touchCount++) {
									string touchMotion = ao.animeName + "_tap_" + touchCount;
									motionPaths.Add(touchMotion);
								}
							}
						}
					}
				}
			}
		}
	}

	[Serializable]
	public class EvolveItemParam
	{
		/// <summary>
		/// Selected by the raw type field through Type_.
		/// </summary>
		public enum EvoItemType
		{
			Item = 0,
			Weapon = 1
		}
		public int iId;
		public string name = string.Empty;
		/// <summary>
		/// Count the material search keeps when it cuts its candidate list.
		/// </summary>
		public int num;
		public int type;

		public EvolveItemParam()
		{
		}

		public EvolveItemParam.EvoItemType Type_
		{
			// Unchecked cast, so a type other than 0 or 1 yields an unnamed member that
			// GetImagePath treats as Item.
			get { return (EvolveItemParam.EvoItemType)this.type; }
		}

		// アイテム画像のファイルパスを取得する
		public string GetImagePath()
		{
			// Only Weapon uses the weapon thumbnail path; Item and any other value use ItemModel's
			// path.
			switch (this.Type_)
			{
			case EvolveItemParam.EvoItemType.Weapon:
				return WeaponModel.GetImagePath(this.iId);
			case EvolveItemParam.EvoItemType.Item:
			default:
				return ItemModel.GetImagePath(this.iId);
			}
		}
	}

	/// <summary>
	/// Weapon data filled from a response; null until assigned.
	/// </summary>
	public WeaponModel.Param result;

	public WeaponModel()
	{
	}
	
	public static string GetModelPath(int weaponId, bool isSub = false)
	{
		// D8 pads the id to eight digits, e.g. 1234563 gives Weapon/Prefabs/wep_01234563.prefab,
		// or wep_01234563_sub.prefab when isSub is true.
		string path = string.Format("Weapon/Prefabs/wep_{0:D8}", weaponId);
		if (isSub)
		{
			path += "_sub";
		}
		path += ".prefab";
		return path;
	}
	
	public static string GetImagePath(int weaponId)
	{
		// Uses the same eight-digit padding as GetModelPath, so a weapon's model and thumbnail
		// share the wep_ name.
		return string.Format("Weapon/ThumbnailTextures/wep_{0:D8}.png", weaponId);
	}
	
	public static WeaponModel.Param GetDefaultWeapon(Refer.WeaponType weaponType)
	{
		// Weapon types map to list positions starting at 1, e.g. type 3 reads index 2; the clamp
		// sends 0 or lower to the first entry and larger types to the last, but the list must hold
		// at least one weapon or the indexer throws.
		int index = (int)weaponType - 1;
		index = Mathf.Clamp(index, 0, Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons.Count - 1);
		return Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons[index];
	}
	
	public static WeaponModel.Param AddDetails(WeaponModel.Param p, DeckUserCardDetailWeaponSkillModel.WeaponDetail detail)
	{
		// A null detail leaves p untouched and returns it.
		if (detail == null)
		{
			return p;
		}
		DeckUserCardDetailWeaponSkillModel.WeaponDetail weaponDetail = detail;
		// Writes into p itself and returns the same instance; slot types, names, DType, PType and
		// wsNum values are not copied.
		p.wsId1 = weaponDetail.wsId1;
		p.wsDesc1 = weaponDetail.wsDesc1;
		p.wsSp1 = weaponDetail.wsSp1;
		p.wsRange1 = weaponDetail.wsRange1;
		p.wsCancel1 = weaponDetail.wsCancel1;
		p.wsRecast1 = weaponDetail.wsRecast1;
		p.wsHitFlg1 = weaponDetail.wsHitFlg1;
		p.wsId2 = weaponDetail.wsId2;
		p.wsDesc2 = weaponDetail.wsDesc2;
		p.wsSp2 = weaponDetail.wsSp2;
		p.wsRange2 = weaponDetail.wsRange2;
		p.wsCancel2 = weaponDetail.wsCancel2;
		p.wsRecast2 = weaponDetail.wsRecast2;
		p.wsHitFlg2 = weaponDetail.wsHitFlg2;
		// Slots 3 and 4 store ids as XorInt, hence the casts.
		p.wsId3 = (XorInt)weaponDetail.wsId3;
		p.wsDesc3 = weaponDetail.wsDesc3;
		p.wsSp3 = weaponDetail.wsSp3;
		p.wsRange3 = weaponDetail.wsRange3;
		p.wsCancel3 = weaponDetail.wsCancel3;
		p.wsRecast3 = weaponDetail.wsRecast3;
		p.wsHitFlg3 = weaponDetail.wsHitFlg3;
		p.wsId4 = (XorInt)weaponDetail.wsId4;
		p.wsDesc4 = weaponDetail.wsDesc4;
		p.wsSp4 = weaponDetail.wsSp4;
		p.wsRange4 = weaponDetail.wsRange4;
		p.wsCancel4 = weaponDetail.wsCancel4;
		p.wsRecast4 = weaponDetail.wsRecast4;
		p.wsHitFlg4 = weaponDetail.wsHitFlg4;
		return p;
	}
	
	public static List<WeaponModel.Param> GetEvolveMaterialsForWeapon(WeaponModel.Param weaponToEvolve)
	{
		List<WeaponModel.Param> materials = new List<WeaponModel.Param>();
		// Each cost entry adds its own cut list in itemCost order; two entries with the same iId
		// draw from the same stock weapons, so one weapon can appear twice.
		foreach (WeaponModel.EvolveItemParam evolveItem in weaponToEvolve.itemCost)
		{
			materials.AddRange(WeaponModel.GetEvolveMaterialsForWeaponList(weaponToEvolve, evolveItem, true));
		}
		return materials;
	}
	
	public static int GetEvolveMaterialsNum(WeaponModel.Param weaponToEvolve, WeaponModel.EvolveItemParam evolveItem)
	{
		// Counts without cutting, so the result is every eligible stock weapon and can exceed
		// evolveItem.num.
		return WeaponModel.GetEvolveMaterialsForWeaponList(weaponToEvolve, evolveItem, false).Count<WeaponModel.Param>();
	}
	
	private static List<WeaponModel.Param> GetEvolveMaterialsForWeaponList(WeaponModel.Param weaponToEvolve, WeaponModel.EvolveItemParam evolveItem, bool shouldCut)
	{
		// Collects uwIds that must not be used: every weapon equipped in any deck, plus the weapon
		// being evolved.
		List<string> disabledUwids = new List<string>();
		Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(delegate(DeckModel.Param deck)
		{
			// "0" marks a unit with no weapon and is left out.
			IEnumerable<string> equippedUwids = from u in deck.units
			where u.UwId != "0"
			select u.UwId;
			disabledUwids.AddRange(equippedUwids);
		});
		disabledUwids.Add(weaponToEvolve.uwId);
		// Candidates must match the cost entry's iId exactly and must not be in the excluded list.
		List<WeaponModel.Param> materials = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindAll((WeaponModel.Param w) => w.wId == evolveItem.iId && !disabledUwids.Contains(w.uwId));
		// Ascending level puts the lowest-level copies first, so the cut keeps those; List.Sort is
		// unstable, so ties have no fixed order.
		materials.Sort(delegate(WeaponModel.Param a, WeaponModel.Param b)
		{
			return a.level.CompareTo(b.level);
		});
		// Trims to the first num entries, e.g. 5 candidates with num 3 runs RemoveRange(3, 2) and
		// keeps the three lowest levels; num 0 empties the list.
		if (shouldCut && materials.Count<WeaponModel.Param>() > evolveItem.num)
		{
			materials.RemoveRange(evolveItem.num, materials.Count<WeaponModel.Param>() - evolveItem.num);
		}
		return materials;
	}
}

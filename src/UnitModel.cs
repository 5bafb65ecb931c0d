/*
 * One deck slot: a card with the weapon and accessory it carries. The server sends the ids; the
 * card, weapon and accessory objects are looked up in the player's stock on first read. The
 * parameters shown and used in battle are the card's, plus the weapon's, plus what the unit's
 * enhance tree adds (sent by the server), plus the town's and the guild's rates, plus the
 * accessory's.
 */
using System;
using System.Collections.Generic;

public class UnitModel : BaseModel
{
	/// <summary>
	/// The plain public fields hold the ids and the enhance-tree values. The m_Cached fields are
	/// filled lazily by the properties below and are not looked up again once set.
	/// </summary>
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Stat rates the town's buildings give this card, by its weapon type and its tribes.
		/// </summary>
		public class TownParamInfo
		{
			/// <summary>
			/// These become fractions in CreateTownParam, so a bonus of 10 percent is stored as
			/// 0.1.
			/// </summary>
			public float hpRate;
			public float spRate;
			public float atkRate;
			public float defRate;
			public float hitRate;
			/// <summary>
			/// agiRate gets only tribe bonuses, because the weapon-type table has no agility entry,
			/// so it starts at 0.
			/// </summary>
			public float agiRate;
		}

		/// <summary>
		/// UeId and UcId read these ids with ulong.Parse, so each must hold a decimal number for
		/// those reads to succeed.
		/// </summary>
		public string ueId = 0.ToString();		// ユーザーデッキ枠ID
		public string ucId = 0.ToString();		// ユーザーカードID
		public string uwId = 0.ToString();		// ユーザー武器ID
		public string uaId = 0.ToString();		// ユーザーアクセサリーID
		public int order = -1;					// デッキ内の位置
		public bool isNpc;

		// 強化ツリーによる加算値
		public int skillAddHp;
		public int skillAddSp;
		public int skillAddAtk;
		public int skillAddDef;
		public int skillAddHit;
		public int skillAddAgi;
		/// <summary>
		/// This is the fraction taken off SP costs in GetSPCostWithPassiveSkill.
		/// </summary>
		public float skillSpCostReductionRate;

		/// <summary>
		/// A cached object stays in use until it is replaced or set to null. Changing an id string
		/// alone does not refresh its cache.
		/// </summary>
		public CardModel.Param m_CachedCard;
		public WeaponModel.Param m_CachedWeapon;
		public AccessoryModel.Param m_CachedAccessory;
		public TownParamInfo m_CachedTownParam;
		/// <summary>
		/// Empty until SetupPassiveSkill runs.
		/// </summary>
		public List<PassiveSkill> m_passiveSkills = new List<PassiveSkill>();

		/// <summary>
		/// The town bonuses of another player (co-op); null uses the player's own.
		/// </summary>
		[NonSerialized]
		public UserStatusModel.AddParameter UserTownParam;

		/// <summary>
		/// True when the slot holds a card.
		/// </summary>
		public bool IsValid()
		{
			// Goes through Card, so a ucId missing from stockCards makes the slot invalid, and
			// each such call searches the stock again.
			return Card != null;
		}

		public ulong UeId
		{
			get { return ulong.Parse(ueId); }
		}

		public ulong UcId
		{
			get { return ulong.Parse(ucId); }
			// Setting the id leaves m_CachedCard alone, so a card already cached is still what
			// Card returns.
			set { ucId = value.ToString(); }
		}

		public string UwId
		{
			get { return uwId; }
			set { uwId = value; }
		}

		public CardModel.Param Card
		{
			get
			{
				// Matches by string equality of ucId. While nothing matches, every read searches
				// the stock again.
				if (m_CachedCard == null)
				{
					m_CachedCard = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(c => c.ucId == ucId);
				}
				return m_CachedCard;
			}
			set
			{
				// Setting null clears the cache but keeps ucId, so the next read looks the old id
				// up again.
				m_CachedCard = value;
				if (value != null)
				{
					ucId = value.ucId;
				}
			}
		}

		public WeaponModel.Param Weapon
		{
			get
			{
				if (m_CachedWeapon == null)
				{
					m_CachedWeapon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find(w => w.uwId == uwId);
				}
				// A unit that carries none of the stock's weapons holds the default weapon of its card's type.
				if (m_CachedWeapon == null && Card != null)
				{
					// The default weapon is cached like a stock weapon and uwId is not changed, so
					// later reads skip both lookups.
					m_CachedWeapon = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons.Find(w => w.WeaponType == Card.WeaponType);
				}
				return m_CachedWeapon;
			}
			set
			{
				m_CachedWeapon = value;
				if (value != null)
				{
					uwId = value.uwId;
				}
			}
		}

		public AccessoryModel.Param Accessory
		{
			get
			{
				if (m_CachedAccessory == null)
				{
					// When nothing matches, a new Param is created on each read and not cached, so
					// the getter never returns null and the stock is searched every time.
					m_CachedAccessory = Singleton<GlobalDataManager>.I.m_Player.stockAccessories.Find(a => a.uaId == uaId);
				}
				// None worn: the non-worn accessory, uaId "0", as the equip lists make it.
				return m_CachedAccessory ?? new AccessoryModel.Param();
			}
			set
			{
				m_CachedAccessory = value;
				if (value != null)
				{
					uaId = value.uaId;
				}
			}
		}

		/// <summary>
		/// Worked out from the town bonuses on first read; setting null makes the next read work
		/// it out again.
		/// </summary>
		public TownParamInfo TownParam
		{
			get
			{
				if (m_CachedTownParam == null)
				{
					// UserTownParam is read only while the cache is empty. Setting it after the
					// first read has no effect until TownParam is set to null.
					m_CachedTownParam = CreateTownParam(UserTownParam ?? Singleton<GlobalDataManager>.I.m_Player.addParameter);
				}
				return m_CachedTownParam;
			}
			set { m_CachedTownParam = value; }
		}

		private TownParamInfo CreateTownParam(UserStatusModel.AddParameter add)
		{
			TownParamInfo info = new TownParamInfo();
			// With no bonuses or no card, the rates stay at their default zeros, and that result
			// is cached too.
			if (add == null || Card == null)
			{
				return info;
			}
			// For example, a Sword card with swordAtkUp 10 and a matching tribe entry with atkUp 5
			// ends with atkRate (10 + 5) × 0.01 = 0.15.
			float[] weapon = GetWeaponTypeRates(add, Card.WeaponType);
			info.hpRate = weapon[0];
			info.spRate = weapon[1];
			info.atkRate = weapon[2];
			info.defRate = weapon[3];
			info.hitRate = weapon[4];
			foreach (UserStatusModel.AddParamTribe tribe in add.addTribe)
			{
				// Entries with tribeType 0 or below are skipped. Every matching entry adds, so two
				// entries for two of the card's tribes both count.
				if (tribe.tribeType > 0 && Card.IsTribe(tribe.tribeType))
				{
					info.hpRate += tribe.hpUp;
					info.spRate += tribe.spUp;
					info.atkRate += tribe.atkUp;
					info.defRate += tribe.defUp;
					info.hitRate += tribe.hitUp;
					info.agiRate += tribe.agiUp;
				}
			}
			// The bonuses are given in percent.
			info.hpRate *= 0.01f;
			info.spRate *= 0.01f;
			info.atkRate *= 0.01f;
			info.defRate *= 0.01f;
			info.hitRate *= 0.01f;
			info.agiRate *= 0.01f;
			return info;
		}

		private static float[] GetWeaponTypeRates(UserStatusModel.AddParameter add, Refer.WeaponType type)
		{
			switch (type)
			{
			// Each array is ordered hp, sp, atk, def, hit, matching the indexes read in
			// CreateTownParam.
			case Refer.WeaponType.Sword:		return new float[] { add.swordHpUp, add.swordSpUp, add.swordAtkUp, add.swordDefUp, add.swordHitUp };
			case Refer.WeaponType.Axe:			return new float[] { add.axeHpUp, add.axeSpUp, add.axeAtkUp, add.axeDefUp, add.axeHitUp };
			case Refer.WeaponType.Bow:			return new float[] { add.bowHpUp, add.bowSpUp, add.bowAtkUp, add.bowDefUp, add.bowHitUp };
			case Refer.WeaponType.Rod:			return new float[] { add.rodHpUp, add.rodSpUp, add.rodAtkUp, add.rodDefUp, add.rodHitUp };
			case Refer.WeaponType.Glove:		return new float[] { add.gloveHpUp, add.gloveSpUp, add.gloveAtkUp, add.gloveDefUp, add.gloveHitUp };
			case Refer.WeaponType.Spear:		return new float[] { add.spearHpUp, add.spearSpUp, add.spearAtkUp, add.spearDefUp, add.spearHitUp };
			case Refer.WeaponType.DoubleSword:	return new float[] { add.wswordHpUp, add.wswordSpUp, add.wswordAtkUp, add.wswordDefUp, add.wswordHitUp };
			case Refer.WeaponType.RiderLance:	return new float[] { add.riderHpUp, add.riderSpUp, add.riderAtkUp, add.riderDefUp, add.riderHitUp };
			}
			// Any other weapon type gets five zeros.
			return new float[5];
		}

		public float TownAddHPRate { get { return TownParam.hpRate; } }
		public float TownAddSPRate { get { return TownParam.spRate; } }
		public float TownAddAtkRate { get { return TownParam.atkRate; } }
		public float TownAddDefRate { get { return TownParam.defRate; } }
		public float TownAddHitRate { get { return TownParam.hitRate; } }
		public float TownAddAgiRate { get { return TownParam.agiRate; } }

		/// <summary>
		/// The rate applies only to the Base value (card plus weapon), not to enhance-tree or
		/// accessory additions, and is truncated. BaseAtk 205 at 0.15 gives 30.75, which becomes
		/// 30.
		/// </summary>
		public int TownAddHP { get { return (int)(BaseHP * TownAddHPRate); } }
		public int TownAddSP { get { return (int)(BaseSP * TownAddSPRate); } }
		public int TownAddAtk { get { return (int)(BaseAtk * TownAddAtkRate); } }
		public int TownAddDef { get { return (int)(BaseDef * TownAddDefRate); } }
		public int TownAddHit { get { return (int)(BaseHit * TownAddHitRate); } }
		public int TownAddAgi { get { return (int)(BaseAgi * TownAddAgiRate); } }

		// ギルドボーナス（%）
		public float GuildAddHPRate { get { return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.hp * 0.01f; } }
		/// <summary>
		/// Read from the player's guild data on each access, not cached.
		/// </summary>
		public float GuildAddSPRate { get { return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.sp * 0.01f; } }
		public float GuildAddAtkRate { get { return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.atk * 0.01f; } }
		public float GuildAddDefRate { get { return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.def * 0.01f; } }
		public float GuildAddHitRate { get { return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.hit * 0.01f; } }
		public float GuildAddAgiRate { get { return Singleton<GlobalDataManager>.I.m_Player.guildAddParam.agi * 0.01f; } }

		public string Name
		{
			get { return Card != null ? Card.name : string.Empty; }
		}

		public int Level
		{
			get { return Card != null ? Card.lv : 0; }
		}

		// カードと武器の値
		private int BaseHP { get { return Card == null ? 0 : (int)Card.hp + (int)Card.addHp; } }
		/// <summary>
		/// Card value plus its add value, each cast to int before summing. HP and SP take nothing
		/// from the weapon, while attack, defence, hit and agility also add the weapon's value when
		/// one is found.
		/// </summary>
		private int BaseSP { get { return Card == null ? 0 : (int)Card.sp + (int)Card.addSp; } }
		private int BaseAtk { get { return (Card == null ? 0 : (int)Card.atk + (int)Card.addAtk) + (Weapon == null ? 0 : Weapon.attack); } }
		private int BaseDef { get { return (Card == null ? 0 : (int)Card.def + (int)Card.addDef) + (Weapon == null ? 0 : Weapon.defense); } }
		private int BaseHit { get { return (Card == null ? 0 : (int)Card.hit + (int)Card.addHit) + (Weapon == null ? 0 : Weapon.hit); } }
		private int BaseAgi { get { return (Card == null ? 0 : (int)Card.agi + (int)Card.addAgi) + (Weapon == null ? 0 : Weapon.agi); } }

		public int SkillAddHP { get { return skillAddHp; } }
		public int SkillAddSP { get { return skillAddSp; } }
		public int SkillAddAtk { get { return skillAddAtk; } }
		public int SkillAddDef { get { return skillAddDef; } }
		public int SkillAddHit { get { return skillAddHit; } }
		public int SkillAddAgi { get { return skillAddAgi; } }

		/// <summary>
		/// Order of sums: Base plus enhance tree plus town. The accessory is added only in the
		/// Skilled values below.
		/// </summary>
		public int SkilledHPWithoutAcs { get { return BaseHP + SkillAddHP + TownAddHP; } }
		public int SkilledSPWithoutAcs { get { return BaseSP + SkillAddSP + TownAddSP; } }
		public int SkilledAtkWithoutAcs { get { return BaseAtk + SkillAddAtk + TownAddAtk; } }
		public int SkilledDefWithoutAcs { get { return BaseDef + SkillAddDef + TownAddDef; } }
		public int SkilledHitWithoutAcs { get { return BaseHit + SkillAddHit + TownAddHit; } }

		public int SkilledHP { get { return SkilledHPWithoutAcs + Accessory.hp; } }
		public int SkilledSP { get { return SkilledSPWithoutAcs + Accessory.sp; } }
		public int SkilledAtk { get { return SkilledAtkWithoutAcs + Accessory.atk; } }
		public int SkilledDef { get { return SkilledDefWithoutAcs + Accessory.def; } }
		public int SkilledHit { get { return SkilledHitWithoutAcs + Accessory.hit; } }
		/// <summary>
		/// Agility has no accessory term and no WithoutAcs form.
		/// </summary>
		public int SkilledAgi { get { return BaseAgi + SkillAddAgi + TownAddAgi; } }

		public int SkilledTotalParam
		{
			// The total leaves agility out.
			get { return SkilledHP + SkilledSP + SkilledAtk + SkilledDef + SkilledHit; }
		}

		/// <summary>
		/// True when the enhance tree adds to any parameter of the total.
		/// </summary>
		public bool isSkilledTotalParam
		{
			// Because this is a sum, a negative add can cancel out a positive one.
			get { return 0 < SkillAddHP + SkillAddSP + SkillAddAtk + SkillAddDef + SkillAddHit; }
		}

		/// <summary>
		/// All of these are aliases of the final Skilled values, which include the accessory; maxHp
		/// equals HP.
		/// </summary>
		public int HP { get { return SkilledHP; } }
		public int Atk { get { return SkilledAtk; } }
		public int Def { get { return SkilledDef; } }
		public int Hit { get { return SkilledHit; } }
		public int Agi { get { return SkilledAgi; } }
		public int maxHp { get { return SkilledHP; } }
		public int atk { get { return SkilledAtk; } }
		public int def { get { return SkilledDef; } }

		/// <summary>
		/// What equipping accessory would add to the card's parameters; none for no accessory.
		/// </summary>
		public CardModel.Param GetAccessoryAddParameter(AccessoryModel.Param accessory)
		{
			// Only hp, sp, atk, def and hit are copied, and every other field keeps
			// CardModel.Param's defaults.
			CardModel.Param add = new CardModel.Param();
			if (accessory != null)
			{
				add.hp = accessory.hp;
				add.sp = accessory.sp;
				add.atk = accessory.atk;
				add.def = accessory.def;
				add.hit = accessory.hit;
			}
			return add;
		}

		// 限界突破後の値
		public int ExceedHP(int add) { return SkilledHP + add; }
		/// <summary>
		/// The caller's value is added on top of the final value, accessory included.
		/// </summary>
		public int ExceedSP(int add) { return SkilledSP + add; }
		public int ExceedAtk(int add) { return SkilledAtk + add; }
		public int ExceedDef(int add) { return SkilledDef + add; }
		public int ExceedHit(int add) { return SkilledHit + add; }

		public float SkillSpCostReductionRate
		{
			get { return skillSpCostReductionRate; }
		}

		public bool SkillIsSpCostResuction
		{
			// True for any positive rate.
			get { return skillSpCostReductionRate > 0.0f; }
		}

		/// <summary>
		/// An action skill's SP cost after the enhance tree's reduction.
		/// </summary>
		public int GetSPCostWithPassiveSkill(int spCost)
		{
			// The result is truncated toward zero. A cost of 50 at rate 0.2 gives 40, and a cost
			// of 7 at rate 0.1 gives 6.3, which becomes 6.
			return (int)(spCost * (1.0f - skillSpCostReductionRate));
		}

		/// <summary>
		/// Builds the card's passive skills (slots 1 to 3; an id below 0 is an empty slot).
		/// </summary>
		public void SetupPassiveSkill()
		{
			// The list is replaced on each call, so repeated calls do not duplicate skills. A slot
			// without a card leaves the list empty.
			m_passiveSkills = new List<PassiveSkill>();
			if (Card == null)
			{
				return;
			}
			AddPassiveSkill(Card.ps1Id, Card.ps1Name, Card.ps1Desc, Card.ps1Type, Card.ps1Num1, Card.ps1Num2, Card.ps1Num3, Card.ps1Num4, Card.ps1Num5, Card.ps1Num6, Card.ps1DType);
			AddPassiveSkill(Card.ps2Id, Card.ps2Name, Card.ps2Desc, Card.ps2Type, Card.ps2Num1, Card.ps2Num2, Card.ps2Num3, Card.ps2Num4, Card.ps2Num5, Card.ps2Num6, Card.ps2DType);
			AddPassiveSkill(Card.ps3Id, Card.ps3Name, Card.ps3Desc, Card.ps3Type, Card.ps3Num1, Card.ps3Num2, Card.ps3Num3, Card.ps3Num4, Card.ps3Num5, Card.ps3Num6, Card.ps3DType);
		}

		private void AddPassiveSkill(int id, string name, string desc, int type, int num1, int num2, int num3, int num4, int num5, int num6, int dispType)
		{
			// Only negative ids are skipped, so id 0 is added as a skill.
			if (id < 0)
			{
				return;
			}
			m_passiveSkills.Add(new PassiveSkill(id, name, desc, type, num1, num2, num3, num4, num5, num6, dispType));
		}
	}

	/// <summary>
	/// Created empty, so result is never null before it is filled.
	/// </summary>
	public Param result = new Param();
}

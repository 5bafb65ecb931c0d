/*
 * The player's account data from the server: id and name, the account locks and the per-weapon
 * action tuning (charge times, rolling, shield, orchestra and similar tables indexed by weapon
 * type) that the battle code reads.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the account record and the name helper that the status screens and the battle code read.
/// </summary>
public class UserInfoModel : BaseModel
{
	/// <summary>
	/// Takes the label markup brackets out of a name a player typed, so it shows as plain text.
	/// </summary>
	public static string GetMaskedName(string name)
	{
		// A null or empty name gives an empty string, so callers never get null back.
		if (string.IsNullOrEmpty(name))
		{
			return string.Empty;
		}
		// Only the bracket characters go and the text between them stays, so "A[b]C" becomes "AbC"
		// and "[]" becomes empty.
		return name.Replace("[", string.Empty).Replace("]", string.Empty);
	}

	[Serializable]
	public class ChargeTime
	{
		public List<float> ct = new List<float>();
	}

	[Serializable]
	public class ChargeBestTime
	{
		public float ct;
	}

	[Serializable]
	public class ChargeBoost
	{
		public List<float> boost = new List<float>();
	}

	[Serializable]
	public class RollingAttack
	{
		public float rt;
	}

	[Serializable]
	public class AdditionalSPRAttack
	{
		public List<float> spr = new List<float>();
	}

	[Serializable]
	public class MentalUpsage
	{
		public int ahc;
		public float act;
		public float tm;
	}

	/// <summary>
	/// The flags kept here as ints are read through the bool properties further down.
	/// </summary>
	[Serializable]
	public class Param
	{
		public int id;
		public string name = string.Empty;
		public string comment = string.Empty;
		public string lastLogin = string.Empty;

		/// <summary>
		/// These three int flags count as set only when they are exactly 1, and their properties
		/// write back 1 or 0.
		/// </summary>
		public int modiedName;
		public int parentPassSet;
		public int stopperSet;

		public bool codeDispFlag;
		public bool languageFlag;
		public bool lancerImproveOpen;
		public bool isRodSpecialAction;
		public bool isNewHitSpecification;
		/// <summary>
		/// These also count as on only at 1, but their properties have no setter, so they change
		/// only through the fields.
		/// </summary>
		public int shadowCloneGainSP;
		public int coopLeaderSkill;
		public int activeSlowThinkDelay;

		/// <summary>
		/// These lists start empty, while sprCap, additionalSPR and additionalSPRAttack below have
		/// no initializer and so stay null until assigned.
		/// </summary>
		public List<ChargeTime> chargeTime = new List<ChargeTime>();
		public List<ChargeBestTime> chargeBestTime = new List<ChargeBestTime>();
		public List<ChargeBoost> chargeShotAtkBoost = new List<ChargeBoost>();
		public List<ChargeBoost> chargeShotRangeBoost = new List<ChargeBoost>();
		public List<ChargeBoost> chargeActionRangeBoost = new List<ChargeBoost>();
		public List<RollingAttack> rollingAttack = new List<RollingAttack>();
		public List<MentalUpsage> mentalUpsage = new List<MentalUpsage>();
		public List<float> walkSpeed = new List<float>();
		public List<float> runSpeed = new List<float>();
		public List<float> sensorRadius = new List<float>();
		public List<float> justTouchLimit = new List<float>();
		public List<float> sprCap;
		public List<float> additionalSPR;
		public List<AdditionalSPRAttack> additionalSPRAttack;
		public List<float> shieldVitalRate = new List<float>();

		public int rollingToExtinguish;
		public float justGurdTime;
		public float justGurdSprRatio;
		public float shieldRecoverRate;
		public float shieldLvUpGurdNum;
		public float shieldCutRatio;
		public float defDamageCutRate;
		public int defDamageCutUnderValue;
		public float slowThinkDelayTime;
		public int pumpkinBombHealMax;
		public float pumpkinBombHealDisableTime;
		public float orchestraTimeMax;
		public float orchestraPointMax;
		public float orchestraUpRateMax;
		public float orchestraCutRateMax;
		public int decoyPlacementMax;

		/// <summary>
		/// True once the player has chosen a name.
		/// </summary>
		public bool IsModiedName
		{
			// Any value other than 1, such as 2 or -1, reads false; setting true and then false
			// stores 1 and then 0.
			get { return modiedName == 1; }
			set { modiedName = value ? 1 : 0; }
		}

		public bool IsParentPassSet
		{
			get { return parentPassSet == 1; }
			set { parentPassSet = value ? 1 : 0; }
		}

		public bool IsStopperSet
		{
			get { return stopperSet == 1; }
			set { stopperSet = value ? 1 : 0; }
		}

		public bool IsShadowCloneGainSP
		{
			get { return shadowCloneGainSP == 1; }
		}

		public bool IsCoopLeaderSkill
		{
			get { return coopLeaderSkill == 1; }
		}

		public bool IsActiveSlowThinkDelay
		{
			get { return activeSlowThinkDelay == 1; }
		}

		/// <summary>
		/// Both this and GetSanitizedName pass name to the static GetMaskedName, so they return the
		/// same string.
		/// </summary>
		public string GetMaskedName()
		{
			return UserInfoModel.GetMaskedName(name);
		}

		public string GetSanitizedName()
		{
			return UserInfoModel.GetMaskedName(name);
		}
	}

	/// <summary>
	/// Starts as an empty Param, so reading result before a reply arrives gives default fields, not
	/// a null reference.
	/// </summary>
	public Param result = new Param();
}

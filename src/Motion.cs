/*
 * Builds the clip and action names of a player's motions from numbers and plays them through the
 * legacy Animation, doing nothing when the Animation or the clip is missing. GetNumber packs
 * weapon type, block, body type and motion id into one integer, printed as eight zero-padded
 * digits behind "anm_" or "act_". The CrossFade and IsPlaying helpers rebuild the name on each
 * call. The CrossFade ones also write it into the caller's current-name variable, which the caller
 * keeps between calls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// プレイヤーのモーション. Names the clips and actions of a player by weapon, body type
/// (motionType) and motion id, and plays them on the legacy Animation.
/// A clip name is "anm_" and eight digits: weapon type, then 000 for the weapon's own motions or
/// 900 for the common ones, then body type and the id in three digits each, e.g. a sword (1)
/// biped (0) run (2) is "anm_01000002". Action names are the same with "act_".
/// </summary>
public static class Motion
{
	/// <summary>
	/// モーションID.
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// These values are the motion ids packed into the last digits of a name, so changing one
		/// changes the clip looked up for it.
		/// </summary>
		Idle = 0,
		Walk = 1,
		Run = 2,
		StandUp = 4,
		Damage = 5,
		StepIn = 6,
		DamageBlast = 7,
		Faint = 8,
		Inn = 9,
		CarryIdle = 10,
		CarryWalk = 11,
		CarryRun = 12,
		StandbyCannonWarp = 13,
		LoopCannonWarp = 14,
		EndCannonWarp = 15,
		/// <summary>
		/// A base value: the inn idles use id 20 plus the place index, so place 2 looks for id 22.
		/// </summary>
		InnIdle = 20,
		Charge = 180,
		ChargeWalk = 181,
		SpecialCharge = 182,
		SpecialChargeWalk = 183,
		SkillWaiting = 200,
		EmergencyDetour = 201,
		Die = 220,
		/// <summary>
		/// A base value: each adventure skill adds its own value to 300.
		/// </summary>
		AdventureSkill = 300,
	}

	/// <summary>
	/// Used when CrossFade is given a negative length; a length of 0 is passed through as an
	/// instant switch.
	/// </summary>
	private const float DefaultFadeLength = 0.3f;
	/// <summary>
	/// Added as block * 1000 for the common motions, so weapon 1, body 0 and id 20 give 1000000 +
	/// 900000 + 20 = 1900020.
	/// </summary>
	private const int CommonBlock = 900;

	/// <summary>
	/// Block and body type are both multiplied by 1000 and summed into the same thousands place,
	/// and id is added as it is, so an id above 999 carries into those digits. A sword (1) run (2)
	/// with body type 1 gives 1000000 + 1000 + 2 = 1001002.
	/// </summary>
	private static int GetNumber(int block, int id, int motionType, int weaponType)
	{
		return weaponType * 1000000 + block * 1000 + motionType * 1000 + id;
	}

	public static string GetAnimationNameByType(int id, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		// The format pads to eight digits, so 1000002 becomes "01000002"; a number of nine digits
		// or more is printed in full.
		return "anm_" + GetNumber(0, id, motionType, weaponType).ToString("00000000");
	}

	/// <summary>
	/// The enum overloads only cast to int and forward.
	/// </summary>
	public static string GetAnimationNameByType(int id, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		return GetAnimationNameByType(id, motionType, (int)weaponType, scene);
	}

	public static string GetAnimationNameByType(Type id, Type motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		return GetAnimationNameByType((int)id, (int)motionType, weaponType, scene);
	}

	public static string GetAnimationNameByCommon(int id, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		return "anm_" + GetNumber(CommonBlock, id, motionType, weaponType).ToString("00000000");
	}

	public static string GetAnimationNameByCommon(int id, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		return GetAnimationNameByCommon(id, motionType, (int)weaponType, scene);
	}

	public static string GetActionNameByType(int id, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		// Action names use the same number as the clip names, only behind "act_".
		return "act_" + GetNumber(0, id, motionType, weaponType).ToString("00000000");
	}

	public static string GetActionNameByCommon(int id, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		return "act_" + GetNumber(CommonBlock, id, motionType, weaponType).ToString("00000000");
	}

	/// <summary>
	/// 冒険スキルのモーション: the start and the loop clip of the skill for the weapon.
	/// </summary>
	public static List<string> GetAdventureSkillAnimationNames(Refer.AdventureSkill skill, Refer.WeaponType weaponType)
	{
		// Body type 0 is used whatever the player's is, and the id is 300 plus the skill's value.
		string name = GetAnimationNameByType((int)Type.AdventureSkill + (int)skill, 0, weaponType, CardModel.Param.JobStyleScene.InGame);
		// The start ("_s") and loop ("_l") names are built without checking that the Animation
		// holds them; the Play and CrossFade here skip a name the Animation lacks.
		return new List<string>() { name + "_s", name + "_l" };
	}

	#region Play

	public static void Play(Animation animation, string name)
	{
		// A missing Animation or clip is skipped silently, so a wrong name shows up as no change
		// of motion rather than as an error.
		if (animation != null && animation.GetClip(name) != null)
		{
			animation.Play(name);
		}
	}

	/// <summary>
	/// A fade length below 0 takes the default one.
	/// </summary>
	public static void CrossFade(Animation animation, string name, float fadeLength = -1f)
	{
		if (animation != null && animation.GetClip(name) != null)
		{
			// A call with no fadeLength passes -1, so the fade lasts 0.3 seconds.
			animation.CrossFade(name, fadeLength < 0f ? DefaultFadeLength : fadeLength);
		}
	}

	public static bool IsPlaying(Animation animation, string name)
	{
		return animation != null && animation.IsPlaying(name);
	}

	/// <summary>
	/// 最初から. The clip is rewound and played again.
	/// </summary>
	public static void ResetAnimation(Animation animation, string name)
	{
		if (animation == null || animation.GetClip(name) == null)
		{
			return;
		}
		// Stopping, rewinding to 0 and then playing starts the clip from its first frame even if
		// it was already playing.
		animation.Stop(name);
		animation[name].time = 0f;
		animation.Play(name);
	}

	private static void CrossFadeType(Animation animation, Type id, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		// The caller's name is updated before the fade, even when the clip is missing and nothing
		// plays, so it records the requested motion rather than the one shown.
		currentAnimationName = GetAnimationNameByType((int)id, motionType, weaponType, scene);
		CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Idle, walk, run and the three carry motions take the caller's body type; the single motions
	/// below pass body type 0.
	/// </summary>
	public static void CrossFadeIdle(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.Idle, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeWalk(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.Walk, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeRun(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.Run, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeCarryIdle(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.CarryIdle, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeCarryWalk(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.CarryWalk, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeCarryRun(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.CarryRun, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeDamage(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		// With body type 0, a player of body type 1 still gets the body type 0 name; sword damage
		// is "anm_01000005".
		CrossFadeType(animation, Type.Damage, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeDamageBlast(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.DamageBlast, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeFaint(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.Faint, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeStandUp(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.StandUp, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeStepIn(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.StepIn, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeDie(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		// Die is id 220, so the sword die name is "anm_01000220".
		CrossFadeType(animation, Type.Die, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeCharge(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.Charge, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeChargeWalk(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.ChargeWalk, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeSpecialCharge(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.SpecialCharge, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeSpecialChargeWalk(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.SpecialChargeWalk, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeSkillWaiting(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		// SkillWaiting (200) and EmergencyDetour (201) likewise use body type 0.
		CrossFadeType(animation, Type.SkillWaiting, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeEmergencyDetour(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.EmergencyDetour, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeStandbyCannonWarp(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		// The cannon warp is three separate clips, standby 13, loop 14 and end 15, each crossfaded
		// by its own call.
		CrossFadeType(animation, Type.StandbyCannonWarp, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeLoopCannonWarp(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.LoopCannonWarp, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeEndCannonWarp(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		CrossFadeType(animation, Type.EndCannonWarp, 0, weaponType, scene, ref currentAnimationName);
	}

	/// <summary>
	/// 宿屋での待機. Each place in the inn has its own idle.
	/// </summary>
	public static void CrossFadeIdleForInn(int placementIndex, Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		// Inn idles come from the common block: weapon 1, body 0 and place 2 give 1000000 + 900000
		// + 22, "anm_01900022".
		currentAnimationName = GetAnimationNameByCommon((int)Type.InnIdle + placementIndex, motionType, weaponType, scene);
		CrossFade(animation, currentAnimationName);
	}

	public static void PlayIdleForInn(int placementIndex, Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		currentAnimationName = GetAnimationNameByCommon((int)Type.InnIdle + placementIndex, motionType, weaponType, scene);
		// Plays without a fade, unlike CrossFadeIdleForInn, so the idle starts at once.
		Play(animation, currentAnimationName);
	}

	public static bool IsWalkPlaying(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		// These checks rebuild the name from the body type given, so they only match a clip
		// started with that same body type.
		return IsPlaying(animation, GetAnimationNameByType((int)Type.Walk, motionType, weaponType, scene));
	}

	public static bool IsRunPlaying(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		return IsPlaying(animation, GetAnimationNameByType((int)Type.Run, motionType, weaponType, scene));
	}

	public static bool IsCarryWalkPlaying(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		return IsPlaying(animation, GetAnimationNameByType((int)Type.CarryWalk, motionType, weaponType, scene));
	}

	public static bool IsCarryRunPlaying(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		return IsPlaying(animation, GetAnimationNameByType((int)Type.CarryRun, motionType, weaponType, scene));
	}

	#endregion Play
}

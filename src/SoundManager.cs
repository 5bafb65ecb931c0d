/*
 * Plays the game's music, jingles, sound effects and voices. This build has no audio output, so
 * nothing is heard: the manager keeps what is playing (the current BGM), the
 * volumes, which the option screen keeps in GlobalDataManager.m_Config, so that callers read back
 * what they set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
	/// <summary>
	/// BGM
	/// </summary>
	public enum BGM
	{
		None = 0,
		Area,
		Intro,
		Menu,
		Music13,
		Music29,
		Portal,
		Song,
		Stg_Boss_S,
		Stg_Castle_D,
		Stg_Factory_D,
		Stg_Grass_D,
		Stg_Japan_D,
		Stg_Mountain_D,
		Stg_Ruin_D,
		Talk_Fun,
		Title,
		Town,
		World02,
	}

	/// <summary>
	/// SE
	/// </summary>
	public enum SE
	{
		None = 0,
		bone,
		bow_hit_small,
		box,
		build,
		buildset,
		bukigacha_open,
		cancel,
		charagacha_lowrare,
		classRoomDoor,
		count,
		damage,
		decide,
		down,
		enchant_speedDown,
		enchant_speedUp,
		enemy_appear,
		enm_death,
		enterHotSprings,
		evolution,
		explore_logo_fail,
		explore_logo_g_success,
		explore_logo_monster,
		explore_logo_success,
		ExploreCutFail,
		ExploreCutMonster,
		ExploreCutSuccess,
		ExploreSE1,
		ExploreSE10,
		ExploreSE2,
		ExploreSE3,
		ExploreSE4,
		ExploreSE5,
		ExploreSE6,
		ExploreSE7,
		ExploreSE8,
		ExploreSE9,
		fire_cannon_warp,
		flagSwitch,
		fly,
		FookShotHit,
		foot,
		get1,
		get2,
		glove_mental_upsage,
		gold,
		gold_drop,
		guard,
		HoshiTanukiDeath,
		Hourglass_count01,
		Hourglass_count02,
		Hourglass_count03,
		just_guard,
		kokubankeshi,
		lune_get,
		MonitoringCameraSpawn,
		NONE,
		off,
		pichon,
		recover,
		recover_capsule,
		result_slide_card,
		result_star,
		se_as_00010180_0,
		se_as_00020180_0,
		se_as_00050180_0,
		se_as_00050180_1,
		se_as_00050180_2,
		se_as_00060180_0,
		se_as_11002202_e,
		se_as_12001101_2,
		se_as_12009000_1,
		se_as_v_00000004,
		se_cutscene_0000,
		se_cutscene_9999,
		sell,
		set,
		shield,
		shield_break,
		shield_lv_up,
		skill_cam,
		skill_ch_L_01,
		skill_ch_mo1,
		skill_ch_mo2,
		skill_ch_mo3,
		soul_open,
		spo_001,
		statue,
		strengthen,
		text,
		tower_complete,
		tower_finish,
		tower_nextfloor,
		wall_close,
	}

	/// <summary>
	/// ジングル
	/// </summary>
	public enum JINGLE
	{
		Areaclear,
		Bossbattle,
		Build_lvup,
		Challenge,
		Continue,
		Continue_alone,
		Levelup,
		Levelup_love,
		Missioncomplete,
		Missionfaild,
		Missionstart,
		Rankup,
		Result_itemget,
		Victory,
	}

	/// <summary>
	/// キャラクターボイスの種類
	/// </summary>
	public enum VoiceType
	{
		Appear,
		Attack1,
		Attack2,
		Bath,
		Compose,
		Damage1,
		Damage2,
		Damage3,
		Die,
		EventVoice,
		Greet1,
		Greet2,
		Greet3,
		Greet4,
		Greet5,
		GroanStrain1,
		GroanStrain2,
		Happy,
		In0,
		In1,
		Join,
		Rest,
		Return,
		Sad,
		Skill,
		Start,
		Win,
	}

	/// <summary>
	/// キャラクターに属さないボイス
	/// </summary>
	public enum VoiceExtraType
	{
		OpeningPrologue,
	}

	/// <summary>
	/// The BGM last asked for; it stays set while the BGM is stopped, so ResumeBGM can restart it.
	/// </summary>
	public BGM m_LastBgmIndex = BGM.None;

	public static string GetAssetPathBGM(BGM bgm)
	{
		return "Sound/BGM/" + bgm;
	}

	public static string GetAssetVoicePath(int cardId, VoiceType type)
	{
		return "Sound/Voice/" + cardId + "/" + type;
	}

	public static string GetAssetVoicePath(VoiceExtraType type)
	{
		return "Sound/Voice/Extra/" + type;
	}

	/// <summary>
	/// Every voice of a card.
	/// </summary>
	public static List<string> GetAssetVoicePaths(int cardId)
	{
		List<string> paths = new List<string>();
		foreach (VoiceType type in Enum.GetValues(typeof(VoiceType)))
		{
			paths.Add(GetAssetVoicePath(cardId, type));
		}
		return paths;
	}

	/// <summary>
	/// BGM再生. onPlay runs once the BGM has started. With restart false, asking for the BGM that is
	/// already playing keeps it going.
	/// </summary>
	public void Play(BGM bgm, bool loop = true, Action onPlay = null, bool restart = true)
	{
		if (restart || bgm != m_LastBgmIndex || !m_IsPlayingBGM)
		{
			m_LastBgmIndex = bgm;
			m_IsPlayingBGM = bgm != BGM.None;
		}
		if (onPlay != null)
		{
			onPlay();
		}
	}

	/// <summary>
	/// BGM再生 by the BGM's name (the lobby's BGM comes as a name).
	/// </summary>
	public void Play(string bgmName, bool loop = true)
	{
		BGM bgm;
		Play(Enum.TryParse(bgmName, out bgm) ? bgm : BGM.None, loop);
	}

	public void Play(JINGLE jingle, bool loop = false)
	{
	}

	public void Play(SE se, bool loop = false, float fadeInTime = 0f)
	{
	}

	/// <summary>
	/// SE再生. isVoice plays the effect at the voice volume.
	/// </summary>
	public void PlaySE(string se, bool loop = false, float fadeInTime = 0f, bool isVoice = false)
	{
	}

	public void StopSELoop()
	{
	}

	public void StopBGM(float fadeOutTime = 0f)
	{
		m_IsPlayingBGM = false;
	}

	public void ResumeBGM()
	{
		m_IsPlayingBGM = m_LastBgmIndex != BGM.None;
	}

	public bool IsPlayingBGM()
	{
		return m_IsPlayingBGM;
	}

	public void StopJingle()
	{
	}

	public void PlayVoice(int cardId, VoiceType type)
	{
	}

	public void PlayVoice(VoiceExtraType type)
	{
	}

	/// <summary>
	/// Plays a clip that the caller holds; onComplete runs when it has played.
	/// </summary>
	public void PlayVoice(AudioClip clip, Action onComplete)
	{
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void StopVoice()
	{
	}

	/// <summary>
	/// Loads a card's voice; onLoaded receives the asset once it is there (none in this build).
	/// </summary>
	public IEnumerator LoadAsyncVoice(int cardId, VoiceType type, Action<AssetModel> onLoaded)
	{
		yield return null;
		if (onLoaded != null)
		{
			onLoaded(null);
		}
	}

	/// <summary>
	/// Loads the sound effects every battle uses.
	/// </summary>
	public void PreCacheCommonSE()
	{
	}

	public void ClearAudioCache()
	{
	}

	/// <summary>
	/// Gives back what this manager loaded through ResourceManager.
	/// </summary>
	public void UnloadImmediate()
	{
		Singleton<ResourceManager>.I.Unload(this);
	}

	public void ChangeBGMVolume(float volume)
	{
		Singleton<GlobalDataManager>.I.m_Config.volumeBgm = volume;
	}

	public void ChangeSEVolume(float volume)
	{
		Singleton<GlobalDataManager>.I.m_Config.volumeSe = volume;
	}

	public void ChangeVoiceVolume(float volume)
	{
		Singleton<GlobalDataManager>.I.m_Config.volumeVoice = volume;
	}

	private bool m_IsPlayingBGM;
}

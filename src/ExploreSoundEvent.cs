/*
 * Turns effect identifiers into sound calls for the exploration scenes. PlaySE maps each SEType
 * member to one SoundManager sound effect through a switch, and StopBgm stops the background
 * music. There is no shared state, so the methods can be called in any order.
 */
using UnityEngine;


public class ExploreSoundEvent : MonoBehaviour
{
	/// <summary>
	/// The members have implicit values 0 to 12 in declaration order. Inserting a member shifts the
	/// number of every member after it.
	/// </summary>
	public enum SEType
	{
		ResultMonster,
		ResultSuccess,
		ResultFail,
		ExploreSE1,
		ExploreSE2,
		ExploreSE3,
		ExploreSE4,
		ExploreSE5,
		ExploreSE6,
		ExploreSE7,
		ExploreSE8,
		ExploreSE9,
		ExploreSE10,
	}
	public void PlaySE(SEType type)
	{
		// There is no default case, so a value outside the enum plays nothing. The three Result
		// members map to the ExploreCut sounds, and ExploreSE1 to ExploreSE10 map to the sounds of
		// the same names.
		switch (type)
		{
			case ExploreSoundEvent.SEType.ResultMonster:
			Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreCutMonster, false);
			break;
			
			case ExploreSoundEvent.SEType.ResultSuccess:
			Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreCutSuccess, false);
			break;
			
			case ExploreSoundEvent.SEType.ResultFail:
			Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreCutFail, false);
			break;
			
			case ExploreSoundEvent.SEType.ExploreSE1:
			Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE1, false);
			break;
			
			case ExploreSoundEvent.SEType.ExploreSE2:
			Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE2, false);
			break;
			
			case ExploreSoundEvent.SEType.ExploreSE3:
			Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE3, false);
			break;
			
			case ExploreSoundEvent.SEType.ExploreSE4:
			Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE4, false);
			break;
			
			case ExploreSoundEvent.SEType.ExploreSE5:
			Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE5, false);
			break;
			
			case ExploreSoundEvent.SEType.ExploreSE6:
			Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE6, false);
			break;

			case ExploreSoundEvent.SEType.ExploreSE7:
				Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE7, false);
				break;

			case ExploreSoundEvent.SEType.ExploreSE8:
				Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE8, false);
				break;

			case ExploreSoundEvent.SEType.ExploreSE9:
				Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE9, false);
				break;

			case ExploreSoundEvent.SEType.ExploreSE10:
				Singleton<SoundManager>.I.Play(SoundManager.SE.ExploreSE10, false);
				break;
		}
	}

	public void StopBgm()
	{
		// This stops whatever background music is playing.
		Singleton<SoundManager>.I.StopBGM();
	}
 
}

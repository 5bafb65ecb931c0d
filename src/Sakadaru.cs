/*
 * A breakable barrel that always plays the "box" sound when broken. Its break effect and second
 * sound play only when the config's IsRenderingAll is set.
 */
using UnityEngine;

public class Sakadaru : BreakableObjectBase
{
	public Sakadaru()
	{
	}

	public override void PlayBreakEffect()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakSakadaru,myTransform);
		}
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box, false, 0f);
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.pichon, false, 0f);
		}
	}

}

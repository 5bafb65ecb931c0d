using UnityEngine;

/// <summary>
/// キャラクターのエフェクト. Effects that several components of one character share.
/// </summary>
public static class CharacterEffect
{
	/// <summary>
	/// リジェネエフェクトの同期. A character can hold several condition regens; when one starts its
	/// effect, the effects of all of them start over together so that they play in step.
	/// </summary>
	public static void SyncRegenEffect(Character character)
	{
		foreach (PassiveSkillConditionRegen regen in character.GetComponents<PassiveSkillConditionRegen>())
		{
			if (regen.isEffectEnabled)
			{
				regen.effectController.PlayDefault();
			}
		}
	}
}

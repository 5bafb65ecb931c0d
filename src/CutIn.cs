using UnityEngine;

/// <summary>
/// スキルカットイン
/// The cut-in plays by its own tweens; OnCompleteRemove, called when they end or when the battle
/// screen resets the cut-in, hides it.
/// </summary>
public class CutIn : MonoBehaviour
{
	public void OnCompleteRemove()
	{
		gameObject.SetActive(false);
	}
}

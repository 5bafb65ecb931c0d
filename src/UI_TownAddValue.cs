using UnityEngine;

/// <summary>
/// 街の数値演出 (+gold, +aether ...) over the field. Hide takes it off the screen, as the town does
/// before a screenshot.
/// </summary>
public class UI_TownAddValue : MonoBehaviour
{
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}

/*
 * The screen mask that the explore cut scenes play behind. Close takes it away.
 */
using UnityEngine;

public class MaskManager : Singleton<MaskManager>
{
	[SerializeField]
	private GameObject m_Mask;

	/// <summary>
	/// Hides the mask; immediate skips the fade (which this build does not draw).
	/// </summary>
	public void Close(bool immediate)
	{
		m_Mask.SetActive(false);
	}
}

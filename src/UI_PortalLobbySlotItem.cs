using UnityEngine;

/// <summary>
/// ロビーの募集中の枠
/// While shown, the waiting label's dots count up once a second (".", "..", "..."); Close starts
/// them over.
/// </summary>
public class UI_PortalLobbySlotItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelDots;

	private float m_Time;

	void Update()
	{
		m_Time += Singleton<TimeManager>.I.DeltaTimeUI;
		m_LabelDots.text = new string('.', (int)m_Time % 3 + 1);
	}

	public void Close()
	{
		m_Time = 0f;
		m_LabelDots.text = string.Empty;
	}
}

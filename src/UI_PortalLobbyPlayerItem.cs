/*
 * Setup shows the player's name and opens the leader unit in an icon under the icon parent. Close
 * destroys that icon.
 */
using UnityEngine;

/// <summary>
/// ロビーの参加者表示
/// Shows a joined player's name and leader unit; Close removes the leader icon.
/// </summary>
public class UI_PortalLobbyPlayerItem : MonoBehaviour
{
	[SerializeField]
	protected UILabel m_LabelName;
	[SerializeField]
	protected GameObject m_LeaderIconParent;

	protected UI_UnitListItem m_LeaderIcon;

	public virtual void Setup(CoopManager.ClientInfo info)
	{
		m_LabelName.text = info.userName;
		// The icon prefab is created only on the first Setup; later calls reuse it and only open
		// it with the new unit.
		if (m_LeaderIcon == null)
		{
			GameObject itemObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			itemObj.transform.parent = m_LeaderIconParent.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = Vector3.zero;
			m_LeaderIcon = itemObj.GetComponent<UI_UnitListItem>();
		}
		m_LeaderIcon.Open(info.UnitParam, UI_UnitListItem.ParamShowType.None, false, false, 0);
	}

	public virtual void Close()
	{
		if (m_LeaderIcon != null)
		{
			// The field is cleared with the object, so the next Setup creates a fresh icon.
			Destroy(m_LeaderIcon.gameObject);
			m_LeaderIcon = null;
		}
	}
}

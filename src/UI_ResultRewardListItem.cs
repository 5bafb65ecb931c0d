/*
 * Fills one reward row of the result: its message and a present icon, made under the placeholder
 * on the WCAT_UI layer, showing the row's icon info and count.
 */
using UnityEngine;

public class UI_ResultRewardListItem : MonoBehaviour {
	[SerializeField]
	private UILabel m_LabelMessage = null;
	[SerializeField]
	private GameObject m_PlacePresentIcon = null;
	private UI_PresentIcon m_PresentIcon = null;

	public void SetItem(UI_ResultRewardDialog.ListItemData data) {
		m_LabelMessage.text = data.message;
		if (m_PresentIcon == null) {
			var presentIconObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
			Util.SetLayerInChildren(presentIconObj.transform, "WCAT_UI");
			presentIconObj.transform.parent = m_PlacePresentIcon.transform;
			presentIconObj.transform.localPosition = Vector3.zero;
			presentIconObj.transform.localScale = Vector3.one;
			m_PresentIcon = presentIconObj.GetComponent<UI_PresentIcon>();
		}
		m_PresentIcon.SetPresent(data.iconInfo, data.num);
	}
}

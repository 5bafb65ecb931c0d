/*
 * One row of the opened-buildings dialog: the message and the building's icon.
 */
using UnityEngine;

/// <summary>
/// Each call instantiates a new present icon under the placeholder; the row keeps no reference to
/// it.
/// </summary>
public class UI_ResultOpenBuildingListItem : MonoBehaviour {

	/// <summary>
	/// Plain data for one row, filled by the caller and passed through the dialog's Open; both
	/// fields start as empty strings, not null.
	/// </summary>
	public class OpenBuildingInfo {
		public string message = string.Empty;
		public string modelId = string.Empty;
	}

	[SerializeField]
	private UILabel m_LabelMessage = null;
	[SerializeField]
	private GameObject m_PlacePresentIcon = null;

	public void SetItem(OpenBuildingInfo info) {
		m_LabelMessage.text = info.message;
		var presentIconObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
		presentIconObj.transform.parent = m_PlacePresentIcon.transform;
		presentIconObj.transform.localPosition = Vector3.zero;
		presentIconObj.transform.localScale = Vector3.one;
		// modelId goes into idString of a building icon info, whereas the reward dialog's ornament
		// rows set the numeric id instead.
		var iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
		iconInfo.idString = info.modelId;
		presentIconObj.GetComponent<UI_PresentIcon>().SetPresent(iconInfo);
	}
}

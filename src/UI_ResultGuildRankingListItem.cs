/*
 * Fills one guild ranking reward row with its message. It instantiates a present icon prefab under
 * the placeholder, moves it to the WCAT_UI layer, scales it 1.7 times, and shows the row's icon
 * info and count.
 */
using UnityEngine;

public class UI_ResultGuildRankingListItem : MonoBehaviour {
	[SerializeField]
	private UILabel m_LabelMessage = null;
	[SerializeField]
	private GameObject m_PlacePresentIcon = null;
	private UI_PresentIcon m_PresentIcon = null;

	/// <summary>
	/// CreateRankingRewardList calls this once for each newly instantiated row.
	/// </summary>
	public void SetItem(UI_ResultGuildRanking.ListItemData data) {
		m_LabelMessage.text = data.message;
		var presentIconObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject; 
		Util.SetLayerInChildren(presentIconObj.transform, "WCAT_UI");
		presentIconObj.transform.parent = m_PlacePresentIcon.transform;
		presentIconObj.transform.localPosition = Vector3.zero;
		presentIconObj.transform.localScale = Vector3.one * 1.7f;
		m_PresentIcon = presentIconObj.GetComponent<UI_PresentIcon>();
		m_PresentIcon.SetPresent(data.iconInfo, data.num);
	}
}

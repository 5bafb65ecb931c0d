using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ミッション一覧
/// One row a co-op mission of the portal; picking a row animates the list forward and then reports
/// the mission to the portal. Portal must be set before Open.
/// </summary>
public class UI_PortalMissionListMenu : MonoBehaviour
{
	public GameObject Owner{get;set;}
	public UI_Portal Portal{get;set;}
	[SerializeField]
	private float itemBaseHeight;
	[SerializeField]
	private float itemHeight = 165.0f;
	[SerializeField]
	private GameObject itemRoot;
	// 1行のひな形: its UILabel shows the mission name, its UIButtonMessage reports the click.
	[SerializeField]
	private GameObject itemTemplate;

	private List<GameObject> itemList = new List<GameObject>();
	private List<CoopQuestModel.Mission> missionList = new List<CoopQuestModel.Mission>();

	/// <summary>
	/// 表示中の項目
	/// </summary>
	public List<GameObject> ItemList { get { return itemList; } }

	public void Open()
	{
		// Rows of an earlier Open are removed first.
		Close();
		itemTemplate.SetActive(false);

		missionList = Portal.CoopQuest.coopLists;
		float y = itemBaseHeight;
		for (int i = 0; i < missionList.Count; i++)
		{
			GameObject itemObject = Instantiate(itemTemplate) as GameObject;
			itemObject.name = i.ToString();
			itemObject.transform.parent = itemRoot.transform;
			itemObject.transform.localPosition = Vector3.up * y;
			itemObject.transform.localScale = Vector3.one;
			itemObject.SetActive(true);
			itemObject.GetComponentInChildren<UILabel>().text = missionList[i].name;
			UIButtonMessage message = itemObject.GetComponent<UIButtonMessage>();
			message.target = this.gameObject;
			message.functionName = "OnClickMission";
			itemList.Add(itemObject);
			y -= itemHeight;
		}
		Util.ClearPanelScroll(itemRoot.GetComponent<UIPanel>(), Vector3.zero);
	}

	public void Close()
	{
		foreach (var item in itemList)
		{
			Destroy(item);
		}
		itemList.Clear();
	}

	private void OnDestroy()
	{
		Close();
	}

	void OnClickMission(GameObject item)
	{
		CoopQuestModel.Mission mission = missionList[int.Parse(item.name)];
		Portal.m_TopInfo.m_ListItems = itemList.ToList();
		Portal.m_TopInfo.AnimateToForward(() =>
		{
			Portal.m_TopInfo.m_ListItems.Clear();
			Portal.OnSelectCoopMission(mission);
		});
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 相互フォローの部屋一覧
/// One row a room that a mutual follower has opened: the host's name, the quest and its
/// difficulty. Picking a row enters the room by its invite code. LobbiesInfo, HelpersInfo and
/// Portal must be set before Open.
/// </summary>
public class UI_PortalMutualFollowerRoomListMenu : MonoBehaviour
{
	public GameObject Owner { get; set; }
	public UI_Portal Portal { get; set; }
	public List<LobbyInfo> LobbiesInfo { get; set; }
	public List<HelperInfo> HelpersInfo { get; set; }

	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private float itemBaseHeight;
	[SerializeField]
	private float itemHeight = 165.0f;
	[SerializeField]
	private GameObject itemRoot;
	// 1行のひな形: labels for host name, quest name and difficulty (in that child order), and a
	// UIButtonMessage.
	[SerializeField]
	private GameObject itemTemplate;

	private List<GameObject> itemList = new List<GameObject>();

	public void Open()
	{
		Close(false);
		titleLabel.gameObject.SetActive(true);
		itemTemplate.SetActive(false);

		float y = itemBaseHeight;
		for (int i = 0; i < LobbiesInfo.Count; i++)
		{
			LobbyInfo lobby = LobbiesInfo[i];
			HelperInfo host = HelpersInfo.Find(h => h.userInfo.id == lobby.hostUserId);
			GameObject itemObject = Instantiate(itemTemplate) as GameObject;
			itemObject.name = i.ToString();
			itemObject.transform.parent = itemRoot.transform;
			itemObject.transform.localPosition = Vector3.up * y;
			itemObject.transform.localScale = Vector3.one;
			itemObject.SetActive(true);
			UILabel[] labels = itemObject.GetComponentsInChildren<UILabel>();
			labels[0].text = host == null ? string.Empty : host.userInfo.name;
			labels[1].text = lobby.questInfo == null ? string.Empty : lobby.questInfo.name;
			labels[2].text = lobby.questInfo == null ? string.Empty : new string('★', lobby.questInfo.difficulty);
			UIButtonMessage message = itemObject.GetComponent<UIButtonMessage>();
			message.target = this.gameObject;
			message.functionName = "OnClickRoom";
			itemList.Add(itemObject);
			y -= itemHeight;
		}
		Util.ClearPanelScroll(itemRoot.GetComponent<UIPanel>(), Vector3.zero);
	}

	/// <summary>
	/// 閉じる. isCloseTitle also hides the title (a reload keeps it).
	/// </summary>
	public void Close(bool isCloseTitle = true)
	{
		foreach (var item in itemList)
		{
			Destroy(item);
		}
		itemList.Clear();
		if (isCloseTitle)
		{
			titleLabel.gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		Close();
	}

	void OnClickRoom(GameObject item)
	{
		LobbyInfo lobby = LobbiesInfo[int.Parse(item.name)];
		// 入れなかったら一覧を出し直す
		Portal.IntoRoomWithInviteCode(lobby.inviteCode, Open);
	}
}

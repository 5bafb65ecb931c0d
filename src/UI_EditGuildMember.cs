/*
 * Each Open rebuilds the member rows from a hidden template, destroying the previous rows first.
 * It then lays the rows out in the grid and resets the scroll position. A row's object name is its
 * index in the given list, which is how a tap maps back to a member.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ギルドメンバー一覧 (編集用)
/// One row a member with name, role and level; a tapped row goes to m_OnUserListItem, Back to
/// m_OnBack.
/// </summary>
public class UI_EditGuildMember : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UIScrollView m_ScrollView;
	// 1行のひな形: labels for name, role and level (in that child order) and a UIButtonMessage.
	[SerializeField]
	private GameObject m_ItemTemplate;

	public Action m_OnBack;
	public Action<UserGuildInfoModel.Param> m_OnUserListItem;

	private List<UserGuildInfoModel.Param> m_UserGuildList = new List<UserGuildInfoModel.Param>();
	private List<GameObject> m_Items = new List<GameObject>();

	public void Open(List<UserGuildInfoModel.Param> userGuildList, GuildInfoHelper.GuildEventStatus eventStatus)
	{
		foreach (var item in m_Items)
		{
			// DestroyImmediate removes the old rows at once, so the Reposition call below does not
			// still lay them out.
			DestroyImmediate(item);
		}
		m_Items.Clear();
		m_UserGuildList = userGuildList;
		// The template is hidden so that only its copies show. Copies inherit the inactive state,
		// so each one is activated below.
		m_ItemTemplate.SetActive(false);

		for (int i = 0; i < userGuildList.Count; i++)
		{
			UserGuildInfoModel.Param user = userGuildList[i];
			GameObject item = Instantiate(m_ItemTemplate) as GameObject;
			// OnClickMember parses this name back to the list index, so renaming rows would break
			// the lookup.
			item.name = i.ToString();
			item.transform.parent = m_Grid.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.SetActive(true);
			// Passing true also collects labels under inactive children, so the three indices stay
			// fixed.
			UILabel[] labels = item.GetComponentsInChildren<UILabel>(true);
			labels[0].text = user.userInfo.name;
			labels[1].text = GuildInfoHelper.GetUserGuildRoleString((UserGuildInfoModel.UserGuildRole)user.guildInfo.role, false);
			labels[2].text = user.userStatus.level.ToString();
			UIButtonMessage message = item.GetComponent<UIButtonMessage>();
			message.target = this.gameObject;
			message.functionName = "OnClickMember";
			m_Items.Add(item);
		}
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	void OnClickMember(GameObject item)
	{
		if (m_OnUserListItem != null)
		{
			// The parsed index points into the list given to the most recent Open.
			m_OnUserListItem(m_UserGuildList[int.Parse(item.name)]);
		}
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Back":
			if (m_OnBack != null) m_OnBack();
			break;
		}
	}
}

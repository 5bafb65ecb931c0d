 	/*
 	 * Plays the portal music and opens the mission list, choosing between two list panels by
 	 * Owner.CoopQuest.publishListOpen. The chosen list is linked back to this object and to the
 	 * portal. The room-list button blocks input, passes the list items that are currently on
 	 * screen to the top-info animation, then plays the counter animation, and finally calls
 	 * Owner.OnSelectRoomList.
 	 */
 	using System;
 using System.Collections.Generic;
 using System.Linq;
 using UnityEngine;

public class UI_PortalTopMenu : MonoBehaviour
{
	public UI_Portal Owner
	{
		get;
		set;
	}

	[SerializeField]
	private GameObject m_portalMissionListNewPanel;
	[SerializeField]
	private GameObject m_portalMissionListOldPanel;
	[SerializeField]
	private GameObject m_mutualFollowerRoomListButton;
	[SerializeField]
	private UI_PortalMissionListMenu missionListMenu = null;

	public void Open()
	{
		// Closes the list chosen before missionListMenu is reassigned; Close dereferences
		// missionListMenu, so it must already be assigned on the first Open.
		Close();

		/// BGM
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Portal, true);

		if ( Owner.CoopQuest.publishListOpen == false )
		{
			// The mutual-follower room-list button is only shown with the new list panel.
			m_mutualFollowerRoomListButton.SetActive(false);
			m_portalMissionListNewPanel.SetActive(false);
			m_portalMissionListOldPanel.SetActive(true);

			//まだサーバでリストに対応していないので、完成しているリストを表示する
			missionListMenu = m_portalMissionListOldPanel.GetComponent<UI_PortalMissionListMenu>();
		}
		else
		{
			m_mutualFollowerRoomListButton.SetActive(true);
			m_portalMissionListNewPanel.SetActive(true);
			m_portalMissionListOldPanel.SetActive(false);
			missionListMenu = m_portalMissionListNewPanel.GetComponent<UI_PortalMissionListMenu>();
		}

		missionListMenu.Owner = gameObject;
		missionListMenu.Portal = Owner;
		missionListMenu.Open();

	}

	public void Close()
	{
		missionListMenu.Close();
	}

	private void OnDestroy()
	{
		Close();
	}

	private void OnButtonRoomList()
	{
		// The input block is raised here and is not lowered anywhere in this class.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		MoveToPortalRoomListView( UI_PortalCounter.Anim.Normal_In, () => {
			Owner.OnSelectRoomList();
		});
		return;
	}
	
	private void MoveToPortalRoomListView( UI_PortalCounter.Anim animMode, System.Action OnAnimationComplete )
	{
		List<GameObject> visibleItems = new List<GameObject>();
		foreach (GameObject item in missionListMenu.ItemList)
		{
			// Only items whose world y lies in the half-open range from -1.03 to 0.95 are passed
			// to the animation.
			if((-1.03 <= item.transform.position.y) && (item.transform.position.y < 0.95))
			{
				visibleItems.Add(item);
			}
		}
		Owner.m_TopInfo.m_ListItems = visibleItems.ToList();
		
		Owner.m_TopInfo.AnimateToForward(() =>
		{
			//すべてのLocationItemをInfoから削除する
			Owner.m_TopInfo.m_ListItems.Clear();
			// Runs only after the forward animation finishes; the counter animation then calls the
			// completion passed in, which opens the room list.
			Owner.PortalCount.Play( animMode, Owner.OnFadeInBlackBG, OnAnimationComplete );
		});
		
}
	}

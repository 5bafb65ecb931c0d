/*
 * Shows an event's rewards in two tabs, one by floor reached and one by points. Open clears the
 * tab selection and requests the reward lists from the server. On success both lists are built as
 * rows under their containers and the floor tab is selected. On failure a Yes/No dialog either
 * retries the request or moves to the fatal scene. Close hands control back through the callback
 * given to Open if there is one, and otherwise destroys this object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using App;

//十字軍結果画面の報酬一覧
public class UI_CrusadeReward : MonoBehaviour
{
	/// <summary>
	/// Row components built for each tab, kept in the order the server sent them.
	/// </summary>
	private List<UI_RewardListItem> m_FloorRewardListItems = new List<UI_RewardListItem>();
	private List<UI_RewardListItem> m_PointRewardListItems = new List<UI_RewardListItem>();

	[SerializeField]
	private UIButton m_FloorTabButton;
	[SerializeField]
	private UIButton m_PointTabButton;

	[SerializeField]
	private GameObject m_FloorObj;
	[SerializeField]
	private GameObject m_PointObj;

	[SerializeField]
	private GameObject m_FloorRewardList;
	[SerializeField]
	private GameObject m_PointRewardList;

	int m_eventId;

	/// <summary>
	/// Reward data from the last successful response; the create methods lay out one row per entry.
	/// </summary>
	List<GlobalDataManager.RewardItem> m_FloorRewardItems = new List<GlobalDataManager.RewardItem>();
	List<GlobalDataManager.RewardItem> m_PointRewardItems = new List<GlobalDataManager.RewardItem>();

	public enum TabType
	{
		None = -1,
		Floor,
		Point,
	}

	private TabType m_TabType = TabType.None;
	private Action m_OnClose;

	public void Open(int eventId, Action onClose = null)
	{
		m_eventId = eventId;

		m_OnClose = onClose;

		m_TabType = TabType.None;
		ChangeTab(m_TabType);
		RequestRewardList(() =>
		{
		});
	}

	public void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
			// Clearing the callback makes a second Close fall through to destroying the object.
			m_OnClose = null;
		}
		else 
		{
			Destroy(gameObject);
		}
	}

	private void ChangeTab(TabType tabType)
	{
		// Selecting the tab that is already shown does nothing.
		if (m_TabType == tabType)
		{
			return;
		}

		m_TabType = tabType;

		// Both tabs are first re-enabled and both panels hidden, so only the chosen tab ends up
		// disabled and only its panel shows. None leaves both panels hidden and both tabs
		// clickable.
		m_FloorTabButton.collider.enabled = m_FloorTabButton.isEnabled = true;
		m_PointTabButton.collider.enabled = m_PointTabButton.isEnabled = true;

		m_FloorObj.SetActive(false);
		m_PointObj.SetActive(false);

		switch (tabType)
		{
			case TabType.Floor: 
				m_FloorTabButton.collider.enabled = m_FloorTabButton.isEnabled = false;
				m_FloorObj.gameObject.SetActive(true);
				break;
			
			case TabType.Point:
				m_PointTabButton.collider.enabled = m_PointTabButton.isEnabled = false;
				m_PointObj.gameObject.SetActive(true);
				break;
		}

	}

	void RequestRewardList(Action onComplete = null)
	{
		CrusadeRewardModelSendParam sendData = new CrusadeRewardModelSendParam();
		sendData.eventId = m_eventId;

		// The frontal collider blocks input while the request is in flight. It is released after
		// the response in both the success and the error branch.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(
			CrusadeRewardModel.URL,
			sendData,
			(CrusadeRewardModel ret) =>
			{
				if (ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
						errorCode: ret.Error,
						onComplete: (sel) =>
						{
							if (sel == Dialog.Result.Yes)
							{
								// A retry passes along the same onComplete, so the caller's
								// completion still runs when a later attempt succeeds.
								RequestRewardList(onComplete);
							}
							else 
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
				}
				else 
				{ 
					
					m_FloorRewardItems = ret.result.floorRewards;
					m_PointRewardItems = ret.result.pointRewards;

					CreateFloorRewardList();
					CreatePointRewardList();

					ChangeTab(TabType.Floor);

					if (onComplete != null) onComplete();
				}

				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			});
	}

	public void DestroyFloorListItem()
	{
		var AllChilditems = m_FloorRewardList.transform.GetComponentsInChildren<Transform>();
		foreach (var child in AllChilditems)
		{
			if (child == m_FloorRewardList.transform) continue;
			Destroy(child.gameObject);
		}
	}

	public void DestroyPointListItem()
	{
		var AllChilditems = m_PointRewardList.transform.GetComponentsInChildren<Transform>();
		foreach (var child in AllChilditems)
		{
			if (child == m_PointRewardList.transform) continue;
			Destroy(child.gameObject);
		}
	}

	void CreateFloorRewardList()
	{
		int i = 0;
		foreach (var item in m_FloorRewardItems)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_RewardListItem")) as GameObject;
			obj.transform.parent = m_FloorRewardList.transform;
			obj.transform.localScale = Vector3.one;
			// Rows start 270 units up and step down 130 units each; the fourth row (i = 3) sits at
			// 270 - 390 = -120.
			obj.transform.localPosition = Vector3.up * 270 + Vector3.down * 130.0f * i;

			UI_RewardListItem rewardItem = obj.GetComponent<UI_RewardListItem>();
			// The second argument differs per tab: "F" for floor rows and "pt" for point rows.
			rewardItem.Open(item,"F");
			m_FloorRewardListItems.Add(rewardItem);
			i++;
		}
	}

	void CreatePointRewardList()
	{
		int i = 0;
		foreach (var item in m_PointRewardItems)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_RewardListItem")) as GameObject;
			obj.transform.parent = m_PointRewardList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.up * 270 + Vector3.down * 130.0f * i;

			UI_RewardListItem rewardItem = obj.GetComponent<UI_RewardListItem>();
			rewardItem.Open(item,"pt");


			m_PointRewardListItems.Add(rewardItem);
			i++;
		}
	}

	public void OnClickFloorTabButton()
	{
		ChangeTab(TabType.Floor);
	}

	public void OnClickPointTabButton()
	{
		ChangeTab(TabType.Point);
	}

	public void OnClickCloseButton()
	{
		Close();
	}
}

/*
 * Lists the buildings that opened, grew or were received, one row each, in a scroll list; OK hides
 * the dialog and calls back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_ResultOpenBuildingDialog : MonoBehaviour {
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UIScrollView m_ScrollView;

	private Action m_OnClose;

	public void Open(List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> infos, Action onClose) {
		m_OnClose = onClose;
		gameObject.SetActive(true);
		foreach (var info in infos) {
			var itemObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingListItem")) as GameObject;
			itemObject.transform.parent = m_Grid.transform;
			itemObject.transform.localPosition = Vector3.zero;
			itemObject.transform.localScale = Vector3.one;
			itemObject.GetComponent<UI_ResultOpenBuildingListItem>().SetItem(info);
		}
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	void OnButton(GameObject buttonObj) {
		switch (buttonObj.name) {
		case "Button OK":
			gameObject.SetActive(false);
			if (m_OnClose != null) {
				var onClose = m_OnClose;
				m_OnClose = null;
				onClose();
			}
			break;
		}
	}
}

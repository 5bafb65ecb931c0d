/*
 * Runs the category filter panel for the building shop list. m_FilterTypes holds the categories
 * switched off, each shown as a grey button with its "Label OFF" child visible. Each button named
 * "Button Filter " followed by a category name toggles that category. OK hands the list to the
 * onClose callback unless it holds 3 or more entries, in which case a message appears instead.
 * Back only hides the panel without calling onClose, and Reset clears the list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UI_ShopBuildingListFilter : MonoBehaviour
{
	[SerializeField]
	private UIWidget m_ContainerTypeFilterButtons;

	private List<Refer.BuildingCategory> m_FilterTypes;

	Action<List<Refer.BuildingCategory>> m_OnClose;

	public void Open(List<Refer.BuildingCategory> defaultFilterTypes, Action<List<Refer.BuildingCategory>> onClose)
	{
		// The list is copied, so toggling buttons does not change the caller's list; the caller
		// only gets the result through onClose.
		m_FilterTypes = new List<Refer.BuildingCategory>(defaultFilterTypes);
		m_OnClose = onClose;

		var buttonRefers = new List<UIButtonMessage>(gameObject.GetComponentsInChildren<UIButtonMessage>());
		foreach (var buttonRefer in buttonRefers)
		{
			if (buttonRefer.name.Contains("Button Filter "))
			{
				var typeName = buttonRefer.name.Replace("Button Filter ", string.Empty);
				// Enum.Parse throws if the name after the prefix is not a member of
				// BuildingCategory.
				Refer.BuildingCategory type = (Refer.BuildingCategory)Enum.Parse(typeof(Refer.BuildingCategory), typeName);

				SetFilterButton(buttonRefer.gameObject, !m_FilterTypes.Contains(type));
			}
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK":
			// The dialog's callback does nothing, so the panel stays open and the list is
			// unchanged.
			if (IsFilterSelectedAll())
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_FILTER_SELECTED_ALL),
					(Dialog.Result ret) =>
					{
						return;
					}, false);
			}
			else
			{
				if (m_OnClose != null)
					m_OnClose(m_FilterTypes);
			}
			break;

		case "Button Back":
			Close();
			break;

		case "Button Reset Filter":
			m_FilterTypes.Clear();
			var buttonRefers = new List<UIButtonMessage>(gameObject.GetComponentsInChildren<UIButtonMessage>());
			foreach (var buttonRefer in buttonRefers)
			{
				if (buttonRefer.name.Contains("Button Filter "))
				{
					SetFilterButton(buttonRefer.gameObject, true);
				}
			}
			break;

		default:
			if (buttonObj.name.Contains("Button Filter "))
			{
				var typeName = buttonObj.name.Replace("Button Filter ", string.Empty);
				Refer.BuildingCategory type = (Refer.BuildingCategory)Enum.Parse(typeof(Refer.BuildingCategory), typeName);

				if (m_FilterTypes.Contains(type)) 
				{
					m_FilterTypes.Remove(type);
					SetFilterButton(buttonObj, true);
				}
				else 
				{
					m_FilterTypes.Add(type);
					SetFilterButton(buttonObj, false);
				}
			}

			break;
		}
	}

	/// <summary>
	/// With flag true, the button and its child sprites turn white and "Label OFF" is hidden; with
	/// false, they turn grey and "Label OFF" is shown.
	/// </summary>
	private void SetFilterButton(GameObject buttonObj, bool flag)
	{
		Color setColor = flag ? Color.white : Color.gray;

		UISprite bordSprite = buttonObj.GetComponent<UISprite>();
		bordSprite.color = setColor;

		foreach (Transform child in buttonObj.transform)
		{
			UISprite sprite = child.GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.color = setColor;
			}

			if (child.name == "Label OFF")
			{
				child.gameObject.SetActive(!flag);
			}
		}
	}

	private int CountFilter()
	{
		return m_FilterTypes.Count();
	}

	private bool IsFilterSelectedAll()
	{
		bool result = false;

		// Two entries pass and three or more block OK.
		if (CountFilter() >= 3)
		{
			result = true;
		}

		return result;
	}
}

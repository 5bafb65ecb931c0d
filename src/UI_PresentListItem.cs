/*
 * Shows one row of a present list. Open fills the title, description and optional expiry date,
 * spawns the present icon prefab under its anchor and hands it the present. OnButton routes taps
 * by the tapped object's name: the get button passes this row to the caller's callback, and icon
 * taps open an OK dialog.
 */
using UnityEngine;
using System;

public class UI_PresentListItem : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelTitle;
	[SerializeField] private UILabel m_LabelDescription;
	[SerializeField] private UILabel m_LabelDate;
	[SerializeField] private GameObject m_PlacePresentIcon;
	[SerializeField] private GameObject m_PlaceExpireDate;

	public PresentModel.Param m_Present;
	private Action<UI_PresentListItem> m_OnButton;
	private UI_PresentIcon m_PresentIcon;

	public void Open(PresentModel.Param present, Action<UI_PresentListItem> onButton)
	{
		m_Present = present;
		m_OnButton = onButton;
		m_LabelTitle.text = m_Present.name;
		m_LabelDescription.text = m_Present.comment;
		var labelDate = this.m_PlaceExpireDate;
		// An empty or null expiry hides the whole expiry area instead of showing a blank date.
		if (string.IsNullOrEmpty(m_Present.expire))
		{
			labelDate.SetActive(false);
		}
		else
		{
			m_LabelDate.text = m_Present.expire;
		}

		// The icon is parented before its position and scale are reset so it sits at the anchor's
		// origin at unit scale.
		GameObject presentIcon = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
		presentIcon.transform.parent = this.m_PlacePresentIcon.transform;
		presentIcon.transform.localPosition = Vector3.zero;
		presentIcon.transform.localScale = Vector3.one;
		m_PresentIcon = presentIcon.GetComponent<UI_PresentIcon>();
		m_PresentIcon.SetPresent(m_Present);
	}

	/// <summary>
	/// Dispatch is by GameObject name, so a renamed button in the prefab stops matching any case.
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Get":
			if (m_OnButton != null)
			{
				m_OnButton(this);
			}
			break;
		case "IconSprite":
		case "IconTexture":
			var param = this.m_Present;
			switch (param.PresentType)
			{
				case PresentModel.Param.TypeIndex.Card:
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Empty);
					}
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Empty);
					break;
			}
			break;
		}
	}
}

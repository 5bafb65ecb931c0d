/*
 * Displays one row of the purchase list. Open fills the labels from an item entry, loads its icon
 * asynchronously and disables the button for items marked not purchasable. A button press reports
 * the row back through m_OnButton.
 */
using System;
using UnityEngine;

public class UI_PurchaseListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelPrice;

	[SerializeField]
	private UILabel m_LabelSubText;

	[SerializeField]
	private UITexture m_TextureImage;

	[SerializeField]
	private UIButton m_Button;

	public Action<UI_PurchaseListItem> m_OnButton;

	/// <summary>
	/// Kept so the owner can read the product of the tapped row.
	/// </summary>
	public UserPurchaseItemListModel.Param.Info m_Info;

	public void Open(UserPurchaseItemListModel.Param.Info info)
	{
		this.m_LabelSubText.text = string.Empty;
		this.m_Info = info;
		this.m_LabelName.text = info.name;
		this.m_LabelPrice.text = info.priceText;
		if (info.subText != string.Empty)
		{
			// Both "<BR>" and "<br>" become line breaks; other casings stay as they are.
			this.m_LabelSubText.text = info.subText.Replace("<BR>", "\n").Replace("<br>", "\n");
		}
		this.m_TextureImage.mainTexture = null;
		Singleton<ResourceManager>.I.LoadAsyncRequest(info.iconImg, this, delegate(AssetModel asset)
		{
			// The icon loads later, so the texture is set only if the texture reference still
			// exists by then.
			if (this.m_TextureImage != null)
			{
				this.m_TextureImage.mainTexture = (asset.asset as Texture2D);
			}
		}, true, false, true);
		// A value of 0 disables the button; any other value leaves the button as it was.
		if (this.m_Info.isPurchase == 0)
		{
			this.m_Button.isEnabled = false;
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		if (this.m_OnButton != null)
		{
			this.m_OnButton(this);
		}
	}
}

/*
 * One row of the refill shop that shows the refill amount and crystal price of one master entry,
 * loads a shared image asynchronously and reports clicks back to its owner through m_OnButton.
 */
using UnityEngine;
using System;

public class UI_RestBonusRefillListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel	m_LabelName;
	[SerializeField]
	private UILabel	m_LabelPrice;
	[SerializeField]
	private UILabel	m_LabelSubText;
	[SerializeField]
	private UITexture m_TextureImage;
	[SerializeField]
	private UIButton	m_Button;
	public	Action<UI_RestBonusRefillListItem>	m_OnButton;
	public RestBonusRefillMaster m_Info;

	public void Open(RestBonusRefillMaster info ) {
		m_LabelSubText.text = string.Empty;
		m_Info = info;

		m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REST_BONUS_REFILL_LIST_ITEM), info.refillNum);
		m_LabelPrice.text = info.crystalNum.ToString();

		// The texture is cleared first so that no image shows until the load finishes.
		m_TextureImage.mainTexture = null;
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			"Shop/restbonus_01.png",
			this,
			(AssetModel asset) => {
				// The row may be destroyed before the load finishes; Unity's null check on the
				// destroyed label skips the assignment.
				if (m_TextureImage != null) {
					m_TextureImage.mainTexture	= asset.asset as Texture2D;
				}
			},
			true
		);
	}

	private void OnButton( GameObject buttonObj ) {
		if( null != m_OnButton ) {
			m_OnButton( this );
		}
	}
}

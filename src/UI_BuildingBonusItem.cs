/*
 * Fills one building-bonus row with its name and description, and keeps the image hidden until its
 * asynchronous load completes.
 */
using UnityEngine;


public class UI_BuildingBonusItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelDetail;
	[SerializeField]
	private UITexture m_TextureImage;

	public TownMasterModel.BuildingBonus m_Info;


	public void Open(TownMasterModel.BuildingBonus info)
	{
		m_Info = info;
		m_LabelName.text = info.name;
		m_LabelDetail.text = info.description;
		m_TextureImage.mainTexture = null;
		m_TextureImage.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(info.GetImagePath(), this, delegate(AssetModel asset)
		{
			// Unity objects convert to false once destroyed, so a load that finishes after the row
			// is gone does nothing.
			if ((bool)m_TextureImage)
			{
				m_TextureImage.mainTexture = asset.asset as Texture2D;
				m_TextureImage.gameObject.SetActive(true);
			}
		}, true, false, true);
	}
}

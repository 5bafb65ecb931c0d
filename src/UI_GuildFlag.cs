/*
 * Draws a guild flag from three numbers: accessory and design pick sprites by name suffix, and
 * color tints the design sprite through GuildInfoHelper.
 */
using UnityEngine;

public class UI_GuildFlag : MonoBehaviour
{
	[SerializeField] private UISprite m_AccessoryImage;
	[SerializeField] private UISprite m_DesignImage;

	private void Open ()
	{
		SetData(1, 1, 1);
	}

	public void SetData (int flagAccessory, int flagDesign, int flagColor)
	{
		m_AccessoryImage.spriteName = "flag_accessory_" + flagAccessory;
		m_DesignImage.spriteName = "flag_design_" + flagDesign;
		m_DesignImage.color = GuildInfoHelper.GetFlagColor(flagColor);
	}
}

/*
 * Shows the cost of a building action in one line, as crystal when the level has a positive
 * crystal price and as gold otherwise. Next to it goes the amount the player holds. The section is
 * placed at the shared layout cursor and always moves it down by a fixed 55. When the player holds
 * enough, the price label gets a fixed colour and any TweenColor on it is turned off. When the
 * player is short, the tween is enabled so the price animates.
 */
using UnityEngine;

public class UI_BuildingConfirmResource : MonoBehaviour {

	[SerializeField]
	private UISprite bgSprite = null;
	[SerializeField]
	private GameObject goldObject = null;
	[SerializeField]
	private UILabel goldValueLabel = null;
	[SerializeField]
	private UILabel goldPossessionValue = null;
	[SerializeField]
	private UILabel goldPossessionValueLabel = null;
	[SerializeField]
	private GameObject crystalObject = null;
	[SerializeField]
	private UILabel crystalValueLabel = null;
	[SerializeField]
	private UILabel crystalPossessionLabel = null;
	[SerializeField]
	private UILabel crystalPossessionValueLabel = null;

	public void Setup(ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info) {
		Vector3 pos = this.transform.localPosition;
		pos.y = posY;
		this.transform.localPosition = pos;

		// GetHeight is a constant, so moving the cursor before filling the labels gives the same
		// layout as doing it afterwards.
		posY -= this.GetHeight (data, info);

		goldObject.SetActive (false);
		crystalObject.SetActive (false);

		// A positive crystal price replaces the gold price entirely; both are never shown
		// together.
		if (0 < info.crystal) {
			crystalObject.SetActive (true);
			// The "#,0" format adds group separators and drops decimals. For example, 12345 shows
			// as "12,345".
			crystalValueLabel.text = info.crystal.ToString("#,0");
			crystalPossessionLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_POCESSION);
			crystalPossessionValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString("#,0");

			TweenColor colorTween = crystalValueLabel.GetComponent<TweenColor>();
			if (Singleton<GlobalDataManager>.I.m_Player.status.crystal >= info.crystal) {
				crystalValueLabel.color = new Color(0.29f, 0.21f, 0.0f);
				if (null != colorTween) {
					colorTween.enabled = false;
				}
			} else {
				// When the player is short, the colour is not set here and is left to the tween,
				// if the label has one.
				if (null != colorTween) {
					colorTween.enabled = true;
				}
			}
		} else {
			goldObject.SetActive (true);
			goldValueLabel.text = info.money.ToString("#,0");
			goldPossessionValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_POCESSION);
			goldPossessionValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");
		
			TweenColor colorTween = goldValueLabel.GetComponent<TweenColor>();
			if (Singleton<GlobalDataManager>.I.m_Player.status.gold >= info.money) {
				goldValueLabel.color = new Color(0.29f, 0.21f, 0.0f);
				if (null != colorTween) {
					colorTween.enabled = false;
				}
			} else {
				if (null != colorTween) {
					colorTween.enabled = true;
				}
			}
		}
	}

	public int GetHeight(BuildingModel.Param data, BuildingModel.BuildingInfo info) {
		return 55;
	}
}

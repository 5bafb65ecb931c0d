/*
 * Builds the title line of the building confirm panel and places it at the top of the shared
 * layout cursor. Category 4 buildings show only the name. Others add the level, shown as "previous
 * > next" when isLevelUp is true. For example, level 3 reads "(Lv 2 > 3)" after the level message.
 * The height is the background sprite height plus 42, so the cursor moves by the sprite's current
 * size.
 */
using UnityEngine;

public class UI_BuildingConfirmTitle : MonoBehaviour {

	[SerializeField]
	private UISprite bgSprite = null;

	[SerializeField]
	private UILabel titleLabel = null;

	[SerializeField]
	private UIButton closeButton = null;

	public void Setup(ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info, bool isLevelUp) {
		this.gameObject.SetActive (true);

		if (data.category == 4) {
			titleLabel.text = data.name;
		} else {
			if (isLevelUp) {
				titleLabel.text = data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV)
					+ (info.bLevel - 1).ToString() + " > " + info.bLevel.ToString() + ")";
			} else {
				titleLabel.text = data.name + "(" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV)
					 + info.bLevel.ToString() + ")";
			}
		}

		Vector3 pos = this.transform.localPosition;
		pos.y = posY;
		this.transform.localPosition = pos;

		posY -= this.GetHeight(data, info);
	}

	/// <summary>
	/// Returns whatever the last Setup wrote, so it is only meaningful after Setup has run.
	/// </summary>
	public string GetTitle() {
		return titleLabel.text;
	}

	public int GetHeight(BuildingModel.Param data, BuildingModel.BuildingInfo info) {
		return bgSprite.height + 42;
	}
}

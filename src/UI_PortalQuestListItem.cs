/*
 * One row in a quest list. It keeps the quest, shows its name and clear requirement, and points
 * its button message at the given target. The receiving object must define OnClickQuestItem to get
 * the click.
 */
using UnityEngine;

/// <summary>
/// 狩猟募集一覧 - 項目
/// </summary>
public class UI_PortalQuestListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel eventLabel;			// 「イベント」ラベル
	[SerializeField]
	private UILabel titleLabel;			// クエスト名ラベル
	[SerializeField]
	private UILabel requirementLabel;	// 討伐条件
	[SerializeField]
	private UILabel staminaValueLabel;	// スタミナ
	[SerializeField]
	private UISprite beginnerIcon;		// 難易度アイコン
	[SerializeField]
	private UISprite normalIcon;
	[SerializeField]
	private UISprite headIcon;
	[SerializeField]
	private UISprite ultimateIcon;
	[SerializeField]
	private UIButtonMessage buttonMessage;		// ボタンメッセージ

	/// <summary>
	/// Kept so the receiver of the click can read which quest the row stands for.
	/// </summary>
	public CoopQuestModel.Quest QuestData { get; private set; }

	public void Setup(CoopQuestModel.Quest quest, GameObject target = null)
	{
		this.QuestData = quest;

		titleLabel.text = quest.name;
		requirementLabel.text = quest.clearRequirement;

		// メッセージ返信先
		buttonMessage.target = target;
		buttonMessage.functionName = "OnClickQuestItem";
	}
}

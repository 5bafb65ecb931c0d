using UnityEngine;

/// <summary>
/// ポータルのロケーション項目の共通部分
/// Shows the quest status badge: New, Cleared (halfway or complete), or none.
/// </summary>
public class UI_PortalLocationListItemBase : MonoBehaviour
{
	[SerializeField]
	protected UISprite m_SpriteNew;
	[SerializeField]
	protected UISprite m_SpriteCleared;

	public void SetQuestStatus(QuestModel.Param.Status questStatus)
	{
		m_SpriteNew.gameObject.SetActive(questStatus == QuestModel.Param.Status.New);
		m_SpriteCleared.gameObject.SetActive(questStatus == QuestModel.Param.Status.ClearedHalfway || questStatus == QuestModel.Param.Status.ClearedComplete);
	}
}

using UnityEngine;
using System;

/// <summary>
/// リザルトの親愛度表示
/// One slot a party member: bust image, name, bond level and gauge. SetupCard fills it (hidden
/// until the result slides it in); Open runs the gauge from the bond before the quest to the bond
/// after it, level by level, and calls back; Skip ends the run at once. SetupNobody leaves the slot
/// empty.
/// </summary>
public class UI_ResultLoveListItem : MonoBehaviour
{
	[SerializeField]
	private UITexture m_TextureChara;
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelLoveLevel;
	[SerializeField]
	private UIProgressBar m_LoveGauge;
	[SerializeField]
	private GameObject m_ObjectCard;
	[SerializeField]
	private GameObject m_ObjectNobody;
	// ゲージが一段階進む時間(秒)
	[SerializeField]
	private float m_GaugeTime = 0.5f;

	[HideInInspector]
	public CardModel.Param m_Card;
	[HideInInspector]
	public QuestCompleteModel.UserCard m_UserCard;

	private bool m_IsPlaying;
	private float m_Progress;	// 0 = before, 1 = after
	private Action m_OnComplete;

	public void SetupCard(CardModel.Param card, QuestCompleteModel.UserCard userCard, Texture2D charaImage)
	{
		m_Card = card;
		m_UserCard = userCard;
		m_ObjectCard.SetActive(true);
		m_ObjectNobody.SetActive(false);
		m_TextureChara.mainTexture = charaImage;
		m_LabelName.text = card.name;
		ShowLove(userCard.before);
	}

	public void SetupNobody()
	{
		m_Card = null;
		m_UserCard = null;
		m_ObjectCard.SetActive(false);
		m_ObjectNobody.SetActive(true);
	}

	public bool IsSetCard()
	{
		return m_UserCard != null;
	}

	/// <summary>
	/// ゲージ演出開始
	/// </summary>
	public void Open(Action onComplete)
	{
		m_OnComplete = onComplete;
		m_Progress = 0f;
		m_IsPlaying = true;
	}

	/// <summary>
	/// 演出を飛ばす
	/// </summary>
	public void Skip()
	{
		if (m_UserCard == null)
		{
			return;
		}
		m_Progress = 1f;
		Finish();
	}

	void Update()
	{
		if (!m_IsPlaying)
		{
			return;
		}
		int levels = Mathf.Max(1, m_UserCard.after.loveLevel - m_UserCard.before.loveLevel + 1);
		m_Progress += Singleton<TimeManager>.I.DeltaTimeUI / (m_GaugeTime * levels);
		if (m_Progress >= 1f)
		{
			Finish();
			return;
		}
		// 途中のレベル
		float levelPos = m_Progress * levels;
		int level = m_UserCard.before.loveLevel + (int)levelPos;
		float from = level == m_UserCard.before.loveLevel ? GaugeValue(m_UserCard.before) : 0f;
		float to = level == m_UserCard.after.loveLevel ? GaugeValue(m_UserCard.after) : 1f;
		m_LabelLoveLevel.text = level.ToString();
		m_LoveGauge.value = Mathf.Lerp(from, to, levelPos - (int)levelPos);
	}

	private void Finish()
	{
		ShowLove(m_UserCard.after);
		if (m_IsPlaying)
		{
			m_IsPlaying = false;
			if (m_OnComplete != null)
			{
				var onComplete = m_OnComplete;
				m_OnComplete = null;
				onComplete();
			}
		}
	}

	private void ShowLove(QuestCompleteModel.UserCard.Info info)
	{
		m_LabelLoveLevel.text = info.loveLevel.ToString();
		m_LoveGauge.value = GaugeValue(info);
	}

	// 次のレベルまでの割合
	private static float GaugeValue(QuestCompleteModel.UserCard.Info info)
	{
		int range = info.loveNext - info.lovePrev;
		return range > 0 ? Mathf.Clamp01((float)(info.love - info.lovePrev) / range) : 1f;
	}
}

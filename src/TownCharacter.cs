using UnityEngine;
using System.Collections;

/// <summary>
/// 街のキャラクター
/// A unit walking in the town. A citizen (one with a Card) carries a face icon with its event badge;
/// tapping it greets the citizen, or plays its open talk event once it has been greeted.
/// </summary>
public class TownCharacter : Player
{
	private CardModel.Param card;
	/// <summary>
	/// 街を歩くカード. A new card of the same unit with more love plays the love-up effect.
	/// </summary>
	public CardModel.Param Card
	{
		get { return card; }
		set
		{
			if (null != card && null != value && card.UcId == value.UcId && (int)card.love < (int)value.love)
			{
				StartCoroutine(PlayLoveUp((int)card.love, (int)value.love, (int)value.loveMax));
			}
			card = value;
		}
	}

	/// <summary>
	/// 今日の挨拶済み (TownModel.WalkCardInfo.greetFlag)
	/// </summary>
	public int GreetFlag { get; set; }
	/// <summary>
	/// 街を歩くキャラの並び
	/// </summary>
	public int Index { get; set; }
	public bool IsPlayLoveup { get; private set; }

	private UI_CitizenIcon citizenIcon;

	protected override void Start()
	{
		base.Start();

		if (null == Card)
		{
			return;
		}

		// 顔アイコン
		GameObject go = Instantiate(Resources.Load("UI/Prefabs/Town/UI_CitizenIcon")) as GameObject;
		Transform fieldPanel = Singleton<UIManager>.I.UIParent.transform.FindChild("FieldPanel");
		go.transform.parent = (null != fieldPanel) ? fieldPanel : Singleton<UIManager>.I.UIParent.transform;
		go.transform.localScale = Vector3.one;
		citizenIcon = go.GetComponent<UI_CitizenIcon>();
		citizenIcon.Setup(this, Card);
	}

	protected override void OnDestroy()
	{
		if (null != citizenIcon)
		{
			Destroy(citizenIcon.gameObject);
			citizenIcon = null;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// まだ見ていない会話イベントがある
	/// </summary>
	public bool HasActiveEvent()
	{
		if (null == Card)
		{
			return false;
		}
		return null != Card.talkEvents.Find(o => o.status == CardModel.Param.TalkEventStatus.Open);
	}

	public void ShowEventIcon(bool bShow)
	{
		if (null != citizenIcon)
		{
			citizenIcon.ShowEventIcon(bShow);
		}
	}

	/// <summary>
	/// タップされた. The first tap of the day greets; later taps play an open talk event.
	/// </summary>
	public void OnSelectPlayer()
	{
		if (null == Card || Singleton<TownManager>.I.IsRegulateUI)
		{
			return;
		}
		if (TownManager.PlayingMode.MyHome != Singleton<TownManager>.I.NowPlayingMode)
		{
			return;
		}

		if (0 == GreetFlag)
		{
			GreetFlag = 1;
			Singleton<TownManager>.I.RequestGreet(this);
		}
		else if (HasActiveEvent())
		{
			TalkEvent();
		}
	}

	/// <summary>
	/// 挨拶を返す
	/// </summary>
	public void Greet()
	{
		PlayEmotion(Refer.EmotionType.Bowing, true);
	}

	/// <summary>
	/// 会話イベント. The first open event plays, and its end is reported to the server.
	/// </summary>
	public void TalkEvent()
	{
		CardModel.Param.TalkEvent talkEvent = Card.talkEvents.Find(o => o.status == CardModel.Param.TalkEventStatus.Open);
		if (null == talkEvent)
		{
			return;
		}

		Singleton<TownManager>.I.InRegulateUI();
		Singleton<UIManager>.I.CommonUI.OpenTalk(talkEvent.name, gameObject, () =>
		{
			Singleton<TownManager>.I.OutRegulateUI();
			Singleton<TownManager>.I.RequestTalkEnd(this);
		});
	}

	private IEnumerator PlayLoveUp(int nowValue, int nextValue, int maxValue)
	{
		IsPlayLoveup = true;
		if (null != citizenIcon)
		{
			yield return StartCoroutine(citizenIcon.ProcessLoveUp(nowValue, nextValue, maxValue));
		}
		IsPlayLoveup = false;
	}
}

/*
 * One row of the difficulty list, showing a difficulty, a "cleared/total" quest count and a New or
 * Cleared badge. Setup stores the values and then refreshes the labels and the badge sprites. The
 * status is kept as an int and cast back to QuestModel.Param.Status when read. A New row starts a
 * looping iTween squash-and-bounce on its badge. Any button press hands the row itself to
 * m_OnButton.
 */
using UnityEngine;

public class UI_PortalDifficultListItem : MonoBehaviour
{
	#region SerializeField
	[SerializeField]
	private UILabel m_LabelHead;
	[SerializeField]
	private UILabel m_LabelStar;
	[SerializeField]
	private UILabel m_LabelQuestNum;
	[SerializeField]
	private UISprite m_SpriteQuestState;
	[SerializeField]
	private UISprite m_SpriteBG;

	[SerializeField]
	private UISprite m_SpriteNewBG;
	[SerializeField]
	private UISpriteAnimation m_SpriteNewShine;

	[SerializeField]
	private UISprite m_SpriteCleared;

	[SerializeField]
	private UI_DifficultInfo m_DifficultInfo;

	/// <summary>
	/// The list menu assigns this. It receives the row so the handler can read its Difficulty.
	/// </summary>
	public System.Action<UI_PortalDifficultListItem> m_OnButton;
	#endregion SerializeField

	private int m_Difficulty = 0;

	/// <summary>
	/// Stored as an int so both Setup overloads can share it; QuestStatus casts it back.
	/// </summary>
	private int m_QuestStatus = 0;

	#region UI Public Properties

	/// <summary>
	/// Public, but each Setup overwrites both counts.
	/// </summary>
	public int m_QuestNumTotal = 0;
	public int m_QuestNumCleared = 0;

	#endregion UI Public Properties
	
	bool m_IsNew = false;
	
	public int Difficulty
	{
		set
		{
			this.m_Difficulty = value;
		}
		get
		{
			return this.m_Difficulty;
		}
	}

	/// <summary>
	/// Rows use the background sprite's NGUI pixel height as their size.
	/// </summary>
	public int GetHeight()
	{
		return m_SpriteBG.height;
	}

	/// <summary>
	/// クエスト状態.
	/// </summary>
	public QuestModel.Param.Status QuestStatus
	{
		get
		{
			return (QuestModel.Param.Status)m_QuestStatus;
		}
	}

	/// <summary>
	/// クエスト数更新.
	/// </summary>
	private void UpdateQuestLabel()
	{
		//不要なUI部品を非表示にする.
		if (m_LabelStar != null)
		{
			m_LabelStar.gameObject.SetActive(false);
		}

		if (m_DifficultInfo != null)
		{
			m_DifficultInfo.SetDifficulty(m_Difficulty);
		}

		//必須キャラの依頼達成数.
		if (m_LabelQuestNum != null)
		{
			// With 3 of 5 quests cleared this shows the common quest label followed by "3/5".
			m_LabelQuestNum.text = string.Format("{0} {1}/{2}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_QUEST_LABEL), m_QuestNumCleared, m_QuestNumTotal);
		}
		
		//必須キャラ以外の依頼達成数.
		if (m_LabelHead != null)
		{
			m_LabelHead.text = string.Empty;
		}
	}

	private void UpdateQuestStatusSprite()
	{
		// ClearedHalfway and ClearedComplete look the same, with only the cleared badge shown. Any
		// other status, Normal included, hides the New and Cleared visuals.
		switch (this.QuestStatus)
		{
		case QuestModel.Param.Status.New:
			m_SpriteNewBG.gameObject.SetActive(true);
			m_SpriteNewShine.gameObject.SetActive(true);
			
			m_SpriteCleared.gameObject.SetActive(false);
			
			NewAnimation();
			break;
		case QuestModel.Param.Status.ClearedHalfway:
			//途中でクリア、または全て完了でクリア済みの場合.
			m_SpriteNewBG.gameObject.SetActive(false);
			m_SpriteNewShine.gameObject.SetActive(false);

			m_SpriteCleared.gameObject.SetActive(true);
			break;
		case QuestModel.Param.Status.ClearedComplete:
			//途中でクリア、または全て完了でクリア済みの場合.
			m_SpriteNewBG.gameObject.SetActive(false);
			m_SpriteNewShine.gameObject.SetActive(false);
			
			m_SpriteCleared.gameObject.SetActive(true);
			break;
		default:
			m_SpriteNewBG.gameObject.SetActive(false);
			m_SpriteNewShine.gameObject.SetActive(false);
			
			m_SpriteCleared.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// 挑戦済みには今回のプレイで達成した依頼数を引数に加えた値でください。
	/// </summary>
	/// <param name="difficulty">Difficulty.</param>
	public void Setup(int difficulty, QuestModel.Param.Status questStatus, int questNumTotal, int questNumCleared)
	{
		// Casts the enum to int and defers to the int overload.
		this.Setup(difficulty, (int)questStatus, questNumTotal, questNumCleared);
	}

	/// <summary>
	/// 挑戦済みには今回のプレイで達成した依頼数を引数に加えた値でください。
	/// </summary>
	/// <param name="difficulty">Difficulty.</param>
	public void Setup(int difficulty, int questStatus, int questNumTotal, int questNumCleared)
	{
		//自身情報設定.
		m_Difficulty = difficulty;
		// Both fields are set before the two update calls because those methods read them, not the
		// arguments.
		m_QuestStatus = (int)questStatus;

		m_QuestNumTotal = questNumTotal;
		m_QuestNumCleared = questNumCleared;

		UpdateQuestLabel();

		UpdateQuestStatusSprite();
	}
	
	/// <summary>
	/// new演出.
	/// </summary>
	public void NewAnimation()
	{
		// This check keeps the bounce loop from starting on rows that are not New.
		if (this.QuestStatus == QuestModel.Param.Status.New)
		{
			this.NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
		}
	}
	
	/// <summary>
	/// 簡易アニメーション
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="spriteAnimation"></param>
	public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
	{
		//既に動いてるアニメあったら消しておく.
		iTween.StopByName(obj, "NewAnimation");
		
		// The badge starts squashed wide and flat (1.25 by 0.5) and springs back to 1,1 with an
		// elastic ease over 0.75 s.
		Vector3 startScale = new Vector3(1.25f, 0.5f, 1f);
		// After the bounce the shine resets, and after a 1.75 s pause the scale snaps back to
		// startScale in 0.01 s. That snap's completion calls NewAnimation again, so a cycle lasts
		// about 2.5 s. Every tween carries the name "NewAnimation", so the StopByName at the start
		// cancels any pending cycle and repeated calls never stack loops.
		System.Action onComplete = delegate()
		{
			// 光沢アニメリセット処理
			spriteAnimation.Reset();
			
			System.Action _onComplete = ()=>
			{
				//初期化時スケールにしてリピートする
				NewAnimation(obj, spriteAnimation);
			};
			
			// トータルスケールアニメ.
			iTween.ScaleTo(obj, iTween.Hash(
				"name",		"NewAnimation",
				"scale",	startScale,
				"islocal",	true,
				"time",		0.01f,
				"delay",	1.75f,
				"oncomplete",	_onComplete
				));
		};
		
		// 初期化時スケール代入.
		obj.transform.localScale = startScale;
		// トータルスケールアニメ.
		iTween.ScaleTo(obj, iTween.Hash(
			"name",		"NewAnimation",
			"scale",	Vector3.one,
			"islocal",	true,
			"time",		0.75f,
			"easetype",	iTween.EaseType.easeOutElastic,
			"oncomplete",	onComplete
			));
	}
	#region from pak file

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		default:
			break;
		}

		// Every press, whatever the button's name, ends here. Nothing happens until the menu wires
		// m_OnButton.
		if (null != m_OnButton)
		{
			m_OnButton(this);
		}
	}
	#endregion from pak file
}

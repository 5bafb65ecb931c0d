/*
 * Fills one quest-list row from either a normal quest record or a co-op quest and reports taps
 * through a callback stored by Open. Each Open overload sets the labels and badge sprites, picks
 * one of three preset layouts by how many condition bands the row needs, and then calls
 * NewAnimation. NewAnimation loops a scale tween on the new-badge while m_IsNew is set, and
 * OnEnable restarts that loop when the row is shown again. ChangeViewMode switches between the
 * name page and the sub-mission detail page. The quest-skip handler hands the quest to a skip
 * dialog and, the first time, lays a two-page tutorial talk over it.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class UI_QuestListItem : MonoBehaviour
{
	/// <summary>
	/// One preset layout: the background height plus the local positions of the name label and the
	/// two sub-mission pages, which Open applies together.
	/// </summary>
	[System.Serializable]
	public class LayoutInfo
	{
		public int			SpriteBGHeight;
		public Vector3		NamePosition;
		public Vector3		SubmissionPosition;
		public Vector3		SubmissionDetailPosition;
	}

	public enum ItemType
	{
		Quest,
		BeforeTalk,
		AfterTalk,
		ProgressTalk,
	}

	/// <summary>
	/// Passing Max to ChangeViewMode hides all four page objects, since neither comparison matches
	/// it.
	/// </summary>
	public enum ViewMode
	{
		Name,
		SubMission,

		Max,
	}

	[SerializeField] protected UIButton				m_ButtonBG		= null;
	[SerializeField] protected UISprite				m_SpriteBG		= null;
	[SerializeField] protected UISprite				m_SpriteNewBG		= null;
	[SerializeField] protected UISpriteAnimation	m_SpriteNewShine		= null;
	[SerializeField] protected UISprite				m_SpriteClearBG		= null;
	[SerializeField] protected UISprite				m_SpriteClearQuestionBG		= null;
	[SerializeField] protected UISprite				m_SpriteRequirementBG		= null;
	[SerializeField] protected UISprite				m_SpriteRestrictBG		= null;
	[SerializeField] protected UISprite				m_SpriteHandicapBG		= null;
	[SerializeField] protected UISprite				m_SpriteGateway		= null;
	[SerializeField] protected UISprite				m_SpriteQuestSkip		= null;
	[SerializeField] protected GameObject		m_PageName		= null;
	[SerializeField] protected GameObject		m_PageSubMissionIcon		= null;
	[SerializeField] protected GameObject		m_PageSubMissionDetail		= null;
	[SerializeField] protected GameObject		m_PageMainMissionDetail		= null;
	[SerializeField] protected UILabel			m_LabelQuestCodeHeader		= null;
	[SerializeField] protected UILabel			m_LabelQuestCode		= null;
	[SerializeField] protected UI_DifficultInfo m_DifficultInfo			= null;
	[SerializeField] protected UILabel			m_LabelName				= null;
	[SerializeField] protected UILabel			m_LabelBattlePoint			= null;
	[SerializeField] protected UILabel			m_LabelMainMission			= null;
	[SerializeField] protected UILabel			m_LabelMissionRestrict	= null;
	[SerializeField] protected UILabel			m_LabelHandicapText	= null;
	[SerializeField] protected List<UISprite>	m_SpriteSubMissions		= null;
	[SerializeField] protected List<UISprite>	m_SpriteSubMissionsShines	= null;
	[SerializeField] protected List<UISprite>	m_SpriteSubMissionsFromSubMissionDetail		= null;
	[SerializeField] protected List<UISprite>	m_SpriteSubMissionsFromSubMissionDetailShaines	= null;
	[SerializeField] protected List<UILabel>	m_LabelSubMissions		= null;
	[SerializeField] protected UILabel			m_LabelCampaign			= null;
	[SerializeField] protected UISprite			m_SpriteLocked = null;
	[SerializeField] protected UILabel			m_LabelRecommendedLevel = null;

	/// <summary>
	/// Open picks XLarge when both restriction and handicap text are present, Large when exactly
	/// one is, and Small when neither is; the co-op Open uses only Large or Small.
	/// </summary>
	[SerializeField] protected LayoutInfo		m_LayoutXLarge					= null;
	[SerializeField] protected LayoutInfo		m_LayoutLarge					= null;
	[SerializeField] protected LayoutInfo		m_LayoutSmall					= null;

	public ItemType			m_ItemType		= ItemType.Quest;
	public bool				m_hasOpen		= false;
	/// <summary>
	/// Both Open overloads set this; the co-op overload fills it with a minimal record built from
	/// the co-op quest, so the skip handler and SetRecommendedLevel still have a record to read.
	/// </summary>
	public QuestModel.Param m_Quest			= null;
	public CoopQuestModel.Quest m_CoopQuest = null;
	public string			m_QuestCode		= string.Empty;
	private System.Action<UI_QuestListItem>	m_OnButton		= null;
	private System.Action<QuestSkipCompleteModel>		m_OnQuestComplete		= null;
	/// <summary>
	/// Drives the looping badge tween in NewAnimation; Open sets it from the quest status, and the
	/// talk subclass sets it from the read flags.
	/// </summary>
	protected bool			m_IsNew			= false;

	private UI_SimpleTalk	m_SimpleTalk		= null;

	/// <summary>
	/// Restarts the new-badge tween loop each time the row becomes active; it does nothing while
	/// m_IsNew is false.
	/// </summary>
	void OnEnable()
	{
		NewAnimation();
	}

	/// <summary>
	/// A locked row is tinted 0.7 grey in the disabled, default and hover colors, and an unlocked
	/// row goes back to white; UpdateColor then applies the new tint.
	/// </summary>
	public void SetLockedQuest(bool bLocked)
	{
		if (m_ButtonBG != null)
		{
			m_ButtonBG.disabledColor = !bLocked ? Color.white : new Color(0.7f,0.7f,0.7f);
			m_ButtonBG.defaultColor = !bLocked ? Color.white : new Color(0.7f,0.7f,0.7f);
			m_ButtonBG.hover = !bLocked ? Color.white : new Color(0.7f,0.7f,0.7f);
			m_ButtonBG.UpdateColor ( false, true );
		}
		if ( m_SpriteLocked != null )
		{
			m_SpriteLocked.gameObject.SetActive(bLocked);
		}
	}

	/// <summary>
	/// The label shows only when a quest is bound and its recommend text is non-empty; otherwise it
	/// is hidden.
	/// </summary>
	public void SetRecommendedLevel()
	{
		if ( m_LabelRecommendedLevel != null )
		{
			if ( m_Quest == null || string.IsNullOrEmpty( m_Quest.recommend ) )
			{
				m_LabelRecommendedLevel.gameObject.SetActive ( false );
			}
			else
			{
				m_LabelRecommendedLevel.gameObject.SetActive ( true );
				m_LabelRecommendedLevel.text = m_Quest.recommend;
			}
		}
	}

	/// <summary>
	/// Binds a normal quest. The collider and isEnabled follow whether onButton was given, so a row
	/// opened without a callback ignores taps. The restriction and handicap bands are hidden first
	/// and shown again only for non-empty text, so a reused row does not keep bands from an earlier
	/// quest.
	/// </summary>
	public void Open(QuestModel.Param quest, string questCode, System.Action<UI_QuestListItem> onButton = null, System.Action<QuestSkipCompleteModel> onQuestComplete = null)
	{
		m_Quest			= quest;
		m_QuestCode		= questCode;
		m_OnButton		= onButton;
		m_OnQuestComplete = onQuestComplete;

		m_ButtonBG.collider.enabled	= m_ButtonBG.isEnabled = m_OnButton != null;

		m_LabelQuestCode.text = m_QuestCode;
		m_LabelName.text				= quest.name;
		m_LabelMainMission.text			= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_CLEAR_CONDITION), quest.clearRequirement);
		m_LabelCampaign.text			= quest.campaignDesc;

		SetRecommendedLevel ();

		SetLockedQuest(false);

		m_SpriteRestrictBG.gameObject.SetActive(false);
		m_SpriteHandicapBG.gameObject.SetActive(false);

		if( quest.restrict != null && string.IsNullOrEmpty(quest.restrict.text) == false )
		{
			m_SpriteRestrictBG.gameObject.SetActive(true);
			m_LabelMissionRestrict.text	= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), quest.restrict.text);
		}
		if( !string.IsNullOrEmpty ( quest.hcText ) )
		{
			m_SpriteHandicapBG.gameObject.SetActive(true);
			m_LabelHandicapText.text	= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_HANDIDCAP_DESCRIPTION), quest.hcText);
		}

		// Example: with both restriction and handicap text, XLarge is used and the handicap band
		// moves up by 29 units; with only one of them, Large is used; with neither, Small is used.
		if( quest.restrict != null && string.IsNullOrEmpty(quest.restrict.text) == false && !string.IsNullOrEmpty ( quest.hcText ) )
		{
			m_SpriteBG.height = m_LayoutXLarge.SpriteBGHeight;
			m_LabelName.transform.localPosition				= m_LayoutXLarge.NamePosition;
			m_PageSubMissionIcon.transform.localPosition	= m_LayoutXLarge.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition	= m_LayoutXLarge.SubmissionDetailPosition;
			m_SpriteHandicapBG.gameObject.transform.localPosition += Vector3.up * 29;
		}
		else if(( quest.restrict != null && string.IsNullOrEmpty(quest.restrict.text) == false ) || !string.IsNullOrEmpty ( quest.hcText ))
		{
			m_SpriteBG.height = m_LayoutLarge.SpriteBGHeight;
			m_LabelName.transform.localPosition				= m_LayoutLarge.NamePosition;
			m_PageSubMissionIcon.transform.localPosition	= m_LayoutLarge.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition	= m_LayoutLarge.SubmissionDetailPosition;
		}
		else
		{
			m_SpriteBG.height = m_LayoutSmall.SpriteBGHeight;
			m_LabelName.transform.localPosition				= m_LayoutSmall.NamePosition;
			m_PageSubMissionIcon.transform.localPosition	= m_LayoutSmall.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition	= m_LayoutSmall.SubmissionDetailPosition;
		}

		// Each sprite list and label list is matched to the sub-missions by index, so entry i
		// shows subMissions[i]: a cleared sub-mission gets the on icon with its shine visible, and
		// an uncleared one gets the off icon with the shine hidden.
		var subMissions = quest.SubMissions;
		foreach (var sm in m_SpriteSubMissions.Select((v, i) => new { v, i }))
		{
			sm.v.spriteName = !subMissions[sm.i].IsCleared ? "icn_bouns_s_off_small" : "icn_bouns_s_on_small";
		}

		foreach ( var sm in m_SpriteSubMissionsShines.Select((v, i) => new {v, i}))
		{
			sm.v.gameObject.SetActive ( subMissions[sm.i].IsCleared );
		}

		foreach (var sm in m_SpriteSubMissionsFromSubMissionDetail.Select((v, i) => new { v, i }))
		{
			sm.v.spriteName = !subMissions[sm.i].IsCleared ? "icn_bouns_s_off_small" : "icn_bouns_s_on_small";
		}

		foreach (var sm in m_SpriteSubMissionsFromSubMissionDetailShaines.Select((v, i) => new { v, i }))
		{
			sm.v.gameObject.SetActive(subMissions[sm.i].IsCleared);
		}

		foreach (var ls in m_LabelSubMissions.Select((v, i) => new { v, i }))
		{
			// Newlines are removed so each sub-mission name renders on one line.
			ls.v.text = subMissions[ls.i].name.Replace("\n", string.Empty);
		}

		// New status shows the new badge, a complete clear shows the clear badge, and a halfway
		// clear shows the question clear badge.
		m_IsNew								= quest.QuestStatus == QuestModel.Param.Status.New;
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(quest.IsClearedComplete);
		m_SpriteClearQuestionBG.gameObject.SetActive(quest.IsClearedHalfway);

		m_SpriteGateway.gameObject.SetActive( false );

		// The skip badge appears only when canQuestSkip equals exactly 1; any other value hides
		// it.
		bool	isSkip		= (quest.canQuestSkip == 1);
		m_SpriteQuestSkip.gameObject.SetActive( isSkip );

		// Called last so the tween loop sees the m_IsNew value set above.
		NewAnimation();
	}

	/// <summary>
	/// Binds a co-op quest. It builds a QuestModel.Param holding only the id, list id, name and
	/// clear requirement, and copies any restriction into a new QuestRestrict, so code that reads
	/// m_Quest gets those fields. The quest-code labels and sub-mission icons are hidden, the
	/// battle point row and gateway sprite are shown, and the difficulty is set from the co-op
	/// record.
	/// </summary>
	public void Open(CoopQuestModel.Quest quest, System.Action<UI_QuestListItem> onButton = null)
	{
		m_Quest = new QuestModel.Param()
		{
			questId				= quest.questId,
			locationId			= quest.listId,
			name				= quest.name,
			clearRequirement	= quest.clearRequirement
		};

		m_CoopQuest = quest;

		m_OnButton		= onButton;

		m_ButtonBG.collider.enabled	= m_ButtonBG.isEnabled = m_OnButton != null;

		m_LabelName.text				= quest.name;
		m_LabelBattlePoint.transform.parent.gameObject.SetActive(true);
		m_LabelBattlePoint.text			= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_BATTLE_POINT), quest.teamBp.ToString());
		m_LabelMainMission.text			= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_CLEAR_CONDITION), quest.clearRequirement);
		m_LabelCampaign.text			= string.Empty;
	
		SetRecommendedLevel();

		// This overload reads no handicap text, so it uses Large when a restriction text exists
		// and Small otherwise.
		if ( quest.restrict != null && string.IsNullOrEmpty(quest.restrict.text) == false )
		{
			m_SpriteRestrictBG.gameObject.SetActive(true);
			m_LabelMissionRestrict.text	= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), quest.restrict.text);

			m_SpriteBG.height = m_LayoutLarge.SpriteBGHeight;
			m_LabelName.transform.localPosition				= m_LayoutLarge.NamePosition;
			m_PageSubMissionIcon.transform.localPosition	= m_LayoutLarge.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition	= m_LayoutLarge.SubmissionDetailPosition;
			var restrict			= new QuestRestrict
			{
				id					= quest.restrict.id,
				mainType			= quest.restrict.mainType,
				subType				= quest.restrict.subType,
				checkVal			= quest.restrict.checkVal,
				text				= quest.restrict.text
			};

			m_Quest.restrict		= restrict;
		}
		else
		{
			m_SpriteRestrictBG.gameObject.SetActive(false);
			m_SpriteBG.height = m_LayoutSmall.SpriteBGHeight;
			m_LabelName.transform.localPosition				= m_LayoutSmall.NamePosition;
			m_PageSubMissionIcon.transform.localPosition	= m_LayoutSmall.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition	= m_LayoutSmall.SubmissionDetailPosition;
		}

		m_PageSubMissionIcon.gameObject.SetActive(false);
		m_LabelQuestCodeHeader.gameObject.SetActive(false);
		m_LabelQuestCode.gameObject.SetActive(false);
		m_DifficultInfo.SetDifficulty(quest.difficulty);
		m_SpriteGateway.gameObject.SetActive( true );

		m_IsNew								= quest.QuestStatus == QuestModel.Param.Status.New;
		// A halfway clear and a complete clear both show the same clear badge here, and the
		// question badge stays hidden.
		var	isClear							= quest.QuestStatus == QuestModel.Param.Status.ClearedHalfway || quest.QuestStatus == QuestModel.Param.Status.ClearedComplete;
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(isClear);
		m_SpriteClearQuestionBG.gameObject.SetActive(false);
		m_SpriteQuestSkip.gameObject.SetActive(false);

		NewAnimation();
	}

	/// <summary>
	/// Returns the background height from the layout Open chose; for example, it returns the XLarge
	/// height when both bands are shown.
	/// </summary>
	public int GetHeight()
	{
		return m_SpriteBG.height;
	}

	/// <summary>
	/// Starts the badge loop only for new items; when m_IsNew is false, any tween already running
	/// is left alone.
	/// </summary>
	public void NewAnimation()
	{
		if( m_IsNew )
		{
			NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
		}
	}
	/// <summary>
	/// Runs an endless loop on obj. It snaps to scale (1.25, 0.5, 1), springs to scale 1 over 0.75
	/// s with elastic easing, resets the sprite animation, waits 2 s, snaps back to the start scale
	/// in 0.01 s, and then calls itself again. Stopping any tween named NewAnimation first keeps
	/// repeated calls from stacking loops.
	/// </summary>
	public void NewAnimation( GameObject obj, UISpriteAnimation spriteAnimation )
	{
		iTween.StopByName(obj, "NewAnimation");

		var startScale				= new Vector3(1.25f, 0.5f, 1f);
		System.Action onCompleteEnter			= delegate()
		{
			spriteAnimation.Reset();
			System.Action onCompleteExit		= delegate()
			{ this.NewAnimation(obj, spriteAnimation); };

			iTween.ScaleTo(obj, iTween.Hash(
				"name", "NewAnimation", "scale", startScale, "islocal", true, "time", 0.01f, "delay", 2f, "oncomplete", onCompleteExit
			));
		};

		obj.transform.localScale = startScale;
		iTween.ScaleTo(obj, iTween.Hash(
			"name", "NewAnimation", "scale", Vector3.one, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", onCompleteEnter
		));
	}

	/// <summary>
	/// Name mode shows the name, main-mission and sub-mission icon pages, and SubMission mode shows
	/// only the sub-mission detail page; the talk subclass overrides this with an empty body.
	/// </summary>
	public virtual void ChangeViewMode(ViewMode mode)
	{
		m_PageName.gameObject.SetActive(mode == ViewMode.Name);
		m_PageMainMissionDetail.gameObject.SetActive(mode == ViewMode.Name);
		m_PageSubMissionIcon.gameObject.SetActive(mode == ViewMode.Name);
		m_PageSubMissionDetail.gameObject.SetActive(mode == ViewMode.SubMission);
	}

	/// <summary>
	/// Sets m_Quest as the global current quest, then opens the skip dialog under the system GUI
	/// camera at unit scale and the origin, passing on the completion callback from Open.
	/// </summary>
	void OnClickQuestSkipButton( GameObject buttonObj )
	{
		Singleton<GlobalDataManager>.I.m_CurrentQuest = m_Quest;

		var	objQuestSkip	= Instantiate( Resources.Load("UI/Prefabs/UI_QuestSkip")) as GameObject;
		objQuestSkip.transform.parent	= Singleton<UIManager>.I.SystemGUICamera.transform;
		objQuestSkip.transform.localScale = Vector3.one;
		objQuestSkip.transform.localPosition = Vector3.zero;
		var questSkip		= objQuestSkip.GetComponent<UI_QuestSkip>();
		questSkip.Open(m_Quest, m_QuestCode, m_OnQuestComplete );

		// TUTORIAL
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsBoostEnd () == false &&
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "boost_tutorial_start" ) == false )
		{
			// The tutorial talk shows only while the boost tutorial is unfinished and its start
			// flag is unset. Closing the talk sets that flag, so the talk appears once; it then
			// destroys the talk and starts the skip dialog's tutorial step.
			m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			var	simpleTalkOpenInfo		= new UI_SimpleTalk.OpenInfo();
			var	pageInfo				= new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body				= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_QUEST_SKIP1);
			pageInfo.SetCharacter(20600000);
			simpleTalkOpenInfo.m_PageInfos.Add(pageInfo);
			var	pageInfo2				= new UI_SimpleTalk.PageInfo();
			pageInfo2.m_Body				= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_QUEST_SKIP2);
			pageInfo2.SetCharacter(20600000);
			simpleTalkOpenInfo.m_PageInfos.Add(pageInfo2);
			m_SimpleTalk.Open(simpleTalkOpenInfo, () => {
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "boost_tutorial_start" );
				Object.Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
				questSkip.StartTutorial ();
			});
		}
	}

	/// <summary>
	/// Tap handler: passes this row to the callback given to Open, and does nothing if no callback
	/// was given.
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		if (m_OnButton != null)
		{
			m_OnButton(this);
		}
	}
	
	/// <summary>
	/// Any existing talk is destroyed first, so this row owns at most one talk object; the new one
	/// is placed under parent at unit scale.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		DestroySimpleTalk();

		var	wrapper	= Instantiate (Resources.Load ("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		wrapper.transform.parent			= parent.transform;
		wrapper.transform.localScale		= Vector3.one;
		return wrapper.GetComponent<UI_SimpleTalk>();
	}
	
	/// <summary>
	/// The field is cleared after the destroy so later calls see no talk.
	/// </summary>
	private void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			Object.Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}
}

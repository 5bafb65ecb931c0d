/*
 * Builds the in-game pause menu from the current quest and player data held in GlobalDataManager,
 * and reports which button was pressed through onComplete with a PushedButton value. Setup chooses
 * one of three layouts. The minimal one shows only buttons, the compact one is for co-op or
 * exploration quests, and the full one adds sub-missions, the friend leader skill and a retry
 * button. The retry button starts disabled while the in-game UI is still waiting for retry time,
 * and Update enables it once that wait ends. OpenOption loads the option screen as a child and,
 * when it closes, rebuilds the in-game UI only if a layout-affecting setting changed.
 */
using UnityEngine;

public class UI_InGamePauseMenu : MonoBehaviour 
{
    public enum PushedButton
    {
        Close,
        Option,
        Retire,
        Retry,
    }

	/// <summary>
	/// Must be assigned before Start, which sizes the background collider to this panel.
	/// </summary>
	[HideInInspector]
	public UIPanel panel;

	[SerializeField]
	private UILabel locationName;
	[SerializeField]
	private UILabel missionName;
	[SerializeField]
	private UILabel missionPurpose;
	/// <summary>
	/// Sized to three by default. Setup indexes entries 0 to 2 directly, so each serialized array
	/// must hold at least three elements.
	/// </summary>
	[SerializeField]
	private UILabel[] subMissions = new UILabel[3];
    [SerializeField]
    private UISprite[] subMissionIcons = new UISprite[3];
    [SerializeField]
    private UISprite[] subMissionIconShines = new UISprite[3];
    [SerializeField]
    private UISprite[] separators = new UISprite[3];
	[SerializeField]
	private UILabel leaderSkillName;
	[SerializeField]
	private UILabel leaderSkillDesc;
	[SerializeField]
	private UILabel friendSkillRoot;
	[SerializeField]
	private UILabel friendSkillName;
	[SerializeField]
	private UILabel friendSkillDesc;
	[SerializeField]
	private UIWidget bgCollider;
	/// <summary>
	/// Receives the button that was pressed. Every click handler does nothing while this is null.
	/// </summary>
	[HideInInspector]
	public System.Action<PushedButton> onComplete;

	// Menuコンポーネント
	private UI_Option option;

    [SerializeField]
    private UISprite bg;
    [SerializeField]
    private UISprite closeButton;
    [SerializeField]
    private UISprite optionButton;
    [SerializeField]
    private UISprite retireButton;
    [SerializeField]
    private UIButton retryButton;

    //Option切替時の格納用
    private ConfigModel.Param.HandednessType handedness;
    /// <summary>
    /// Together with handedness, these hold the settings captured in OpenOption. They start as
    /// Unknown until the option screen has been opened.
    /// </summary>
    private ConfigModel.Param.MiniMapPos miniMapPos = ConfigModel.Param.MiniMapPos.Unknown;
    private ConfigModel.Param.FriendIconPos friendIconPos = ConfigModel.Param.FriendIconPos.Unknown;

    public UI_Option Option { get { return this.option; } }

    public void Setup(bool isCoop, bool isIgnoreLabel = false)
    {
        // Minimal layout: hides every label, sub-mission item and friend skill, shrinks the
        // background to 200 and moves the buttons to fixed heights. It then returns before any
        // quest data is read.
        if(isIgnoreLabel)
        {
            bg.height = 200;
            locationName.gameObject.SetActive(false);
            missionName.gameObject.SetActive(false);
            missionPurpose.gameObject.SetActive(false);
            leaderSkillName.gameObject.SetActive(false);
            leaderSkillDesc.gameObject.SetActive(false);
            optionButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, 0f, optionButton.transform.localPosition.z);
            retireButton.transform.localPosition = new Vector3(retireButton.transform.localPosition.x, 0f, retireButton.transform.localPosition.z);
            closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, 100f, closeButton.transform.localPosition.z);
            subMissions[0].gameObject.SetActive(false);
            subMissions[1].gameObject.SetActive(false);
            subMissions[2].gameObject.SetActive(false);
            subMissionIcons[0].gameObject.SetActive(false);
            subMissionIcons[1].gameObject.SetActive(false);
            subMissionIcons[2].gameObject.SetActive(false);
            separators[0].gameObject.SetActive(false);
            separators[1].gameObject.SetActive(false);
            separators[2].gameObject.SetActive(false);
            friendSkillRoot.gameObject.SetActive(false);
            friendSkillName.gameObject.SetActive(false);
            friendSkillDesc.gameObject.SetActive(false);
            //シナリオ時は撤退・リトライ非表示
            if (Singleton<InGameManager>.I.IsScenario)
            {
                retireButton.gameObject.SetActive(false);
                if (null != retryButton)
                {
                    retryButton.gameObject.SetActive(false);
                }
            }
            return;
        }
        // 拠点名
        locationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
        // ミッション名
        missionName.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
        // ミッション目的
        string lotObjective = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.lotObjective;
        // A generated quest with a null or empty objective falls back to the quest definition's
        // clear requirement.
        if (string.IsNullOrEmpty(lotObjective))
        {
            // 非ロット生成クエストなら、JSONから取得
            missionPurpose.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.clearRequirement;
        }else
        {
            missionPurpose.text = lotObjective;
        }
		// リーダースキル
        leaderSkillName.text = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.LeaderSkillName;
        leaderSkillDesc.text = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.LeaderSkillDescription;

		// Co-op and exploration quests use the compact layout, 450 high, with labels and buttons
		// at fixed heights and the retry button hidden.
		if (isCoop || Singleton<GlobalDataManager>.I.isExploreQuest)
        {
            bg.height = 450;
            locationName.transform.localPosition = new Vector3(0f, 171f, 0f);
            separators[0].transform.localPosition = new Vector3(0f, 138f, 0f);
            missionName.transform.localPosition = new Vector3(0f, 93f, 0f);
            missionPurpose.transform.localPosition = new Vector3(0f, 60f, 0f);
            separators[1].transform.localPosition = new Vector3(0f, 23.7f, 0f);

            // 探索クエストの場合はサブミッション、フレンドリーダースキルを出さない
            subMissions[0].gameObject.SetActive(false);
            subMissions[1].gameObject.SetActive(false);
            subMissions[2].gameObject.SetActive(false);
            subMissionIcons[0].gameObject.SetActive(false);
            subMissionIcons[1].gameObject.SetActive(false);
            subMissionIcons[2].gameObject.SetActive(false);
            separators[2].gameObject.SetActive(false);
            friendSkillRoot.gameObject.SetActive(false);
            friendSkillName.gameObject.SetActive(false);
            friendSkillDesc.gameObject.SetActive(false);
            optionButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, -145f, optionButton.transform.localPosition.z);
            retireButton.transform.localPosition = new Vector3(retireButton.transform.localPosition.x, -145f, retireButton.transform.localPosition.z);
            closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, 164f, closeButton.transform.localPosition.z);
            if (null != retryButton)
            {
                retryButton.gameObject.SetActive(false);
            }
        }
        else
		{
			// サブミッション
			subMissions[0].text = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm1Name.Replace("\n", string.Empty);
			subMissions[1].text = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm2Name.Replace("\n", string.Empty);
			subMissions[2].text = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm3Name.Replace("\n", string.Empty);

			// Each sub-mission's icon shows its on or off sprite, and its shine object is active
			// only when that sub-mission is cleared.
			subMissionIcons[0].spriteName = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
            subMissionIcons[1].spriteName = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
            subMissionIcons[2].spriteName = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
            subMissionIconShines[0].gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared);
            subMissionIconShines[1].gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared);
            subMissionIconShines[2].gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared);
			
            // フレンドリーダースキル
            if (Singleton<GlobalDataManager>.I.m_HelperInfo != null)
            {
                // A helper who is not being followed gets a message in place of the skill name and
                // no description. With no helper at all, both lines are hidden.
                if (Singleton<GlobalDataManager>.I.m_HelperInfo.following)
                {
                    friendSkillName.text = Singleton<GlobalDataManager>.I.m_HelperInfo.card.LeaderSkillName;
                    friendSkillDesc.text = Singleton<GlobalDataManager>.I.m_HelperInfo.card.LeaderSkillDescription;
                }
                else
                {
                    friendSkillName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INVALID_FOLLOWER_LEADER_SKILL);
                    friendSkillDesc.gameObject.SetActive(false);
                }
            }
            else
            {
                friendSkillName.gameObject.SetActive(false);
                friendSkillDesc.gameObject.SetActive(false);
            }
            
            //リトライ
            if (null != retryButton)
            {
                retryButton.gameObject.SetActive(true);
                // The collider and the button state are set together, so during the retry wait the
                // button neither takes clicks nor looks enabled. Update turns both on later.
                retryButton.GetComponent<Collider>().enabled = retryButton.isEnabled = !Singleton<InGameManager>.I.InGameUI.IsWaitRetryTime();
            }
		}

        //シナリオ時は撤退・リトライボタン非表示
        if (Singleton<InGameManager>.I.IsScenario)
        {
            // This check applies to both the compact and full layouts. The minimal layout performs
            // the same check before it returns.
            retireButton.gameObject.SetActive(false);
            if (null != retryButton)
            {
                retryButton.gameObject.SetActive(false);
            }
        }
	}
		
	void Start () 
	{
		// Sizes the background collider to cover the panel's full width and height.
		bgCollider.width = (int)this.panel.width;
		bgCollider.height = (int)this.panel.height;
    }

    void Update()
    {
        //リトライ可能タイミング到達時は起動
        if(null != retryButton && retryButton.gameObject.activeSelf && !retryButton.isEnabled && !Singleton<InGameManager>.I.InGameUI.IsWaitRetryTime())
        {
            // Acts only on a visible retry button that is still disabled, once the wait has ended,
            // so it turns the button on once after each Setup.
            retryButton.GetComponent<Collider>().enabled = retryButton.isEnabled = true;
        }
    }

	public void OpenOption()
	{
		// メニューをロード
		GameObject optionPrefab = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Option")) as GameObject;
		// The option screen is parented under this menu with its local position, rotation and
		// scale reset.
		option = optionPrefab.GetComponent<UI_Option>();
		option.transform.parent = this.transform;
		option.transform.localPosition = Vector3.zero;
		option.transform.localRotation = Quaternion.identity;
		option.transform.localScale = Vector3.one;

        // 元の設定を格納
        handedness = Singleton<GlobalDataManager>.I.m_Config.handednessType;
        miniMapPos = Singleton<GlobalDataManager>.I.m_Config.miniMap;
        friendIconPos = Singleton<GlobalDataManager>.I.m_Config.friendIcon;

        //設定切替時は再申請させる
        this.option.Open(true, () =>
        {
            // When the option screen closes, the in-game UI is reset only if one of these settings
            // differs. The option object is then destroyed and the reference cleared, so Option
            // returns null afterwards.
            if (handedness != Singleton<GlobalDataManager>.I.m_Config.handednessType || miniMapPos != Singleton<GlobalDataManager>.I.m_Config.miniMap || friendIconPos != Singleton<GlobalDataManager>.I.m_Config.friendIcon)
            {
                Singleton<InGameManager>.I.ResetInGameUI();
            }
            Destroy(this.option.gameObject);
            this.option = null;
        });
	}

    // 閉じる
    public void Close(System.Action onComplete)
    {
        // Only invokes the given callback. It neither uses onComplete nor hides anything itself.
        if(onComplete != null)
        {
            onComplete();
        }
    }

    // Retireボタン押下
    private void OnClickRetire(GameObject buttonObj)
    {
        // The Retire, Retry and Option handlers only forward their button to onComplete, and the
        // GameObject argument is unused.
        if(onComplete != null)
        {
            onComplete(PushedButton.Retire);
        }
    }

    // Retryボタン押下
    private void OnClickRetry(GameObject buttonObj)
    {
        if (onComplete != null)
        {
            onComplete(PushedButton.Retry);
        }
    }

    /// Optionボタン押下
    private void OnClickOption(GameObject buttonObj)
    {
        if (onComplete != null)
        {
            onComplete(PushedButton.Option);
        }
    }

    public void OnClickClose()
    {
        if (onComplete != null)
        {
			// Before reporting Close, this re-shows the virtual stick when an InGameManager exists
			// and has one. Nothing happens at all if onComplete is null.
			if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null)
			{
				Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
			}
            onComplete(PushedButton.Close);
        }
    }

    // Closeボタン（左上の小さいx）	押下
    private void OnClickClose(GameObject buttonObj)
    {
        // Behaves the same as the public OnClickClose; the clicked object argument is unused.
        if (onComplete != null)
        {
			if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null)
			{
				Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
			}
            onComplete(PushedButton.Close);
        }
    }
}

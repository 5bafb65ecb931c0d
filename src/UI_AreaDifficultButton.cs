/*
 * Shows the area's quest difficulty as a tappable badge that cycles Normal, Hard and Nightmare,
 * writes the choice into the common save data and then requests the Area out-game scene. A tap
 * updates nowDifficulty and the highlighted visuals at once. When nightmare is allowed, Update
 * commits only after Interval seconds of UI time pass with no further tap; otherwise each tap
 * commits immediately. Setup and CancelChangeOutGame redraw from the saved value. Update also
 * slides the badge with iTween by boost state, and MoveEnd releases it for the next slide.
 */
using UnityEngine;

public class UI_AreaDifficultButton : MonoBehaviour
{
    /// <summary>
    /// Seconds of UI time a chosen difficulty must stay untouched before it is committed; each tap
    /// resets the countdown to this value, so taps 0.5 s apart never commit until the player stops.
    /// </summary>
    private const float Interval = 0.7f;

    [SerializeField]
    private GameObject normalBG;
    [SerializeField]
    private GameObject hardBG;
    [SerializeField]
    private GameObject nightmareBG;

    [SerializeField]
    private UILabel normalLabel;
    [SerializeField]
    private UILabel hardLabel;
    [SerializeField]
    private UILabel nightmareLabel;

    [SerializeField]
    private UISprite normalCircleFrame;
    [SerializeField]
    private UISprite hardCircleFrame;
    [SerializeField]
    private UISprite nightmareCircleFrame;
    
    [SerializeField]
    private UISprite normalCircle;
    [SerializeField]
    private UISprite hardCircle;
    [SerializeField]
    private UISprite nightmareCircle;

    [SerializeField]
    private UISprite lockIcon;


    private Color grayColor = new Color(0.5f, 0.5f, 0.5f);
    private Color clearColor = new Color(255, 255, 255);

    private Vector3 validPos;
    private Vector3 validScale;
    private Vector3 invalidPos;
    private Vector3 invalidScale;

    //モード変更用
    private float time;

    /// <summary>
    /// Difficulty currently shown; while it differs from LastQuestDifficulty and time is positive,
    /// a commit is pending.
    /// </summary>
    AreaModel.Param.Difficulty nowDifficulty;

    bool moving;


    public void CleanUp()
    {
    }

    /// <summary>
    /// The nightmare circle frame appears only when the quest list shows nightmare, and the lock
    /// icon only when nightmare is not allowed; the highlight then follows the saved difficulty,
    /// with no change for any other value.
    /// </summary>
    public void Setup()
    {
        nightmareCircleFrame.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.ShowNightmare);
        lockIcon.gameObject.SetActive(!Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare);

        switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
        {
            case AreaModel.Param.Difficulty.Normal:
                changeToNormalUI();
                break;
            case AreaModel.Param.Difficulty.Hard:
                changeToHardUI();
                break;
            case AreaModel.Param.Difficulty.Nightmare:
                changeToNightmareUI();
                break;
        }

    }

    void Start()
    {
        time = 0;
        nowDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
    }


    void Update()
    {
        // Counts down only while a different difficulty is pending; if taps cycle back to the
        // saved value (Normal, Hard, Nightmare, Normal), the condition fails and nothing is
        // committed.
        if (time > 0f && nowDifficulty != Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
        {
            time -= Singleton<TimeManager>.I.DeltaTimeUI;

            if (time <= 0f)
            {
                // The saved difficulty is written before the scene change is requested, and time
                // is cleared so the commit runs once.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = nowDifficulty;
                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                time = 0f;
            }
        }
        // The badge sits near y = -160 when not boosted and y = -245 when boosted, with -200 as
        // the dividing line; e.g. y = -245 after boost ends starts a 0.5 s slide to -160, and at
        // exactly -200 neither branch runs.
        if (!moving)
        {
            var temppos = gameObject.transform.localPosition;

            if (temppos.y < -200 && ! Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.IsBoosted())
            {
                iTween.MoveTo(this.gameObject,
                    iTween.Hash("y", -160,
                    "islocal", true,
                    "time", 0.5f,
                    "oncomplete", "MoveEnd",
                    "oncompletetarget", gameObject,
                    "easetype", iTween.EaseType.easeOutQuad)
                    );
                moving = true;
            }
            else if(gameObject.transform.localPosition.y > -200 && Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.IsBoosted())
            {
                iTween.MoveTo(this.gameObject,
                    iTween.Hash("y", -245,
                    "islocal", true,
                    "time", 0.5f,
                    "oncomplete", "MoveEnd",
                    "oncompletetarget", gameObject,
                    "easetype", iTween.EaseType.easeOutQuad)
                    );
                moving = true;
            }
        }

    }

    /// <summary>
    /// Re-syncing nowDifficulty with the saved value makes Update's pending condition false, which
    /// abandons a countdown in progress and restores the matching highlight.
    /// </summary>
    public void CancelChangeOutGame()
    {
        nowDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
        switch (nowDifficulty)
        {
            case AreaModel.Param.Difficulty.Normal:
                changeToNormalUI();
                break;
            case AreaModel.Param.Difficulty.Hard:
                changeToHardUI();
                break;
            case AreaModel.Param.Difficulty.Nightmare:
                changeToNightmareUI();
                break;
        }
    }


    /// <summary>
    /// The pressed object's name selects the next difficulty: Normal goes to Hard, Hard to
    /// Nightmare when allowed or back to Normal otherwise, and Nightmare to Normal.
    /// </summary>
    private void OnButton(GameObject btn)
    {
        switch (btn.gameObject.name)
        {
            case "Normal":
                changeToHardUI();
                nowDifficulty = AreaModel.Param.Difficulty.Hard;
                break;
            case "Hard":
                if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare)
                {
                    changeToNightmareUI();
                    nowDifficulty = AreaModel.Param.Difficulty.Nightmare;
                }
                else
                {
                    changeToNormalUI();
                    nowDifficulty = AreaModel.Param.Difficulty.Normal;
                }
                    break;
            case "Nightmare":
                changeToNormalUI();
                nowDifficulty = AreaModel.Param.Difficulty.Normal;
                break;
        }

        // Only when nightmare is allowed is the commit deferred to Update's countdown; otherwise
        // the new value is saved and the Area scene requested immediately.
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare)
        {
            time = Interval;
        }
        else
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = nowDifficulty;
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
        }
    }

    /// <summary>
    /// Each changeTo method shows one background and label and lights that difficulty's circle and
    /// frame while graying the others; none of them touch nowDifficulty.
    /// </summary>
    private void changeToNormalUI()
    {
        normalBG.gameObject.SetActive(true);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(false);

        normalCircle.color = clearColor;
        normalCircleFrame.color = clearColor;

        hardCircle.color = grayColor;
        hardCircleFrame.color = grayColor;
        nightmareCircle.color = grayColor;
        nightmareCircleFrame.color = grayColor;

        normalLabel.gameObject.SetActive(true);
        hardLabel.gameObject.SetActive(false);
        nightmareLabel.gameObject.SetActive(false);
    }

    private void changeToHardUI()
    {

        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(true);
        nightmareBG.gameObject.SetActive(false);

        normalCircle.color = grayColor;
        normalCircleFrame.color = grayColor;
        hardCircle.color = clearColor;
        hardCircleFrame.color = clearColor;
        nightmareCircle.color = grayColor;
        nightmareCircleFrame.color = grayColor;

        normalLabel.gameObject.SetActive(false);
        hardLabel.gameObject.SetActive(true);
        nightmareLabel.gameObject.SetActive(false);

    }


    private void changeToNightmareUI()
    {
        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(true);

        normalCircle.color = grayColor;
        normalCircleFrame.color = grayColor;
        hardCircle.color = grayColor;
        hardCircleFrame.color = grayColor;
        nightmareCircle.color = clearColor;
        nightmareCircleFrame.color = clearColor;

        normalLabel.gameObject.SetActive(false);
        hardLabel.gameObject.SetActive(false);
        nightmareLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called by name through iTween's oncomplete on this object; it clears moving so Update can
    /// start the next slide, and until then no second tween is started.
    /// </summary>
    public void MoveEnd()
    {
        moving = false;
    }
}

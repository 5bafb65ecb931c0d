/*
 * Drives a button that cycles the quest difficulty shown on the area screen and commits the choice
 * to the saved LastQuestDifficulty, followed by an Area scene change. Each press advances
 * nowDifficulty and swaps the background and circle tints. When nightmare is allowed, the commit
 * waits Interval seconds, counted down in Update, so several presses can be made first; otherwise
 * it happens at once. CancelChangeOutGame puts the display back to the saved value.
 */
using UnityEngine;


public class UI_AreaDifficultBundleButton : MonoBehaviour
{
	/// <summary>
	/// Seconds of UI time, counted down in Update, between the last press and the commit.
	/// </summary>
	private const float Interval = 0.7f;
		
	[SerializeField] private GameObject normalBG;
	[SerializeField] private GameObject hardBG;
    [SerializeField]
    private GameObject nightmareBG;
    [SerializeField] private UITexture normalCircle;
    [SerializeField] private UITexture hardCircle;
    [SerializeField] private UITexture nightmareCircle;

	[SerializeField] private UISprite lockIcon;

    /// <summary>
    /// grayColor dims the unselected circles; clearColor tints the selected one.
    /// </summary>
    private UnityEngine.Color grayColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f);
    private UnityEngine.Color clearColor = new UnityEngine.Color(255.0f, 255.0f, 255.0f);
	private Vector3 validPos;
	private Vector3 validScale;
	private Vector3 invalidPos;
	private Vector3 invalidScale;
	private float time;
	private AreaModel.Param.Difficulty nowDifficulty;

	public void CleanUp()
	{
	}

	public void Setup()
	{
        // The nightmare circle shows according to ShowNightmare, while the lock icon shows
        // whenever nightmare is not allowed.
        nightmareCircle.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.ShowNightmare);
        lockIcon.gameObject.SetActive(!Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare);

		switch(Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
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
	// Use this for initialization
	void Start ()
	{
		time = 0;
		nowDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The countdown runs only while the pending choice differs from the saved one; cycling
		// back to the saved value pauses it with time still above zero, and the next press resets
		// it to Interval.
		if(time > 0)
		{
			if(nowDifficulty != Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
			{
				time -= Singleton<TimeManager>.I.DeltaTimeUI;
				if(time <= 0)
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = nowDifficulty;
					SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
					time = 0;
				}
			}
		}
	}

	public void CancelChangeOutGame()
	{
		// After this reset nowDifficulty equals the saved value, so Update no longer counts down
		// even if time is left.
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

	private void OnButton(GameObject btn)
	{
		// The button's object name tells the current state: Normal goes to Hard, Hard goes to
		// Nightmare when allowed or else back to Normal, and Nightmare goes back to Normal.
		switch(btn.gameObject.name)
		{
		case "Normal":
			changeToHardUI();
			nowDifficulty = AreaModel.Param.Difficulty.Hard;
			break;
        case "Hard":
            if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare)
            {
                // ナイトメア
                changeToNightmareUI();
                nowDifficulty = AreaModel.Param.Difficulty.Nightmare;
            }
            else
            {
                // 普通に戻る
                changeToNormalUI();
                nowDifficulty = AreaModel.Param.Difficulty.Normal;
            }
			break;
        case "Nightmare":
			changeToNormalUI();
			nowDifficulty = AreaModel.Param.Difficulty.Normal;
			break;
		}
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare)
        {
            // 許可されていれば演出
            time = Interval;
        }
		else 
		{
            // されていなければシーンを変える
			Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = nowDifficulty;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		}
        
	}

	/// <summary>
	/// Each changeTo method shows exactly one background and highlights its own circle, graying the
	/// other two.
	/// </summary>
	private void changeToNormalUI()
	{
		normalBG.gameObject.SetActive(true);
		hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(false);

        normalCircle.color = this.clearColor;
        hardCircle.color = this.grayColor;
        nightmareCircle.color = this.grayColor;
	}
	private void changeToHardUI()
	{
		normalBG.gameObject.SetActive(false);
		hardBG.gameObject.SetActive(true);
        nightmareBG.gameObject.SetActive(false);

        normalCircle.color = this.grayColor;
        hardCircle.color = this.clearColor;
        nightmareCircle.color = this.grayColor;
	}
	private void changeToNightmareUI()
    {
        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(true);

        normalCircle.color = this.grayColor;
        hardCircle.color = this.grayColor;
        nightmareCircle.color = this.clearColor;
    }
}

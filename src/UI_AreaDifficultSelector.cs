/*
 * Shows the saved quest difficulty and opens a menu for changing it. Setup runs SetupButton, which
 * marks the saved difficulty, and then SetupMenu. Button presses are routed by object name to
 * opening, closing or choosing a difficulty. Choosing a new one saves it and requests the Area
 * out-game scene, while choosing the current one just closes the menu.
 */
using UnityEngine;

public class UI_AreaDifficultSelector : MonoBehaviour
{
    [SerializeField]
    private UISprite                        normalBG;
    [SerializeField]
    private UISprite                        normalLabel;
    [SerializeField]
    private UISprite                        hardBG;
    [SerializeField]
    private UISprite                        hardLabel;
    [SerializeField]
    private UISprite                        nightmareBG;
	private System.Action					PreaOpenAction;
	private System.Action					PostCloseAction;

	[SerializeField]
	private GameObject						m_MenuRoot;

	[SerializeField]
	private UI_AreaDifficultMenu			m_DifficultMenu;

	private State			m_State;
	private enum State
	{
		Init,
		OnDrag,
		Decide,
	}

	private enum ButtonState
		{
			None,
			Lock,
			Selected,
			Selectable,
		}

	public void CleanUp()
	{
	}


	public void Setup()
	{
        SetupButton();
        SetupMenu();
    }

    public void SetupButton()
    {
        var difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;

        // Hiding all three first guarantees at most one background is visible; a saved value
        // outside the three cases leaves none shown.
        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(false);

        switch (difficulty)
        {
            case AreaModel.Param.Difficulty.Normal:
                normalBG.gameObject.SetActive(true);
                break;
            case AreaModel.Param.Difficulty.Hard:
                hardBG.gameObject.SetActive(true);
                break;
            case AreaModel.Param.Difficulty.Nightmare:
                nightmareBG.gameObject.SetActive(true);
                break;
        }
    }

    public void SetupMenu()
    {
        if( m_DifficultMenu != null )
		{
		}
	}


	private void OnButton( GameObject btn )
	{
		switch( btn.name )
		{
		case "Button Selector":
			OpenMenu();
			break;
		case "Button Close":
			CloseMenu();
			break;
		case "Button Normal":
			ChangeDifficult( AreaModel.Param.Difficulty.Normal );
			break;
		case "Button Hard":
            ChangeDifficult(AreaModel.Param.Difficulty.Hard);
            break;
        case "Button Nightmare":
            break;
		}
	}

    public void SetupNightmare()
    {
    }

    /// <summary>
    /// PreaOpenAction runs before the menu becomes active and PostCloseAction after it is hidden,
    /// giving callers a hook on each side; either may be null.
    /// </summary>
    public void OpenMenu()
	{
		if( PreaOpenAction != null )
		{
			PreaOpenAction();
		}
		if( m_DifficultMenu != null )
		{
			m_DifficultMenu.gameObject.SetActive( true );
		}

	}


	public void CloseMenu()
	{
		if( m_DifficultMenu != null )
		{
			m_DifficultMenu.gameObject.SetActive( false );
		}

		if( PostCloseAction != null )
		{
			PostCloseAction();
		}
	}

	/// <summary>
	/// Comparing against the saved value first avoids a scene change when the player picks the
	/// difficulty already in use, e.g. Hard while Hard is saved only closes the menu.
	/// </summary>
	private void ChangeDifficult( AreaModel.Param.Difficulty newDifficult )
	{
        AreaModel.Param.Difficulty oldDifficult;
        oldDifficult = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;

        //　フラグの格納
        if (oldDifficult != newDifficult)
        {
            
            Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = newDifficult;
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area );
        }
        else
		{
			CloseMenu();
		}
	}

}

/*
 * A button on the enhance-tree menu that opens or closes the limit-break detail panel on each
 * click and can mark star slots as rainbow stars.
 */
using UnityEngine;

using System.Collections.Generic;

public class UI_UnitEnhanceTreeMenuLimitBreakButton : MonoBehaviour 
{
	public UISprite 								bg;
	public UI_UnitEnhanceTreeMenu 					menu;
	public List<UITexture> 							stars = new List<UITexture>();

	// Use this for initialization
	void Start () 
	{
        
	}

	// Update is called once per frame
	void Update () 
	{
	    
	}

    /// <summary>
    /// The menu's detail reference decides the toggle: null means the panel is closed, so the click
    /// opens it, and any other value closes it.
    /// </summary>
    void OnClickLimitBreak()
    {
        if(menu.m_UI_UnitEnhanceLimitBreakDetail == null) {
            menu.DispLimitBreakDetail();
        }
        else {
            menu.CloseLimitBreakDetail();
        }
    }

    #region 虹覚醒スター
    public void SetupRainbow(int id)
    {
        // Checking for an existing RainbowStarIcon makes repeat calls with the same id harmless,
        // so no second component is added. The id must be a valid index into stars.
        if (stars[id].GetComponent<RainbowStarIcon>() == null)
        {
            stars[id].gameObject.SetActive(true);  // 非表示用のSpriteが表示となっていれば表示状態にしておく
            stars[id].gameObject.AddComponent<RainbowStarIcon>();
        }
    }
    #endregion
}

/*
 * Holds one stat row's background sprites and its caption, current-value and preview-value labels.
 */
using UnityEngine;

public class UI_GuildSkillTreeMenuParameter : MonoBehaviour
{
    public UISprite bg = null;
    public UISprite captionBG = null;

    public UILabel caption = null;
    public UILabel currentValue = null;
    public UILabel addValue = null;

	void Start ()
    {
	}
	
	void Update ()
    {
	}
}

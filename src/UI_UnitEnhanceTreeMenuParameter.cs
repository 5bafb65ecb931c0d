using UnityEngine;

/// <summary>
/// One display row. While a preview is shown, currentValue shifts left by addValue's width.
/// </summary>
public class UI_UnitEnhanceTreeMenuParameter : MonoBehaviour 
{
	public UISprite 				bg;
	public UISprite 				captionBG;
	public UILabel 					caption;
	public UILabel 					currentValue;
	public UILabel 					addValue;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}

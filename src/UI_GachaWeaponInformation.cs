/*
 * Fills the name and parameter windows for one advertised weapon and reveals the model texture
 * with a half-second tween. Close runs no animation and calls its callback immediately, which the
 * crystal item relies on to build the next weapon at once.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// ガチャの武器情報.
/// </summary>
public class UI_GachaWeaponInformation : MonoBehaviour {
    [SerializeField]
    private UISprite bg;
	[SerializeField]
	private UISprite footerBg;
	public GameObject                       button;
	public UIPanel                          panel;
	public UITexture						modelView;
	public UI_GachaWeaponNameWindow			nameWindow;
	public UI_GachaWeaponParameterWindow	parameter;

	public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		nameWindow.Setup (weapon);
		parameter.Setup (weapon);

		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "onupdate", "OnUpdateOpen", "easetype", iTween.EaseType.easeInQuad));
	}
	
	private void OnUpdateOpen(float value)
	{
		// As the value goes from 0 to 1, the visible UV height grows from almost 0 to full and
		// alpha fades in; at 0.5 both are about half.
		modelView.uvRect = new Rect (0, 0, 1, Mathf.Lerp(0.00001f, 1f, value));
		modelView.color = Color.Lerp (new Color (1, 1, 1, 0), new Color (1, 1, 1, 1), value);
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Close(Action onComplete)
	{
		if(onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// 高さ取得.
	/// </summary>
	public float Height
	{
		get
		{
			return panel.height;
		}
	}
}

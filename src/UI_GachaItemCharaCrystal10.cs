/*
 * Crystal gacha item with one-pull and ten-pull buttons; it reports which one was pressed along
 * with itself, and exposes its background height for layout.
 */
using UnityEngine;
using System;

/// <summary>
/// ガチャ画面のキャラクリスタルアイテム.
/// </summary>
public class UI_GachaItemCharaCrystal10 : MonoBehaviour
{
	#region SerializeField
	[SerializeField]
	private UISprite m_SpriteBG;
	#endregion

	public Action<Type, UI_GachaItemCharaCrystal10> m_OnButton;

	public GachaMaster m_GachaMaster1 { get; set; }
	public GachaMaster m_GachaMaster10 { get; set; }

	public enum Type
	{
		Play1,
		Play10
	}

	/// <summary>
	/// ボタン.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// The pressed object's name picks the type; any other name is ignored.
		switch (buttonObj.name)
		{
		case "Button Play 1": if(m_OnButton != null) m_OnButton(Type.Play1, this); break;
		case "Button Play 10": if(m_OnButton != null) m_OnButton(Type.Play10, this); break;
		}
	}

	/// <summary>
	/// 高さ取得.
	/// </summary>
	public int Height
	{
		get
		{
			return m_SpriteBG.height;
		}
	}
}

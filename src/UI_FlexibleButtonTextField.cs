/*
 * Extends the resizing text panel with a button row beneath the text. The background grows with
 * the label and the row moves down by the same amount.
 */
using UnityEngine;

/// <summary>
/// 共通UI:　高さが変動するダイアログなどに使用できるフレキシブルなテキストとボタンを追加するクラス
/// </summary>
public class UI_FlexibleButtonTextField : UI_FlexibleTextField
{
	[SerializeField] protected GameObject buttons = null;
	[SerializeField] protected UISprite m_Button = null;

	private float m_initHeight;

	private void Awake()
	{
		m_initHeight = m_Background.height;

		m_Label.overflowMethod = UILabel.Overflow.ResizeHeight;
		// Here the margin is measured from the layout as the gap between the top edges of the
		// background and the label.
		Transform bg = m_Background.transform;
		m_MarginHeight = Mathf.RoundToInt(bg.InverseTransformPoint(m_Background.worldCorners[1]).y - bg.InverseTransformPoint(m_Label.worldCorners[1]).y);
	}

	//--------メンバ変数群--------

	//テキスト
	public string text
	{
		get
		{
			return m_Label.text;
		}
		set
		{
			m_Label.text = value;
			Resize();
		}
	}

	//テキストの高さ
	public int height
	{
		get
		{
			return m_MarginHeight * 2 + (int) m_Label.localSize.y + m_Button.height;
		}
	}

	//--------メンバ関数群--------

	//背景画像をテキストの量に合わせて変動させる
	private void Resize()
	{
		m_Background.height = height;
		// Example: starting 200 high and growing to 260 moves the buttons to y = -60.
		buttons.transform.localPosition = new Vector3(0, -(height - m_initHeight), 0);
	}
}

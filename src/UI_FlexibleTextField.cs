/*
 * Keeps a background widget as tall as its label plus 20 on each side. Setting text resizes it at
 * once, so a label 60 high gives a background 100 high.
 */
using UnityEngine;

/// <summary>
/// 共通UI:　高さが変動するダイアログなどに使用できるフレキシブルなテキストを追加するクラス
/// </summary>
public class UI_FlexibleTextField : MonoBehaviour
{	
	[SerializeField] protected UIWidget m_Background = null;
	[SerializeField] protected UILabel m_Label = null;

	protected int m_MarginHeight;
	private int hardMargin = 20;

	private void Awake()
	{
		m_Label.overflowMethod = UILabel.Overflow.ResizeHeight;
		m_MarginHeight = hardMargin;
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
			return m_MarginHeight * 2 + (int) m_Label.localSize.y;
		}
    }

    //--------メンバ関数群--------

    //背景画像をテキストの量に合わせて変動させる
    private void Resize()
    {
		m_Background.height = height;
    }
}

using System.Globalization;
using UnityEngine;

public class UI_InGameCrusade : MonoBehaviour 
{
	// 変数
	[SerializeField]
	private UILabel scoreLabel;

	public int Score
	{
		get
		{
			return int.Parse(this.scoreLabel.text, NumberStyles.Integer | NumberStyles.AllowThousands);
		}
		set
		{
			// 保持しとく
			Singleton<InGameManager>.I.CrusadePoint = value;

			// Adds group separators, e.g. 12345 shows as "12,345".
			this.scoreLabel.text = string.Format("{0:#,0}", Singleton<InGameManager>.I.CrusadePoint);
		}
	}

	public GameObject scoreObj
	{
		get
		{
			return this.scoreLabel.gameObject;
		}
	}

	// 初期化処理
	public void Init(int defaultScore = 0)
	{
		this.Score = defaultScore;
	}

	/// <summary>
	/// Score's setter adds to the crusade's points, so this adds the points gained.
	/// </summary>
	public void AddScore(int score)
	{
		this.Score = score;
	}

}

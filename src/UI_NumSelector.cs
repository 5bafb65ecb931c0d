/// <summary>
/// Number picker that keeps its Value within a min–max range and shows it on a label. Buttons step
/// the value by ±1 and ±10 and hide at the limits.
/// </summary>
public class UI_NumSelector : UnityEngine.MonoBehaviour
{
	#region 変数
	private int m_Value;

	[UnityEngine.SerializeField]
	private UILabel m_Label;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_ButtonPlus1;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_ButtonPlus10;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_ButtonMinus1;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_ButtonMinus10;
	#endregion

	#region プロパティ

	/// <summary>
	/// 値
	/// </summary>
	public int Value
	{
		get { return m_Value; }
		set
		{
			// Every write is clamped. With a range of 0 to 5, Value 3 plus 10 gives 13, which is
			// stored as 5, and the plus buttons are hidden.
			var val = UnityEngine.Mathf.Clamp(value, m_ValueMin, m_ValueMax);
			m_Value = val;
			m_Label.text = m_Value.ToString();

			var isDispPlusButton = !IsMax();
			var isDispMinusButton = !IsMin();
			m_ButtonPlus1.gameObject.SetActive(isDispPlusButton);
			m_ButtonPlus10.gameObject.SetActive(isDispPlusButton);
			m_ButtonMinus1.gameObject.SetActive(isDispMinusButton);
			m_ButtonMinus10.gameObject.SetActive(isDispMinusButton);
		}
	}

	#endregion

	#region メソッド

	public bool IsMax()
	{
		return m_Value >= m_ValueMax;
	}

	public bool IsMin()
	{
		return m_Value <= m_ValueMin;
	}

	public void SetRange(int min, int max)
	{
		m_ValueMin = min;
		m_ValueMax = max;
		// Re-applies the current value, so it is clamped to the new range and the buttons refresh.
		Value = m_Value;
	}

	#endregion

	#region コールバック

	/// <summary>
	/// ボタンを押した時の処理
	/// </summary>
	private void OnButton(UnityEngine.GameObject buttonObj)
	{
		// Buttons are told apart only by object name, so the names must match these strings
		// exactly.
		switch (buttonObj.name)
		{
			case "Plus 1":
				Value = m_Value + 1;
				break;

			case "Plus 10":
				Value = m_Value + 10;
				break;

			case "Minus 1":
				Value = m_Value - 1;
				break;

			case "Minus 10":
				Value = m_Value - 10;
				break;
		}
	}

	#endregion

	#region

	/// <summary>
	/// The range is 0 to 9999999 until SetRange is called.
	/// </summary>
	private int m_ValueMax = 9999999;
	private int m_ValueMin;

	#endregion
}

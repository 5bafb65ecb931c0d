using UnityEngine;

/// <summary>
/// 入力欄の確定
/// Sits beside a UIInput; OnSubmit commits what is being typed (an unfinished IME composition
/// included) into the input's value.
/// </summary>
public class UIInputWcatValidation : MonoBehaviour
{
	public void OnSubmit()
	{
		GetComponent<UIInput>().Submit();
	}
}

using UnityEngine;

/// <summary>
/// ON OFFのトグルが舞かすれるボタン（ファイナルファンタジーの装備ボタンのイメージ）
/// </summary>
public class UI_Toggle : MonoBehaviour
{
	/// <summary>
	/// トグルONの時のイメージ
	/// </summary>
	[SerializeField]
	private GameObject onObj;

	/// <summary>
	/// トグルOFFの時のイメージ
	/// </summary>
	[SerializeField]
	private GameObject offObj;

	/// <summary>
	/// トグルの状態
	/// </summary>
	[SerializeField]
	private bool isValid = true;

	/// <summary>
	/// プロパティ
	/// </summary>
	public bool IsValid
	{
		get
		{
			return this.isValid;
		}
		set
		{
			this.isValid = value;
			// The images change only through this setter or SetValid; setting the field alone does
			// not switch them.
			this.SetValid(this.isValid);
		}
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// トグルの状態を更新する関数
	/// </summary>
	/// <param name="isValid">有効状態かどうか</param>
	public void SetValid(bool isValid)
	{
		this.onObj.SetActive(isValid);
		this.offObj.SetActive(!isValid);
	}

	/// <summary>
	/// ボタンが押された時のコールバック
	/// </summary>
	/// <param name="obj">イベントが呼ばれたオブジェクト</param>
	public void OnButton(GameObject obj)
	{
		// Each press flips the state and swaps the on and off images.
		this.IsValid = !this.isValid;
	}
}

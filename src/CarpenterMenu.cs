using UnityEngine;

/// <summary>
/// 大工メニュー
/// Shows how many carpenters are at work out of how many the town has, and the crystal price of
/// one more; its button hires one. It slides in and out with the town's other menus.
/// </summary>
public class CarpenterMenu : MonoBehaviour
{
	[SerializeField]
	private GameObject m_MenuObject;
	[SerializeField]
	private UILabel m_LabelCarpenterNum;
	[SerializeField]
	private UILabel m_LabelCrystal;

	// 画面外の位置
	[SerializeField]
	private Vector3 m_OutPosition = new Vector3(-200, 0, 0);

	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
		this.gameObject.SetActive(true);
		Refresh();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// 表示の更新
	/// </summary>
	public void Refresh()
	{
		var town = Singleton<GlobalDataManager>.I.m_Player.town;
		m_LabelCarpenterNum.text = string.Format("{0}/{1}", Singleton<TownManager>.I.GetWorkCarpenters(), town.carpenterNum);
		m_LabelCrystal.text = town.crystalForCarpenter.ToString();
	}

	/// <summary>
	/// 外から入ってくる
	/// </summary>
	public void ScreenIn(float time = 1)
	{
		iTween.Stop(m_MenuObject);
		if (time == 0)
		{
			m_MenuObject.transform.localPosition = Vector3.zero;
			return;
		}
		iTween.MoveTo(m_MenuObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
	}

	/// <summary>
	/// 外へ出ていく
	/// </summary>
	public void ScreenOut(float time = 1)
	{
		iTween.Stop(m_MenuObject);
		if (time == 0)
		{
			m_MenuObject.transform.localPosition = m_OutPosition;
			return;
		}
		iTween.MoveTo(m_MenuObject, iTween.Hash("position", m_OutPosition, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
	}

	// 大工を雇うボタン
	void OnClickAddCarpenter(GameObject buttonObj)
	{
		if (TownManager.I.isScreenShotMode)
		{
			return;
		}
		TownManager.I.RequestAddCarpenter(Refresh);
	}
}

using UnityEngine;

/// <summary>
/// おでかけ中のメニュー
/// Shown while visiting a friend's town: the friend's name, the walk button, and the button that
/// goes back home.
/// </summary>
public class OdekakeMenu : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelFriendName;
	[SerializeField]
	private GameObject walkObject;			///歩く
	[SerializeField]
	private GameObject walkItemObject;		///歩きアイテム
	[SerializeField]
	private GameObject viewItemObject;		///街を観る

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(FriendInfo friendInfo)
	{
		m_LabelFriendName.text = friendInfo == null ? string.Empty : friendInfo.userInfo.name;
		this.gameObject.SetActive(true);
		ShowWalkButton(true, true);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// 歩くボタンの表示. bWalk picks the walk icon, otherwise the view icon.
	/// </summary>
	public void ShowWalkButton(bool bShow, bool bWalk)
	{
		walkObject.SetActive(bShow);
		if (bShow)
		{
			walkItemObject.SetActive(bWalk);
			viewItemObject.SetActive(!bWalk);
		}
	}

	// 歩くボタン
	void OnClickWalk(GameObject buttonObj)
	{
		if (TownManager.I.isScreenShotMode)
		{
			return;
		}
		if (CharacterManager.I.myChara == null)
		{
			TownManager.I.SetupWalkingMode();
		}
		else
		{
			TownManager.I.CleanupWalkingMode();
		}
	}

	// 帰るボタン
	void OnClickReturn(GameObject buttonObj)
	{
		if (TownManager.I.isScreenShotMode)
		{
			return;
		}
		TownManager.I.ChangeScene(TownManager.NextScene.ResetSaveData);
	}
}

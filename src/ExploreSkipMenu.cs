/*
 * Shows the menu for paying crystals to skip an exploration's remaining time. Open binds the
 * target exploration and a callback, fills in the labels and scales the dialog in. While the menu
 * is open, Update recomputes the cost every frame. When time has run out or the cost reaches zero,
 * it shows a single OK notice that closes the menu. Otherwise it refreshes the labels whenever the
 * cost changes. The skip button asks for confirmation and re-checks the crystal balance before
 * calling the callback with true and the cost. Close calls it with false and 0.
 */
using System;
using UnityEngine;

public class ExploreSkipMenu : MonoBehaviour
{
	[SerializeField]
	GameObject dialogObject;
	
	[SerializeField]
	UILabel titleLabel;
	
	[SerializeField]
	UILabel msgLabel;

	[SerializeField]
	UIButton actionButton;

	[SerializeField]
	UIButton closeButton;
	
	[SerializeField]
	UILabel cristalValueLabel;

	/// <summary>
	/// bOpen gates Update, Close and both click handlers.
	/// </summary>
	bool bOpen;
	/// <summary>
	/// This is the last cost shown, so Update can tell when it changes.
	/// </summary>
	int cristalNum;

	UserExploreModel.Param targetExplore;
	Action<bool, int> completeCallback;

	/// <summary>
	/// These flags track the confirmation dialog and the finish notice, so a dialog is not opened
	/// twice.
	/// </summary>
	bool bOpenDialog;
	bool bOpenFinishDialog;

	void Start()
	{
	}
	
	void Update()
	{
		if (!bOpen)
			return;

        int currentNum = GetNeedCristal();

		// Once the end time passes, the remaining ticks are zero or less, so the notice appears
		// even if the cost is still positive.
		if (GetConstructionRemainingTime().Ticks <= 0 || currentNum <= 0)
		{
            // スキップ可能な時間がないか、０クリスタルスキップ可能な時
			if (!bOpenFinishDialog)
			{
				// The flag is set before opening the dialog, so later frames do not open another
				// one while it is showing.
				bOpenFinishDialog = true;

				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_ALREADY),
					(Dialog.Result result) =>
				{
					Close();
					bOpenFinishDialog = false;
				});
			}
		}
		else
		{
            // 必要なクリスタル数が変わったら情報を更新する
			if(cristalNum != currentNum)
				UpdateInfo();
		}
	}

    // 探索スキップメニューを開く
    public void Open(UserExploreModel.Param target, Action<bool, int> onComplete = null)
	{
		// A null target is rejected before any state changes.
		if (target == null)
			throw new Exception();

		targetExplore = target;
		completeCallback = onComplete;

		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_NOW);

		UpdateInfo();
		
		actionButton.collider.enabled = actionButton.isEnabled = true;
		closeButton.collider.enabled = closeButton.isEnabled = true;
		
		gameObject.SetActive(true);
		bOpen = true;
		
		// The dialog starts at zero scale, so the 0.1 s tween grows it to full size.
		dialogObject.transform.localScale = Vector3.zero;

		iTween.ScaleTo(dialogObject, iTween.Hash(
			"scale", Vector3.one,
			"islocal", true,
			"time", 0.1f,
			"easetype", iTween.EaseType.linear,
			"oncomplete", (Action)(() =>
				{
					// The panels under the dialog are refreshed once the dialog reaches full
					// scale.
					foreach(var item in dialogObject.GetComponentsInChildren<UIPanel>())
					{
						item.Refresh();
					}
				})
			));
    }

    // 探索スキップメニューを閉じる
    public void Close()
    {
        if (!bOpen)
            return;

        // An open confirmation is dismissed with No before the menu hides.
        if (bOpenDialog)
            Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);

		bOpenDialog = false;
		
		// 表示OFF
		bOpen = false;
		gameObject.SetActive(false);

		// Closing always reports false and 0, and then drops the callback so it cannot fire again.
		if (completeCallback != null)
			completeCallback(false, 0);

		completeCallback = null;
    }

    // 探索が終了するまでの時間を取得する
	TimeSpan GetConstructionRemainingTime()
    {
		if (targetExplore == null)
			return TimeSpan.Zero;
	    
		if (string.IsNullOrEmpty(targetExplore.endDate))
			return TimeSpan.Zero;
	    
		// The end date string is parsed and then compared with the current UTC time. After the
		// end, the result is negative.
		DateTime endDate = DateTime.Parse(targetExplore.endDate);
	    
		return endDate - DateTime.UtcNow;
    }

    // 今スキップする場合にかかるクリスタル数を計算する
    public int GetNeedCristal()
	{
		if (targetExplore == null)
			return 0;

		// The cost is the remaining seconds divided by the seconds each crystal covers, rounded
		// up. For example, 125 s at 60 s per crystal gives ceil(2.08), which is 3. A remaining
		// time of -0.5 s rounds to 0, which is what lets Update detect the end.
		return (int)Math.Ceiling(GetConstructionRemainingTime().TotalSeconds/ Singleton<GlobalDataManager>.I.crystalPerSecondsExplore);
    }

    // 表示を更新
    void UpdateInfo()
	{
		cristalNum = GetNeedCristal();

		cristalValueLabel.text = cristalNum.ToString();
		
		msgLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_CONFIRM_1),cristalNum);

		// The skip button is enabled only when the cost does not exceed the player's crystals. For
		// example, a cost of 3 with 2 crystals disables it.
		actionButton.collider.enabled = actionButton.isEnabled = (cristalNum <= Singleton<GlobalDataManager>.I.m_Player.status.crystal);
    }
    
   	// スキップボタンが押されたか
    void OnClickAction()
    {
        if (!bOpen)
            return;
        
        bOpenDialog = true;


		string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_CONFIRM_2), GetNeedCristal());
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (Dialog.Result result) =>
        {
			bOpenDialog = false;

 			if (result == Dialog.Result.Yes)
			{
				// The cost is computed again at confirmation time, because time has passed since
				// the dialog opened.
				if (GetNeedCristal() > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
				{
					// クリスタル購入へ: this menu stays open.
					UIController.OpenCrystalShortageDialog();
				}
				else
				{
					// The menu hides without calling Close, so the callback receives true and the
					// current cost instead of false and 0.
					base.gameObject.SetActive(false);

					if (completeCallback != null)
						completeCallback(true, GetNeedCristal());
				}
			}
        },false);
    }

	// 閉じるボタンが押されたか
	void OnClickClose()
	{
		// 表示がONになってなければ処理しない
		if (!bOpen)
			return;

		Close();
	}
}

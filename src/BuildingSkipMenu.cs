using System;
using UnityEngine;

/// <summary>
/// 建築スキップメニュー
/// Offers to finish a building under construction at once for crystals. While it is open, the
/// cost is recomputed every frame from the remaining time. The callback gets (true, cost) when the
/// player skips, (false, 0) when the menu closes without a skip.
/// </summary>
public class BuildingSkipMenu : UIController
{
	[SerializeField]
	GameObject dialogObject;

	[SerializeField]
	UIButton closeButton;

	[SerializeField]
	UILabel cristalValueLabel;

	bool bOpen;
	int cristalNum;

	Building targetBuilding;
	Action<bool, int> completeCallback;

	void Update()
	{
		if (!bOpen)
			return;

		// 建築が終わったら閉じる
		if (targetBuilding == null || !targetBuilding.isStartup || GetNeedCristal() <= 0)
		{
			Close();
			return;
		}
		if (cristalNum != GetNeedCristal())
			UpdateInfo();
	}

	// 建築スキップメニューを開く
	public void Open(Building target, Action<bool, int> onComplete = null)
	{
		targetBuilding = target;
		completeCallback = onComplete;

		UpdateInfo();
		closeButton.collider.enabled = closeButton.isEnabled = true;

		gameObject.SetActive(true);
		bOpen = true;

		dialogObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(dialogObject, iTween.Hash(
			"scale", Vector3.one,
			"islocal", true,
			"time", 0.1f,
			"easetype", iTween.EaseType.linear
			));
	}

	// 建築スキップメニューを閉じる
	public new void Close()
	{
		if (!bOpen)
			return;

		bOpen = false;
		gameObject.SetActive(false);

		if (completeCallback != null)
			completeCallback(false, 0);
		completeCallback = null;
	}

	// 建築が終わるまでの時間
	TimeSpan GetConstructionRemainingTime()
	{
		if (targetBuilding == null || string.IsNullOrEmpty(targetBuilding.Info.buildRestTime))
			return TimeSpan.Zero;

		TimeSpan rest = TimeSpan.Parse(targetBuilding.Info.buildRestTime);
		return rest - new TimeSpan(DateTime.Now.Ticks - targetBuilding.ConstructStartTime.Ticks);
	}

	// 今スキップする場合にかかるクリスタル数
	public int GetNeedCristal()
	{
		int perSecond = Singleton<GlobalDataManager>.I.townMaster.skipCrystalPerSecond;
		if (perSecond <= 0)
			return 0;
		return (int)Math.Ceiling(GetConstructionRemainingTime().TotalSeconds / perSecond);
	}

	// 表示を更新
	void UpdateInfo()
	{
		cristalNum = GetNeedCristal();
		cristalValueLabel.text = cristalNum.ToString();
	}

	// スキップボタン
	void OnClickAction()
	{
		if (!bOpen)
			return;

		if (GetNeedCristal() > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
		{
			OpenCrystalShortageDialog();
			return;
		}

		// Hides the menu without Close, so the callback gets (true, cost).
		bOpen = false;
		gameObject.SetActive(false);
		if (completeCallback != null)
			completeCallback(true, GetNeedCristal());
		completeCallback = null;
	}

	// 閉じるボタン
	void OnClickClose()
	{
		Close();
	}
}

/*
 * Mirrors the NetworkManager bulk-download state into two bars, polling from Start and then every
 * frame in Update. One bar shows completed and total file counts, the other a percentage. Cached
 * previous values mean labels and fill amounts are written only when a value changes. The skip
 * button forwards to ActionOnSkipButton when it is set.
 */
using System;
using UnityEngine;


public class UI_BulkDownloadInfo : MonoBehaviour
{
	public UISprite Progress;

	public UILabel LabelProgress;

	public UISprite ProgressTotal;

	public UILabel LabelProgressTotal;

	public UILabel LabelDetail;

	public Action ActionOnSkipButton;

	/// <summary>
	/// Last values written to the UI, compared each frame to skip unchanged writes.
	/// </summary>
	private int m_OldTotal;

	private int m_OldComplete;

	private float m_OldProgressTotal;

	private float m_OldProgress;

	/// <summary>
	/// Not reset in initParam, but its default of 0 matches the "0%" label set there.
	/// </summary>
	private int m_OldRatio;


	private void Start()
	{
		initParam();
		syncNetworkManager();
	}

	private void Update()
	{
		syncNetworkManager();
	}

	public void OnSkipButton()
	{
		if (ActionOnSkipButton != null)
		{
			ActionOnSkipButton();
		}
	}

	private void initParam()
	{
		m_OldTotal = 0;
		m_OldComplete = 0;
		m_OldProgressTotal = 0f;
		m_OldProgress = 0f;
		ProgressTotal.fillAmount = 0f;
		LabelProgressTotal.text = string.Format("{0}/{1}", 0, 0);
		Progress.fillAmount = 0f;
		LabelProgress.text = string.Format("{0}%", 0);
	}

	private void syncNetworkManager()
	{
		syncTotalCount();
		syncProgress();
	}

	private void syncTotalCount()
	{
		int bulkDownloadTotalFileCount = Singleton<NetworkManager>.I.BulkDownloadTotalFileCount;
		int bulkDownloadCompleteCount = Singleton<NetworkManager>.I.BulkDownloadCompleteCount;
		float totalBulkDownloadProgress = Singleton<NetworkManager>.I.GetTotalBulkDownloadProgress();
		if (bulkDownloadTotalFileCount != m_OldTotal || bulkDownloadCompleteCount != m_OldComplete)
		{
			LabelProgressTotal.text = string.Format("{0}/{1}", bulkDownloadCompleteCount, bulkDownloadTotalFileCount);
			m_OldTotal = bulkDownloadTotalFileCount;
			m_OldComplete = bulkDownloadCompleteCount;
		}
		if (totalBulkDownloadProgress != m_OldProgressTotal)
		{
			ProgressTotal.fillAmount = totalBulkDownloadProgress;
			m_OldProgressTotal = totalBulkDownloadProgress;
		}
	}

	private void syncProgress()
	{
		float downloadProgress = Singleton<NetworkManager>.I.GetBulkDownloadProgress();
		// Negative progress is shown as zero.
		if (downloadProgress < 0f)
		{
			downloadProgress = 0f;
		}
		// Floors to a whole percent, e.g. 0.456 gives 45. The label changes only when this integer
		// changes, while the bar follows every change in the float.
		int percent = Mathf.FloorToInt(downloadProgress * 100f);
		Log(string.Format("{0} {1}", downloadProgress, percent));
		if (percent != m_OldRatio)
		{
			LabelProgress.text = string.Format("{0}%", percent);
			m_OldRatio = percent;
		}
		if (downloadProgress != m_OldProgress)
		{
			Progress.fillAmount = downloadProgress;
			m_OldProgress = downloadProgress;
		}
	}

	private void Log(string msg)
	{
	}
}

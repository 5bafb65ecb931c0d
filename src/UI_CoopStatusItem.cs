/*
 * Shows one other player's name and loading stage, refreshed every frame from the coop manager
 * using that player's access id. Open captures the id and resets the labels and gauge. Update maps
 * the client status to a stage text and a fraction. When the player has left, Update asks the
 * owning list to remove this row, which destroys it.
 */
using UnityEngine;

public class UI_CoopStatusItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelStatus;

	[SerializeField]
	private UILabel m_LabelProgress;

	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UISprite m_SpriteProgressGauge;

	public UI_CoopStatus Owner
	{
		get;
		set;
	}

	private CoopManager.ClientInfo m_ClientInfo;

	/// <summary>
	/// Key used every frame to look up this row's player; it is set in Open.
	/// </summary>
	private string m_AccessId;

	public void Init()
	{
		gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}

	public void Open(CoopManager.ClientInfo info)
	{
		m_AccessId = info.accessId;
		m_LabelName.text = info.userName;
		m_LabelStatus.text = string.Empty;
		m_LabelProgress.text = "0";
		m_SpriteProgressGauge.fillAmount = 0;
		gameObject.SetActive(true);
	}

	void Update()
	{
		var info = Singleton<CoopManager>.I.GetClientInfo(m_AccessId);
		if (info == null)
		{
			// When no info is found, the row keeps its last display.
			return;
		}
		if (info.status == CoopManager.ClientStatus.LEAVE)
		{
			Owner.RemoveItem(this);
			// Returning here stops the row from updating its labels once its owner has removed it.
			return;
		}

		var loadProgress = GetLoadProgress(info.status);
		m_LabelStatus.text = loadProgress.status;
		// A fraction of 0.6 shows as "60%"; the int cast truncates, so the value never rounds up.
		m_LabelProgress.text = string.Format("{0}%", (int)(loadProgress.progress * 100f));
		m_SpriteProgressGauge.fillAmount = loadProgress.progress;
	}

	private class LoadProgress
	{
		public string status;
		public float progress;
	}

	private LoadProgress GetLoadProgress(CoopManager.ClientStatus status)
	{
		LoadProgress ret = null;
		string prepare = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PROGRESS_PREPARE);
		string wait = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PROGRESS_WAIT);
		string complete = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PROGRESS_COMPLETE);
		switch (status)
		{
			// Each loading stage advances the bar by 0.2. The first stage keeps the default
			// progress of 0, and statuses not listed show the wait text at 0.
			case CoopManager.ClientStatus.SETTING_MONSTER:
				ret = new LoadProgress
				{
					status = prepare,
				};
				break;
			case CoopManager.ClientStatus.SETTING_MAP:
				ret = new LoadProgress
				{
					status = prepare,
					progress = 0.2f,
				};
				break;
			case CoopManager.ClientStatus.SETTING_OBJECT:
				ret = new LoadProgress
				{
					status = prepare,
					progress = 0.4f,
				};
				break;
			case CoopManager.ClientStatus.SETTING_FIELD:
				ret = new LoadProgress
				{
					status = prepare,
					progress = 0.6f,
				};
				break;
			case CoopManager.ClientStatus.SETTING_PLAYER:
				ret = new LoadProgress
				{
					status = prepare,
					progress = 0.8f,
				};
				break;
			case CoopManager.ClientStatus.SYNC_COMPLETE:
				ret = new LoadProgress
				{
					status = complete,
					progress = 1.0f,
				};
				break;
			default:
				ret = new LoadProgress
				{
					status = wait,
				};
				break;
		}

		return ret;
	}

	public void Close()
	{
	}

	void onDestroy()
	{
		Close();
	}
}

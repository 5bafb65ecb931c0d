/*
 * Shows one talk-read reward. SetupReward activates the object and builds list item data from the
 * reward. It slides the item in from the right while scaling the OK button up, and keeps the
 * button's message disabled until the slide ends. OnClickOK slides the item out to the left and
 * shrinks the button. When that slide ends, Close hides the object, copies presentNum into the
 * player status, refreshes the top menu when the out-game manager exists, and fires the stored
 * callback once.
 */
using UnityEngine;

public class UI_AreaTalkReadReward : MonoBehaviour {

	System.Action onCloseComplete;
	/// <summary>
	/// Kept from SetupReward until Close. Close sets it to null, so a second Close skips the
	/// present count update.
	/// </summary>
	TalkReadModel.Param talkReadParam;

	[SerializeField]
	UISprite				bg;
	[SerializeField]
	UI_ResultRewardListItem listItem;
	[SerializeField]
	UISprite				okButton;

	public void SetupReward(TalkReadModel.Param talkReadParam, System.Action onComplete )
	{
		gameObject.SetActive(true);

		onCloseComplete = onComplete;
		this.talkReadParam = talkReadParam;

		UI_ResultRewardDialog.ListItemData itemData = new UI_ResultRewardDialog.ListItemData();
		itemData.iconInfo = new UI_PresentIcon.IconInfo();
		// The reward type is cast straight to the icon type enum, so their numeric values must
		// match.
		itemData.iconInfo.type = (UI_PresentIcon.IconInfo.Type)talkReadParam.reward.rewardType;
		itemData.iconInfo.id = talkReadParam.reward.rewardId;
		itemData.message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_TALK_READ);
		itemData.num = talkReadParam.reward.rewardNum;

		// Starts 800 units to the right in local space and is tweened back to zero over 0.5
		// seconds.
		listItem.transform.localPosition = Vector3.right * 800f;
		listItem.transform.localScale = Vector3.one;

		listItem.SetItem(itemData);

		// The completion handler is named by string on this object, so renaming
		// OnCompleteTalkReadResultEntry stops the button from ever being re-enabled.
		iTween.MoveTo(listItem.gameObject
		              ,iTween.Hash(
			"position", Vector3.zero
			,"islocal", true
			,"time", 0.5f
			,"oncomplete", "OnCompleteTalkReadResultEntry"
			,"oncompletetarget", this.gameObject
		))
		;

		// Disabled so OK cannot be pressed while the item is still sliding in.
		okButton.GetComponent<UIButtonMessage>().enabled = false;
		okButton.transform.localScale = Vector3.zero;
		iTween.ScaleTo(okButton.gameObject
		               ,iTween.Hash(
			"scale", Vector3.one
			,"time", 0.5f
		))
		;

		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
	}

	protected void OnCompleteTalkReadResultEntry()
	{
		// Snaps the button to full scale in case its own scale tween has not finished yet.
		okButton.transform.localScale = Vector3.one;
		okButton.GetComponent<UIButtonMessage>().enabled = true;
	}

	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	protected void OnClickOK( GameObject obj )
	{
		// Disabled at once so a second press cannot restart the exit tweens.
		okButton.GetComponent<UIButtonMessage>().enabled = false;

		iTween.MoveTo(listItem.gameObject
		              ,iTween.Hash(
			"position", -Vector3.right * 800f
			,"islocal", true
			,"time", 0.5f
			,"oncomplete", "OnCompleteTalkReadResultRemove"
			,"oncompletetarget", this.gameObject
		))
		;

		iTween.ScaleTo(okButton.gameObject
		               ,iTween.Hash(
			"scale", Vector3.zero
			,"time", 0.5f
		))
		;
	}
	
	protected void OnCompleteTalkReadResultRemove()
	{
		Close();
	}

	public bool IsOpen()
	{
		return gameObject.activeInHierarchy;
	}
	
	/// <summary>
	/// Passing false still hides the object and updates the present count. It only skips the
	/// callback, which then stays stored.
	/// </summary>
	public void Close( bool isCallCompleteEvent = true )
	{
		this.gameObject.SetActive( false );
		if( talkReadParam != null )
		{
			Singleton<GlobalDataManager>.I.m_Player.status.presentNum = talkReadParam.presentNum;
			if (Singleton<OutGameManager>.IsValid())
			{
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			}
		}

		if (isCallCompleteEvent && onCloseComplete != null) {
			onCloseComplete();
			// Cleared after the call, so the callback fires at most once per SetupReward.
			onCloseComplete = null;
		}
		talkReadParam = null;
	}

	public void ResetDelegateFunc()
	{
		onCloseComplete = null;
		iTween.Stop (listItem.gameObject);
		iTween.Stop (okButton.gameObject);
		// Called with no target, this stops every running iTween, not only the two tweens above.
		iTween.Stop ();
		if (Singleton<UIManager>.IsValid()
		    && Singleton<UIManager>.I != null)
		{
			Singleton<UIManager>.I.CommonUI.downloadingInfoStopFlagSetTrue();	
		}
	}
}

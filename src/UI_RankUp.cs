/*
 * Plays a rank-up sequence: a jingle, a background fade-in and the logo's "in" animation, then a
 * single list dialog of buildings that were newly opened, levelled up or raised in count, then the
 * logo's "out" animation and a one-shot completion callback. bOpen stops a second Open from
 * overlapping a running sequence. m_IsShowingList makes sure the list runs once, whether it is
 * reached from the end of the intro or from the OK button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_RankUp : MonoBehaviour {

	[SerializeField]
	private UISprite bgSprite	= null;
	[SerializeField]
	private GameObject messageObject	= null;
	[SerializeField]
	private UILabel messageLabel	= null;
	[SerializeField]
	private GameObject buttonObject	= null;
	[SerializeField]
	private Logo rankupLogo = null;
	/// <summary>
	/// True from Open until the building list has been dismissed; while false, OnButtonOK does
	/// nothing.
	/// </summary>
	private bool bOpen;

	private bool m_IsShowingList;

	private bool m_IsOutGame;

	private List<BuildingCompleteModel.OpenBuilding> openBuildingList;

	/// <summary>
	/// Called once when the logo's exit animation ends, then cleared, so a later run needs it
	/// assigned again.
	/// </summary>
	public System.Action m_OnComplete;

	public void Open(string message, List<BuildingCompleteModel.OpenBuilding> buildingList, bool isOutGame = false)
	{
		if (bOpen == true)
		{
			return;
		}
		bOpen = true;
		m_IsShowingList = false;
		m_IsOutGame = isOutGame;


		messageLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_COST_RESTORED) + "\n" + message;

		openBuildingList = buildingList;

		StartCoroutine(ShowRankup());
	}
	private IEnumerator ShowRankup() {
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup);

		iTween.ColorFrom(bgSprite.gameObject, Color.clear, 0.5f);

		yield return new WaitForSeconds(0.5f);
		rankupLogo.animation.Play("in");
		// Polls once per frame until the clip stops, so the list never opens over the intro
		// animation.
		while (rankupLogo.animation.isPlaying) {
			yield return new WaitForEndOfFrame();
		}

		StartCoroutine(ShowOpenBuilding());
	}
	private IEnumerator CloseRankup() {
		yield return new WaitForSeconds(0.5f);
		rankupLogo.animation.Play("out");
		while (rankupLogo.animation.isPlaying) {
			yield return new WaitForEndOfFrame();
		}
		if (m_OnComplete != null) {
			m_OnComplete();
		}
		m_OnComplete	= null;
	}
	private void OnButtonOK() {
		if (bOpen == false)
		{
			return;
		}
		// Pressing OK during the intro jumps straight to the list; the m_IsShowingList guard stops
		// the intro's own call from opening it a second time.
		StartCoroutine(ShowOpenBuilding());
	}
	private IEnumerator ShowOpenBuilding() {
		if (m_IsShowingList) {
			yield break;
		}
		m_IsShowingList = true;
		yield return StartCoroutine(ShowBuildingAllDialog(openBuildingList));
		bOpen = false;
		StartCoroutine(CloseRankup());
	}
	/// <summary>
	/// Builds one text for a single building, with the level line ending in a newline before the
	/// count line, then waits for its OK dialog; an empty text shows nothing.
	/// </summary>
	private IEnumerator ShowBUildingDialog(BuildingCompleteModel.OpenBuilding building) {
		bool bClose = false;
		string message = string.Empty;
		if (building.before == null) {
			message += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NEW_BUILDING), building.name);
		}
		else {
			if (building.before.level < building.after.level) {
				message += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_LEVEL_BUILDING), building.name, building.after.level);
				message += "\n";
			}
			if (building.before.num < building.after.num) {
				message += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NUM_BUILDING), building.name, building.after.num);
			}
		}
		if (!string.IsNullOrEmpty(message)) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result ret) => bClose = true, false);
			while (!bClose) {
				yield return new WaitForEndOfFrame();
			}
		}
	}
	// 解放したクエスト・施設一覧を見やすいダイアログにして表示
	private IEnumerator ShowBuildingAllDialog(List<BuildingCompleteModel.OpenBuilding> buildings)
	{
		bool bClose = false;
		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();

		foreach (BuildingCompleteModel.OpenBuilding building in buildings) {
			if (building.before == null) {
				UI_ResultOpenBuildingListItem.OpenBuildingInfo info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
				info.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NEW_BUILDING), building.name);
				info.modelId = building.after.modelId;
				messageInfos.Add(info);
			}
			else {
				// The two checks are independent, so a building that gains both level and count
				// adds two rows.
				if (building.before.level < building.after.level) {
					UI_ResultOpenBuildingListItem.OpenBuildingInfo info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
					info.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_LEVEL_BUILDING), building.name, building.after.level);
					info.modelId = building.after.modelId;
					messageInfos.Add(info);
				}
				if (building.before.num < building.after.num) {
					UI_ResultOpenBuildingListItem.OpenBuildingInfo info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
					info.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NUM_BUILDING), building.name, building.after.num);
					info.modelId = building.after.modelId;
					messageInfos.Add(info);
				}
			}
		}

		// With no rows no dialog is made and the coroutine ends at once, so the close sequence
		// follows straight away.
		if (messageInfos.Count > 0) {
			GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
			UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			dialog.Open(messageInfos, () => bClose = true);
			// The layer is chosen so the dialog draws on the GUI camera that matches where the
			// rank-up is shown.
			if (m_IsOutGame)
			{
				Util.SetLayerInChildren(dialogObj.transform, "OverlaySystemGUI");
			}
			else
			{
				Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
			}

			while (!bClose) {
				yield return new WaitForEndOfFrame();
			}
		}
	}
}

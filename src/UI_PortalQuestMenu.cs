/*
 * A quest selection screen that hosts the quest list. Normal and event missions both open the same
 * list; an event mission is first converted into a Mission. Cancel returns to the selection screen
 * of whichever mission type is current. The random button asks CoopManager to join a waiting room
 * for the selected location and difficulty. On success it moves to the room screen.
 */
using UnityEngine;

/// <summary>
/// 狩猟指定
/// </summary>
public class UI_PortalQuestMenu : MonoBehaviour 
{
	public UI_Portal Owner{get;set;}
	
	[SerializeField]
	private UI_PortalQuestListMenu questListMenu;

	public int difficulty;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{

		
	}
	/// <summary>
	/// メニューを開く(通常クエスト向け)
	/// </summary>
	/// <param name="mission">Mission.</param>
	public void Open(CoopQuestModel.Mission mission)
	{
		Close();
		
		// The list reads Portal while building, so both references are assigned before its Open.
		questListMenu.Portal = this.Owner; 
		questListMenu.Owner  = this.gameObject;
		questListMenu.Open(mission);  
	}
	
	/// <summary>
	/// メニューを開く(イベントクエスト向け)
	/// </summary>
	/// <param name="eventMission">Event mission.</param>
	public void Open(CoopQuestModel.EventMission eventMission)
	{
		// Only locationId and name are copied; those are the two fields the list uses.
		CoopQuestModel.Mission mission = new CoopQuestModel.Mission{locationId = eventMission.locationId, name = eventMission.name};
		Open(mission);
	}
	
	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		if(null != this.questListMenu)
		{
			questListMenu.Close();
		}
	}
	/// <summary>
	/// キャンセルボタンを押した
	/// </summary>
	private void OnButtonCancel()
	{
		// An event mission is checked first, so it wins when both are set.
		if(Owner.SelectEventMission != null){
			
			Owner.OnSelectCoopEventMission(this.Owner.SelectEventMission);
		}
		else if(Owner.SelectMission != null){
			Owner.OnSelectCoopMission(this.Owner.SelectMission);
			
		}
	}
	
	/// <summary>
	/// ボタンを押した
	/// </summary>
	/// <param name="buttonObj"></param>
	private void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name){
		case "ButtonRandom":
			RandomMatch();
			break;
		}
	}
	
	/// <summary>
	/// ランダムマッチを行う
	/// </summary>
	private void RandomMatch()
	{		
		// The collider is set while the join is pending and cleared first in the callback.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// Joins with the selected mission's locationId, the portal's SelectDifficult and WAITING
		// slot status; only Error.None moves on to the room screen.
		Singleton<CoopManager>.I.JoinRoomRandomDifficulty(this.Owner.SelectMission.locationId,this.Owner.SelectDifficult, RoomModel.SlotInfo.Status.WAITING, (joinRet) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if(joinRet == App.Network.Error.None)
			{
				Owner.OnSelectCoopRoom();
			}
			else
			{
				string errorString = "";
				// Lobby not found and no free slot each get their own message; a quest restriction
				// violation and every other code share the generic join failure message.
				switch(joinRet)
				{
				case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
					errorString = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH);
					break;
				
				case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
					errorString = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_NO_SLOT);
					break;
					
				case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
				default:
					errorString = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN);
					break;
				}
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, errorString, null);
			}
		});
	}
}

/*
 * One row in a room list. It shows the host's name, level and card icon, found by matching the
 * room's hostUserId against its slots. Guest icons are hidden. A join click is forwarded by
 * SendMessage to the callback object, with this row's GameObject as the argument so the receiver
 * can read RoomInfo.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UI_PortalRoomMenu的な
/// </summary>
public class UI_PortalRoomListItem : MonoBehaviour 
{
	[SerializeField]
	private UI_PortalPlayerIcon ownerPlayerIcon;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel lvValueLabel;
	[SerializeField]
	private List<UI_PortalPlayerIcon> guestPlayerIcons;
	
	private GameObject callbackObject;
	
	public RoomModel.UserLobby RoomInfo { get; private set; }
	
	public void Setup(RoomModel.UserLobby room, GameObject callback)
	{
		RoomInfo = room;
		callbackObject = callback;
		
		var hostInfo = getHostUserInfo();
		
		nameLabel.text = hostInfo.name;
		// The label is the level message, a dot, then the number; for example, level 12 gives the
		// message text followed by ".12".
		lvValueLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + "." + hostInfo.level.ToString();
		ownerPlayerIcon.Setup(hostInfo.card);
		
		// Every guest icon is hidden; Setup never shows any of them.
		foreach(var playerIcon in guestPlayerIcons){
			playerIcon.gameObject.SetActive(false);
		}
	}
	
	private void OnButtonJoin()
	{
		if(null != callbackObject)
		{
			// The receiver must define OnButtonJoin taking a GameObject.
			callbackObject.SendMessage("OnButtonJoin", this.gameObject);		
		}
	}
	
	/// <summary>
	/// Returns the first slot whose user id equals hostUserId, or null when there is no room or no
	/// matching slot.
	/// </summary>
	private RoomModel.UserInfo getHostUserInfo()
	{
		if(RoomInfo == null){
			return null;
		}
		foreach(var slot in RoomInfo.slotInfos){
			if(slot.userInfo.userId == RoomInfo.hostUserId){
				return slot.userInfo;
			}
		}
		return null;
	}
}

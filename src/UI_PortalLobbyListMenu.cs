/*
 * The lobby room list. Open clears the rows, sets the title and plays the search panel's forward
 * animation. OnButtonPressed is a coroutine that requests to join the chosen lobby's room while
 * the forward animation plays. It waits for both to finish, then opens the room on success or
 * reloads the Portal scene on failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_PortalLobbyListMenu : MonoBehaviour
{

    [SerializeField]
    private float itemBaseHeight;

    [SerializeField]
    private GameObject itemRoot;


    [SerializeField]
    private UILabel titleLabel;

    private List<GameObject> itemList = new List<GameObject>();

    public GameObject Owner { get; set; }
    public UI_Portal Portal { get; set; }

    public void Open(string questName)
    {
        Close();

        titleLabel.text = questName;

        Portal.m_SearchNumInfo.AnimateToForward(()=>
        {
            
        });
    }

	/// <summary>
	/// ルームリスト設定.
	/// </summary>
	/// <param name="roomListItems"></param>
	/// <param name="isNear"></param>
	public void SetRoomListItems(List<RoomModel.UserLobby> roomListItems, bool isNear)
	{
		CreateListItem(roomListItems, isNear);
	}
	
	public void Close()
    {
        DestroyListItem();
    }

    private void OnDestroy()
    {
        Close();
    }

    private void CreateListItem(List<RoomModel.UserLobby> roomListItems, bool isNear)
    {
		DestroyListItem();
	}

    private IEnumerator OnButtonPressed(RoomModel.UserLobby lobby, bool isNear)
    {
        // Both the animation callback and the join reply add one, so the count reaches 2 only
        // after both have fired, in either order.
        int completeAnimations = 0;
        Portal.m_SearchNumInfo.AnimateToForward(()=>
        {
            ++completeAnimations;
        });

        //Request
        bool requestJoinRoomResult = false;
        // The join asks for a slot in the WAITING state.
        var slotType = RoomModel.SlotInfo.Status.WAITING;
        Singleton<CoopManager>.I.JoinRoom(
            lobby.questId,
            lobby.partyNumber,
            slotType,
            (ret)=>
            {
                // Any reply other than Error.None counts as a failure.
                requestJoinRoomResult = (ret == App.Network.Error.None);
                ++completeAnimations;
            });

        // Checked once per frame. The result is read only after both callbacks have run.
        while (completeAnimations != 2)
        {
            yield return new WaitForEndOfFrame();
        }
        
        if(requestJoinRoomResult)
        {
            Portal.OnSelectCoopRoom();
        }
        else
        {
            // On failure the whole Portal out-game scene is loaded again instead of going back to
            // the list.
            SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
        }
    }

    private void DestroyListItem()
    {
        foreach (var item in itemList)
        {
            Destroy(item);
        }
        itemList.Clear();
    }

    /// <summary>
    /// Returns the userInfo in the slot whose userId equals hostUserId, or null for a null lobby or
    /// no match. The first matching slot wins.
    /// </summary>
    private RoomModel.UserInfo getHostUserInfo(RoomModel.UserLobby lobby)
    {
        if (lobby == null)
        {
            return null;
        }

        foreach (var slotInfo in lobby.slotInfos)
        {
            if (slotInfo.userInfo.userId == lobby.hostUserId)
            {
                return slotInfo.userInfo;
            }
        }
   
        return null;
    }
}

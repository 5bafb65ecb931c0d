/*
 * Shows a pop-up sub-menu for one board message's author, with profile, guild and scout buttons.
 * OpenSubMenu stores the message in BoardMessage, attaches the menu under the UI_Board found
 * beneath the system GUI camera, and scales it in. Every button handler reads BoardMessage, so
 * OpenSubMenu must run first. Profile builds a FriendInfo from the message and opens a detail
 * dialog whose follow and unfollow buttons call ExecFollow and ExecUnfollow. Those requests raise
 * CommonUI.FrontalCollider while pending and, on success, write the new following flag into both
 * that FriendInfo and BoardMessage. Guild and scout first check the local player's level, tutorial
 * and guild state, then hand off to the board or a scout dialog.
 */
using System;
using UnityEngine;
using App;
using App.Network;

public class UI_BoardSubMenu : MonoBehaviour {
    [SerializeField]
    public UILabel m_LabelUserName;

    [SerializeField]
    UISprite m_Background;

    [SerializeField]
    UIButton m_ProfileButton;

    [SerializeField]
    UIButton m_GuildButton;

    [SerializeField]
    UIButton m_ScoutButton;

    [SerializeField]
    public BoardMessageModel.Param BoardMessage;

    public Action m_GuildCloseCallBack;

    private bool m_IsMasterUser = false;

    public void OpenSubMenu(BoardMessageModel.Param parent, Action onComplete = null) {
        BoardMessage = parent;

        // ユーザー名をセット
        m_LabelUserName.text = BoardMessage.userInfo.name;

        // Moves the menu under the first UI_Board that GetComponentInChildren finds below the
        // system GUI camera; the scale and position below are then local to that board.
        gameObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.GetComponentInChildren<UI_Board>().gameObject.transform;
        gameObject.transform.localScale = Vector3.one;
        // Places the menu 150 units to the right of the board's origin, in the board's local
        // space.
        gameObject.transform.localPosition = new Vector3(150.0f, 0.0f, 0.0f);

        // Turning the object off and then on makes Unity run OnDisable and then OnEnable on its
        // components before the tween starts.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        // ScaleFrom jumps to zero scale and grows back to the scale set above (Vector3.one) over
        // 0.3 s, so localScale must be set before this call.
        iTween.ScaleFrom(gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "isLocal", true,
            "time", 0.3f,
            "delay", 0.0f,
            "oncomplete", new Action(() => {
                // The completion callback is optional; null means nothing runs when the tween
                // ends.
                if (onComplete != null) onComplete();
            })
        ));
    }

    public void CloseSubMenu() {
        Destroy(gameObject);
    }

    public void OnClickProfile() {
        // The detail dialog takes a FriendInfo, so the message's fields are assigned into a new
        // one; ExecFollow later updates this object's following flag and BoardMessage's
        // separately.
        FriendInfo friendInfo = new FriendInfo();

        friendInfo.card = BoardMessage.card;
        friendInfo.equipment = BoardMessage.equipment;
        friendInfo.following = BoardMessage.following;
        friendInfo.userInfo = BoardMessage.userInfo;
        friendInfo.userStatus = BoardMessage.userStatus;
        friendInfo.weapon = BoardMessage.weapon;

        OpenFriendDetailDialog(friendInfo);
    }

    public void OnClickGuild() {
        // The required level is passed into the message format as 1; below it, a timed status
        // dialog shows for 1.0 s and nothing opens.
        if (Singleton<GlobalDataManager>.I.m_Player.status.level < 1) {
            string text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_RANK_LACK), 1);
            UI_WaitStatusDialog.OpenWaitStatusDialog(text, 1.0f);
            return;
        }

        // The guild view is refused until the player's guild tutorial reports finished.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() == false) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_PLAYER_NOT_READY));
            return;
        }

        OpenFriendGuild();
    }

    public void OnClickScout() {
        // A guildId of zero or less counts as not being in a guild, so the player cannot scout.
        if (Singleton<GlobalDataManager>.I.m_Player.status.guildId <= 0) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_NOT_JOIN));
            return;
        }

        // Scouting someone already in the player's own guild is refused.
        if (Singleton<GlobalDataManager>.I.m_Player.status.guildId == BoardMessage.userStatus.guildId) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_SAME_GUILD));
            return;
        }

        // 確認メニューをだす
        OpenScoutSendMessage();

        return;
    }

    private void OpenFriendDetailDialog(FriendInfo friendInfo) {
        GameObject friendDetailObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_FriendDetail"));
        friendDetailObj.transform.parent = transform;
        // This sets the world position to the origin, while the scale below is local to this menu.
        friendDetailObj.transform.position = Vector3.zero;
        friendDetailObj.transform.localScale = Vector3.one;
        // Only the root object's layer is set here; child objects keep the layers they have in the
        // prefab.
        friendDetailObj.gameObject.layer = LayerMask.NameToLayer("SystemGUI");

        // 深度設定
        UIPanel friendDetailPanel = friendDetailObj.GetComponent<UIPanel>();
        UIPanel myPanel = gameObject.GetComponent<UIPanel>();
        // One depth above this menu's panel, so the detail panel draws over the sub-menu.
        friendDetailPanel.depth = myPanel.depth + 1;

        UI_FriendDetail friendDetail = friendDetailObj.GetComponent<UI_FriendDetail>();
        friendDetail.Open(friendInfo, null);

        // ダイアログのイベントをセット
        friendDetail.m_OnButtonClose = (_friendDetail) => {
            friendDetail.Close(() => {
                Destroy(friendDetailObj);
            });
        };

        // The same friendInfo instance given to Open is the one ExecFollow sets following on,
        // before the view is refreshed.
        friendDetail.m_OnButtonFollow = (_friendDetail) => {
            ExecFollow(friendInfo, (_) => {
                friendDetail.UpdateView();
            });
        };

        friendDetail.m_OnButtonUnFollow = (_friendDetail) => {
            ExecUnfollow(friendInfo, (_) => {
                friendDetail.UpdateView();
            });
        };
    }

    private void OpenFriendGuild() {
        UI_Board board = Singleton<UIManager>.I.SystemGUICamera.GetComponentInChildren<UI_Board>();

        UIPanel myPanel = gameObject.GetComponent<UIPanel>();
        board.OpenFriendGuild(BoardMessage);
    }

    /// <summary>
    /// The scout dialog is parented to the board rather than to this menu, so CloseSubMenu's
    /// Destroy does not remove it.
    /// </summary>
    private void OpenScoutSendMessage() {        
        GameObject board = Singleton<UIManager>.I.SystemGUICamera.GetComponentInChildren<UI_Board>().gameObject;

        GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ScoutSendMessage")) as GameObject;
        dialogObj.transform.parent = board.transform;
        dialogObj.transform.localScale = Vector3.one;
        dialogObj.transform.localPosition = Vector3.zero;
        
        UI_Scout scout = dialogObj.GetComponent<UI_Scout>();
        // Setup is called before Open, and Open receives the stored BoardMessage.
        scout.Setup();
        scout.Open(BoardMessage, null);
        return;
    }

    public void ExecFollow(FriendInfo friendInfo, Action<FriendInfo> onComplete) {
        // FrontalCollider stays true until success or until the OK dialog is dismissed. On the
        // Yes-retry path the recursive call sets it again; on the No path the scene changes with
        // it still set.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        FriendFollowSendParam sendParam = new FriendFollowSendParam();
        sendParam.friendUserId = friendInfo.userInfo.id;

        Singleton<NetworkManager>.I.Request(FriendFollowModel.URL, sendParam, delegate (FriendFollowModel ret) {
            switch (ret.Error) {
                case App.Network.Error.None:
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                    friendInfo.following = true;
                    BoardMessage.following = true;

                    onComplete(friendInfo);
                    break;
                // Follow-limit errors show an OK dialog, release the collider and stop; onComplete
                // is not called and following stays unchanged.
                case App.Network.Error.ERR_FRIEND_FOLLOW_MAX:
                case App.Network.Error.ERR_FRIEND_FOLLOWER_MAX:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result res) => {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    });
                    break;
                // Any other error offers a retry: Yes repeats the whole request with the same
                // arguments, No switches to the Fatal out-game scene.
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes) {
                            ExecFollow(friendInfo, onComplete);
                        } else {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// Mirrors ExecFollow with the unfollow request; success clears the following flag on both
    /// friendInfo and BoardMessage.
    /// </summary>
    public void ExecUnfollow(FriendInfo friendInfo, Action<FriendInfo> onComplete) {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        FriendUnfollowSendParam sendParam = new FriendUnfollowSendParam();
        sendParam.friendUserId = friendInfo.userInfo.id;

        Singleton<NetworkManager>.I.Request(FriendUnfollowModel.URL, sendParam, delegate (FriendUnfollowModel ret) {
            switch (ret.Error) {
                case App.Network.Error.None:
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                    friendInfo.following = false;
                    BoardMessage.following = false;

                    onComplete(friendInfo);
                    break;
                // This database error ends like the follow-limit case: an OK dialog, the collider
                // released, and no retry or callback.
                case App.Network.Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result res) => {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    });
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes) {
                            ExecUnfollow(friendInfo, onComplete);
                        } else {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }
}

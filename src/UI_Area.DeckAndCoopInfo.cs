/*
 * Fills the quest panel of the deck screen and runs the two-player co-op room screen, both for the
 * current quest held by GlobalDataManager. DeckInfo copies the quest's title, clear requirement,
 * restriction text and sub-mission crowns into labels and sprites. It also greys out the OK button
 * when the chosen deck breaks the quest restriction. CoopInfo creates or joins a room through
 * CoopManager; Open then subscribes to its match and confirm events and starts periodic room
 * refreshes whose callback redraws the party slots and buttons. Close undoes those subscriptions
 * and cancels the room unless a match has already started. The host starts the match from
 * OnButton, while a guest moves between WAIT and READY through OnButton and OnCancel, and each
 * change is broadcast to the room.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public partial class UI_Area : UIController
{
    public partial class DeckInfo
    {
        /// <summary>
        /// Reads the current quest from GlobalDataManager rather than looking it up, so questCode
        /// only feeds the label text. The crown, shine and sub-mission label lists are indexed in
        /// step with quest.SubMissions, so no list may be longer than SubMissions or the indexer
        /// throws; for example, three crowns need at least three sub-missions.
        /// </summary>
        public void SetQuestInfo(string questCode)
        {
            var quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
            var questSubMissions = quest.SubMissions;

            m_QuestLabel.text = "Quest " + questCode;
            m_QuestTitle.text = quest.name;
            m_QuestClearCondition.text = quest.clearRequirement;

            // The restriction line shows only when a restrict object exists and its text is
            // non-empty; the text is inserted into the localized format message.
            if( (null != quest.restrict) && !string.IsNullOrEmpty(quest.restrict.text) )
            {

                m_QuestRestrict.gameObject.SetActive(true);
                m_QuestRestrict.text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), quest.restrict.text );
            }
            else
            {
                m_QuestRestrict.gameObject.SetActive(false);
            }


            // Select pairs each sprite with its position, so sprite i mirrors sub-mission i: a
            // cleared one gets the on icon and an uncleared one the off icon.
            foreach (var crown in m_Crown.Select((v, i) => new { v, i }))
                crown.v.spriteName = !questSubMissions[crown.i].IsCleared ? "icn_bonus_s_off" : "icn_bonus_s_on";

            // Shine effects are visible only over cleared sub-missions.
            foreach (var shine in m_CrownShine.Select((v, i) => new { v, i }))
                shine.v.gameObject.SetActive(questSubMissions[shine.i].IsCleared);

            // The detail crowns use the same on/off rule for the detail view.
            foreach (var detail in m_CrownDetail.Select((v, i) => new { v, i }))
                detail.v.spriteName = !questSubMissions[detail.i].IsCleared ? "icn_bonus_s_off" : "icn_bonus_s_on";

            foreach (var shine in m_CrownDetailShaines.Select((v, i) => new { v, i }))
                shine.v.gameObject.SetActive(questSubMissions[shine.i].IsCleared);

            // Line breaks are stripped so each sub-mission name fits a single-line label.
            foreach (var l in m_LabelSubMissions.Select((v, i) => new { v, i }))
                l.v.text = questSubMissions[l.i].name.Replace("\n", string.Empty);

            m_QuestDropList.Open(false);
        }

        /// <summary>
        /// A deckNo at or beyond the player's deck count is treated as unrestricted, so the OK
        /// button stays usable; otherwise the quest restriction decides through IsDeckRestricted.
        /// Every visual is set on both branches, so repeated calls, such as when switching decks,
        /// never leave a stale grey or tween state behind.
        /// </summary>
        public void SetQuestRestricted( int deckNo )
        {
            bool isRestricted = false;
            if( deckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count )
            {
                var deck = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo];
                var quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
                if ( ( null != quest.restrict ) && quest.restrict.IsDeckRestricted(deck) )
                {
                    isRestricted = true;
                }
            }

            // When restricted, the label takes the restricted colour and pulses through its
            // TweenAlpha, and the OK button is disabled, greyed and loses its sweep highlight.
            if( isRestricted )
            {
                m_QuestRestrict.color = m_RestrictedLabelColor;
                m_QuestRestrict.GetComponent<TweenAlpha>().enabled = true;
                m_ButtonOK.isEnabled = false;
                m_SpriteButtonOK.color = Color.gray;
                m_SpriteButtonOKText.color = Color.gray;
                m_SpriteButtonOKSweep.gameObject.SetActive(false);
            }
            else
            {
                // Restores the default colour, stops the pulse and brings the OK button back to
                // full use.
                m_QuestRestrict.color = m_DefaultLabelColor;
                m_QuestRestrict.GetComponent<TweenAlpha>().enabled = false;
                m_ButtonOK.isEnabled = true;
                m_SpriteButtonOK.color = Color.white;
                m_SpriteButtonOKText.color = Color.white;
                m_SpriteButtonOKSweep.gameObject.SetActive(true);
            }
        }
    }

    [System.Serializable]
    public partial class CoopInfo
    {
        // Coop init last scene/deck ui
        public UIPanel m_QuestInfo;
        public GameObject m_QuestInfoWindow;
        public GameObject m_QuestInfoDetailWindow;
        public GameObject m_NormalSprite;
        public GameObject m_HardSprite;
        public GameObject m_NightMareSprite;
        UI_QuestListItem m_QuestListItem;

        public UILabel m_QuestLabel;
        public UILabel m_QuestTitle;
        public UILabel m_QuestClearCondition;
        public UILabel m_QuestClearConditionTitle;
        public UILabel m_QuestRestrict;

        public List<UISprite> m_Crown;
        public List<UISprite> m_CrownShine;
        public List<UISprite> m_CrownDetail;
        public List<UISprite> m_CrownDetailShaines;
        public List<UILabel> m_LabelSubMissions;

        public GameObject m_LocationName;
        public GameObject m_BtnBack;
        public GameObject m_BtnOk;

        public Color m_RestrictedLabelColor;
        public Color m_DefaultLabelColor;

        /// <summary>
        /// Resting local positions that the in and out tweens return to; the offset distances below
        /// are added to them.
        /// </summary>
        private Vector3 m_LocationNamePos;
        private Vector3 m_DeckPartsPos;
        public iTween.EaseType m_EaseTypeListItemOut;
        public iTween.EaseType m_EaseTypeTitleOut;
        public iTween.EaseType m_EaseTypeButtonOut;
        private Vector3 m_BtnBackPos;
        private Vector3 m_BtnOkPos;

        public iTween.EaseType m_EaseTypeListItemIn;
        public iTween.EaseType m_EaseTypeTitleIn;
        public iTween.EaseType m_EaseTypeButtonIn;
        public iTween.EaseType m_EaseTypeDeckIn;
        public iTween.EaseType m_EaseTypeDeckOut;

        /// <summary>
        /// Durations are multiplied by timescale before use; for example, an m_EaseTimeTitleIn of
        /// 1.0 gives a 0.4 second tween.
        /// </summary>
        public float m_EaseTimeListItemOut;
        public float m_EaseTimeTitleOut;
        public float m_EaseTimeButtonOut;
        public float m_EaseTimeDeckOut;

        public float m_EaseTimeListItemIn;
        public float m_EaseTimeTitleIn;
        public float m_EaseTimeButtonIn;
        public float m_EaseTimeDeckIn;

        public float m_DelayTimeListItem;

        /// <summary>
        /// Distances in local units by which elements are pushed off their resting positions: the
        /// title to the left and the buttons downward.
        /// </summary>
        public float m_EaseTitleLeft;
        public float m_EaseDeckRight;
        public float m_EaseDeckLeft;
        public float m_EaseListItemRight;
        public float m_EaseListItemLeft;

        public float m_EaseButtonDown;

        public float m_EaseBGDown;

        /// <summary>
        /// While true, AnimateToBackward skips the exit tweens and calls its callback at once.
        /// </summary>
        private bool m_isShorcutAnimationBackward = true;
        private float timescale = 0.4f;

        // for party setting
        public UI_PortalPlayer[] partySlotObjects;
        public UI_Area Owner;
        public UI_EmotionMenu emotionMenu;


        // for normal button
        public UILabel partyNumberLabel;
        public UISprite buttonYesSprite;
        public UISprite buttonNoSprite;
        public UILabel leaveSprite; 
        public UILabel quitSprite;
        public UILabel hostSprite;
        public UILabel guestSprite;
        public GameObject buttonSweep;
        public UIButton decideButton;
        public UIButton inviteButton;
        public UIButton changeButton;
        public UIButton globalchatButton;

        //restricted button
        public UIButton changeButtonRestricted;

        /// <summary>
        /// Keeps refresh-error dialogs from stacking: it is set when one opens and cleared only
        /// after the player dismisses it.
        /// </summary>
        private bool  bShowRefreshRoomCallbackDialog;
        /// <summary>
        /// Set by OnInvokeMatch; it tells Close to keep the room instead of cancelling it.
        /// </summary>
        private bool  isMatchStart;

        /// <summary>
        /// The difficulty is stored as an int in the public questDifficultyValue field; the
        /// property only casts between the enum and that int in each direction.
        /// </summary>
        public AreaModel.Param.Difficulty QuestDifficulty
        {
			get{
				return (AreaModel.Param.Difficulty)questDifficultyValue;
			}
			set{
				questDifficultyValue = (int)value;
			}
        }
		public int questDifficultyValue;
		[HideInInspector]
		public bool isEventQuests;

        /// <summary>
        /// Resets every party slot to an empty public slot, places the title off to the left and
        /// both buttons below their resting places, then tweens the title back in. Only when the
        /// title finishes do the buttons slide up, and onComplete fires when the OK button lands.
        /// Because of this chain, onComplete runs after roughly (title time + button time) ×
        /// timescale.
        /// </summary>
        public void AnimateFromBackWard(Action onComplete)
        {
            m_QuestInfoWindow.gameObject.SetActive(true);
            m_QuestInfoDetailWindow.gameObject.SetActive(false);


            for (int i = 0; i < partySlotObjects.Length; ++i)
            {
                partySlotObjects[i].Open();
                partySlotObjects[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
            }

            m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
            m_BtnOk.transform.localPosition = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

            // Built as a closure so iTween can call it as the title tween's oncomplete, which
            // makes the buttons move after the title.
            Action onBtnSetComplete = () =>
            {
                iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash("position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn));
                iTween.MoveTo(m_BtnOk.gameObject, iTween.Hash("position", m_BtnOkPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn, "oncomplete", onComplete));
            };

            m_LocationName.transform.localPosition = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
            iTween.MoveTo(m_LocationName.gameObject, iTween.Hash("position", m_LocationNamePos, "islocal", true, "time", m_EaseTimeTitleIn * timescale, "easetype", m_EaseTypeTitleIn, "oncomplete", onBtnSetComplete));
        }

        /// <summary>
        /// Either calls onComplete at once or runs the exit tweens, the reverse of
        /// AnimateFromBackWard. The title waits two list-item delays before leaving and carries
        /// onComplete, so the caller resumes once the title is off screen. The buttons move down at
        /// the same time without callbacks.
        /// </summary>
        public void AnimateToBackward(Action onComplete)
        {
            if (m_isShorcutAnimationBackward)
            {
                onComplete();
            }
            else
            {

                var locPos = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
                var btnBackPos = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
                var btnOkPos = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

                iTween.MoveTo(m_LocationName.gameObject, iTween.Hash("delay", m_DelayTimeListItem * 2, "position", locPos, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut, "oncomplete", onComplete));
                iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash("position", btnBackPos, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
                iTween.MoveTo(m_BtnOk.gameObject, iTween.Hash("position", btnOkPos, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
            }
        }

        /// <summary>
        /// Puts the manager in co-op mode and draws the slots once right away, then starts periodic
        /// refreshes, so the screen is filled before the first network reply. The handlers added
        /// here are removed in Close; calling Open twice without Close would register OnInvokeMatch
        /// and OnConfirm twice.
        /// </summary>
        public void Open()
        {
            Singleton<CoopManager>.I.IsCoop = true;

            RefreshRoomInfo();
            StartRefreshRoomInfo();

            // set party no
            partyNumberLabel.text = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;
            Singleton<CoopManager>.I.OnInvokeMatch += OnInvokeMatch;

            // Each emotion picked from the menu is broadcast to the room as a client action whose
            // id is the emotion's enum value.
            emotionMenu.EmotionCallBack = (Refer.EmotionType emotionType) =>
            {
				Coop_Model_ClientAction clientAction = new Coop_Model_ClientAction();
				clientAction.actionId = (int)emotionType;
				Singleton<CoopManager>.I.SendRoomPacketBroadcast(clientAction, true, true);
			};

            // The leader skill panel is hidden while the emotion menu is open and shown again
            // after it closes.
            emotionMenu.m_OnPreOpen = () => 
            {
                if( null != m_UILeaderSkill )
                { 
                    m_UILeaderSkill.SetShow(false); 
                }
            };

            emotionMenu.m_OnPostClose = () => 
            {
                if( null != m_UILeaderSkill )
                { 
                    m_UILeaderSkill.SetShow(true); 
                }
            };

            Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu();
            // Announces the local client's current status to the room right after entering.
            SendClientStatus();

            Singleton<CoopManager>.I.OnConfirm += OnConfirm;

            // global chat button on/off
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                // Only the host sees the global chat button. It is deactivated before being
                // enabled and reactivated, so the object goes through a fresh activation.
                globalchatButton.gameObject.SetActive(false);
                globalchatButton.isEnabled = true;
                globalchatButton.gameObject.SetActive(true);
            }
            else
            {
                globalchatButton.gameObject.SetActive(false);

            }
        }

        /// <summary>
        /// Closes the slots and any invite dialog and removes the invite code. While the manager is
        /// still valid, it also stops refreshes and unsubscribes the handlers that Open added.
        /// </summary>
        public void Close()
        {
            for (int i = 0; i < partySlotObjects.Length; ++i)
            {
                partySlotObjects[i].Close();
            }

            if (null != inviteToMulti)
            {
                Destroy(inviteToMulti.gameObject);
                inviteToMulti = null;
            }

            Singleton<CoopManager>.I.DeleteInviteCodeMine();
            if (Singleton<CoopManager>.IsValid())
            {
                StopRefreshRoomInfo();
                Singleton<CoopManager>.I.OnInvokeMatch -= OnInvokeMatch;

                Singleton<CoopManager>.I.OnConfirm -= OnConfirm;

                // Unless a match has started, the room is cancelled and co-op mode is turned off;
                // a failed cancel sends the game to the Fatal out-game scene.
                if (!isMatchStart)
                {
                    Singleton<CoopManager>.I.IsCoop = false;
                    Singleton<CoopManager>.I.CancelRoom(ret =>
                    {
                        if (!ret)
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }


            }

            globalchatButton.gameObject.SetActive(false); 
            Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
        }

        /// <summary>
        /// 방만들기
        /// </summary>
        /// <param name="onComplete"></param>
        public void CreateRoom(Action<App.Network.Error> onComplete)
        {
            // Clears the manager and sets the two-player game type before creating the room. The
            // full-screen collider and the wait dialog block input until the create callback,
            // which removes both before passing the error to onComplete.
            Singleton<CoopManager>.I.Clear();
            Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;

            int questId = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;

            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);

			// event setting
			int lobbyId = 0;

			// A non-zero Single2PLobbyId from the environment replaces the lobby and quest, and is
			// then reset to 0 so it applies to one room creation only. For example, lobby 5 with
			// event quest 9 creates the room for quest 9 in lobby 5, and the next call falls back
			// to the current quest and lobby 0.
			if(0 != Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId)
			{
				lobbyId = Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId;
				questId = Singleton<GlobalDataManager>.I.m_Environment.Single2PQuestId;
				Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId = 0;
			}

            Singleton<CoopManager>.I.CreateRoom(questId, string.Empty, RoomModel.SlotInfo.Status.UNKNOWN, Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode, false, lobbyId, ret =>
            {
                UI_WaitStatusDialog.CloseWaitStatusDialog();
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                onComplete(ret);
            });
        }


        /// <summary>
        /// 옵션키가 없는 방으로 들어가기 (EVENT 제외 노말 코옵방 입장)
        /// </summary>
        /// <param name="onComplete"></param>
        public void JoinNormalRoom(Action<App.Network.Error> onComplete)
        {

            // Uses the same reset and input blocking as CreateRoom, but joins by the current
            // area's id instead of a quest id.
            Singleton<CoopManager>.I.Clear();
            Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;

            int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;

            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);
            Singleton<CoopManager>.I.JoinNormalRoom(areaId, ret =>
			{
				UI_WaitStatusDialog.CloseWaitStatusDialog();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				onComplete(ret);
            });


        }

        

        /// <summary>
        /// Raised through CoopManager.OnInvokeMatch. Polling stops so room refreshes no longer
        /// redraw this screen, and isMatchStart keeps Close from cancelling the room.
        /// </summary>
        private void OnInvokeMatch()
        {
            Singleton<CoopManager>.I.StopRefreshRoomInfo();
            isMatchStart = true;
        }

        /// <summary>
        /// Host and guest share this button. The host starts the match: rooms with
        /// createPartyVersion 1 or higher first check readiness, then go through PrepareInvokeMatch
        /// with a waiting message, while older ones start directly. A guest only marks its local
        /// status READY, redraws and broadcasts it; OnCancel reverses that.
        /// </summary>
        public void OnButton()
        {
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                if (Singleton<CoopManager>.I.RoomInfo.userLobby.createPartyVersion >= 1)
                {
                    CheckUsersReady(() =>
                    {
                        Singleton<CoopManager>.I.PrepareInvokeMatch();
                        UI_WaitStatusDialog.ShowConfirmWaitingMessage();
                    });
                }
                else
                {
                    Singleton<CoopManager>.I.InvokeMatchStart();
                }
            }
            else
            {
                var clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
                clientInfo.status = CoopManager.ClientStatus.READY;

                RefreshRoomInfo();
                SendClientStatus();
            }
        }

        /// <summary>
        /// 멀티 초대하기 창 열기
        /// </summary>
        public void OpenInviteToMulti()
        {
            // Any existing invite dialog is destroyed first, so only one exists at a time.
            if (null != inviteToMulti)
            {
                Destroy(inviteToMulti.gameObject);
            }

            // The new dialog is parented under the quest panel at a fixed local offset with unit
            // scale. Its close callback destroys it and clears the reference that Close also
            // checks.
            var prefab = Instantiate(Resources.Load("UI/Prefabs/UI_InviteToMulti")) as GameObject;
            prefab.transform.parent = this.m_QuestInfo.transform;
			prefab.transform.localPosition = inviteDialogLocalPosition;
			prefab.transform.localScale = Vector3.one;

            inviteToMulti = prefab.GetComponent<UI_InviteToMulti>();
            inviteToMulti.Open(() =>
            {
                Destroy(inviteToMulti.gameObject);
                inviteToMulti = null;
            });
        }
        UI_InviteToMulti inviteToMulti;
		/// <summary>
		/// Local offset of the invite dialog inside m_QuestInfo: 184 units above the panel's
		/// origin.
		/// </summary>
		Vector3 inviteDialogLocalPosition = new Vector3( 0.0f, 184.0f, 0.0f );

        private void SendClientStatus()
        {
            // Broadcasts the local status as its enum's integer value; guests call this after
            // every change, so the host's slot data and CheckUsersReady can see it.
            var req = new Coop_Model_ClientStatus();
            req.status = (int)Singleton<CoopManager>.I.GetLocalClientInfo().status;
            Singleton<CoopManager>.I.SendRoomPacketBroadcast(req, true, false);
        }

        /// <summary>
        /// Counts the applied slots and, among them, those whose client is READY. For example, with
        /// two applied and one ready, 1 &lt; 2, so a Yes/No dialog asks before starting and
        /// onComplete runs only on Yes. When every applied slot is ready, including zero of zero,
        /// onComplete runs at once.
        /// </summary>
        private void CheckUsersReady(Action onComplete)
        {
            // check users number
            var totalUser = Singleton<CoopManager>.I.SlotList.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED).Count();
            var readyUser = Singleton<CoopManager>.I.SlotList.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED && slot.clientInfo.status == CoopManager.ClientStatus.READY).Count();

            if (readyUser < totalUser)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_CONFIRM_READY_START), sel =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        onComplete();
                    }
                }, false);
            }
            else
            {
                onComplete();
            }
        }

        private void StartRefreshRoomInfo()
        {
            // Polling starts with a 0.0 argument. Each successful tick redraws the slots, while
            // the three listed errors show one warning dialog and then leave the screen through
            // OnLeaveRoom.
            Singleton<CoopManager>.I.StartRefreshRoomInfo(error =>
            {
                // Errors not listed here are ignored, so the screen keeps its last drawn state.
                switch (error)
                {
                    case App.Network.Error.None:
                        RefreshRoomInfo();
                        break;
                    // 파티가 없음
                    case App.Network.Error.ERR_COOP_CANCEL_ALREADY:
                        // When the room is dissolved, the client leaves the room after OK, and
                        // only once that finishes is the flag cleared and the menu exited.
                        if (!bShowRefreshRoomCallbackDialog)
                        {
                            bShowRefreshRoomCallbackDialog = true;
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISSOLUTION),
                                ret =>
                                {
                                  Singleton<CoopManager>.I.LeaveRoom(() =>
                                  {
                                      bShowRefreshRoomCallbackDialog = false;
                                      LeaveRoomMenu();
                                  });

                            }, false);
                        }
                        break;

                    // 파티에서 나옴
                    case App.Network.Error.ERR_COOP_CHECK_NOT_APPLIED:
                        // When the player is no longer applied, the screen is exited straight
                        // after OK without calling LeaveRoom.
                        if (!bShowRefreshRoomCallbackDialog)
                        {
                            bShowRefreshRoomCallbackDialog = true;
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                               Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT), 
                               ret =>
                               {
                                   bShowRefreshRoomCallbackDialog = false;
                                   LeaveRoomMenu();
                               }, false);
                        }
                        break;
                    // A missing lobby is handled like a disconnect, with the same message.
                    case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
                        if (!bShowRefreshRoomCallbackDialog)
                        {
                            bShowRefreshRoomCallbackDialog = true;
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                               Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT),
                               ret =>
                               {
                                   bShowRefreshRoomCallbackDialog = false;
                                   LeaveRoomMenu();
                               }, false);
                        }
                        break;
                }

            }, 0.0f);
        }

        private void StopRefreshRoomInfo()
        {
            // Stops polling only when the manager instance is non-null.
            if (null != Singleton<CoopManager>.I)
            {
                Singleton<CoopManager>.I.StopRefreshRoomInfo();
            }
        }

        /// <summary>
        /// Slot widget i mirrors CoopManager.SlotList[i], so SlotList must have at least as many
        /// entries as partySlotObjects. WAITING slots become empty public slots and APPLIED slots
        /// show their client; any other status leaves the widget as it was. Labels and buttons are
        /// then updated from the same data.
        /// </summary>
        private void RefreshRoomInfo()
        {
            for (int i = 0; i < partySlotObjects.Length; i++)
            {
                var status = Singleton<CoopManager>.I.SlotList[i].status;
                switch (status)
                {
                    case RoomModel.SlotInfo.Status.WAITING:
                        partySlotObjects[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
                        break;

                    case RoomModel.SlotInfo.Status.APPLIED:
                        {
                            var clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                            partySlotObjects[i].Setup(UI_PortalPlayer.Style.Join, clientInfo);
                        }
                        break;
                }
            }

            UpdateUIInfo();
        }

        /// <summary>
        /// A quest counts as restricted when it has a restrict object whose MainType is positive; a
        /// MainType of 0 or below means no restriction.
        /// </summary>
        private bool  IsQuestRestrict()
        {
			QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
            if( ( quest.restrict != null ) && ( quest.restrict.MainType > 0 ) )
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Chooses which labels and buttons appear by role. The host can start only when more than
        /// one slot is applied; with the host alone the count is 1, so the decide button stays
        /// visible but disabled and without sweep. A READY guest has decide and change locked until
        /// it cancels, while a waiting guest can decide. Wherever the change button is shown, it is
        /// swapped for its restricted twin when the quest has a restriction.
        /// </summary>
        private void UpdateUIInfo()
        {
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                leaveSprite.gameObject.SetActive(true);
                quitSprite.gameObject.SetActive(false);
                hostSprite.gameObject.SetActive(true);
                guestSprite.gameObject.SetActive(false);

                int usedSlot = 0;
                foreach (var slot in Singleton<CoopManager>.I.SlotList)
                {
                    if (slot.status == RoomModel.SlotInfo.Status.APPLIED)
                    {
                        ++usedSlot;
                    }
                }

                // check users
                if (usedSlot > 1)
                {
                    // The button is deactivated around the state change and then reactivated, so
                    // it always ends up active; only isEnabled and the collider decide whether it
                    // responds.
                    decideButton.gameObject.SetActive(false);
                    decideButton.isEnabled = true;
                    decideButton.collider.enabled = true;
                    decideButton.gameObject.SetActive(true);
                    buttonSweep.SetActive(true);
                }
                else
                {
                    decideButton.gameObject.SetActive(false);
                    decideButton.isEnabled = false;
                    decideButton.collider.enabled = false;
                    decideButton.gameObject.SetActive(true);
                    buttonSweep.SetActive(false);
                }

                if( ! IsQuestRestrict() )
                {
                    changeButton.gameObject.SetActive(true);
                    changeButtonRestricted.gameObject.SetActive(false);
                    changeButton.isEnabled = changeButton.collider.enabled = true;
                }
                else
                {
                    changeButton.gameObject.SetActive(false);
                    changeButtonRestricted.gameObject.SetActive(true);
                    changeButtonRestricted.isEnabled = changeButtonRestricted.collider.enabled = true;
                }
            }
            else
            {
                hostSprite.gameObject.SetActive(false);
                guestSprite.gameObject.SetActive(true);

                var clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
                if (clientInfo.status == CoopManager.ClientStatus.READY)
                {
                    leaveSprite.gameObject.SetActive(false);
                    quitSprite.gameObject.SetActive(true);
                    decideButton.gameObject.SetActive(false);
                    decideButton.isEnabled = false;
                    decideButton.collider.enabled = false;
                    decideButton.gameObject.SetActive(true);
                    buttonSweep.SetActive(false);
                    changeButton.isEnabled = changeButton.collider.enabled = false;
                    changeButtonRestricted.isEnabled = changeButtonRestricted.collider.enabled = false;
                }
                else
                {
                    leaveSprite.gameObject.SetActive(true);
                    quitSprite.gameObject.SetActive(false);
                    decideButton.gameObject.SetActive(false);
                    decideButton.isEnabled = true;
                    decideButton.collider.enabled = true;
                    decideButton.gameObject.SetActive(true);
                    buttonSweep.SetActive(true);
                    if( ! IsQuestRestrict() )
                    {
                        changeButton.gameObject.SetActive(true);
                        changeButtonRestricted.gameObject.SetActive(false);
                        changeButton.isEnabled = changeButton.collider.enabled = true;
                    }
                    else
                    {
                        changeButton.gameObject.SetActive(false);
                        changeButtonRestricted.gameObject.SetActive(true);
                        changeButtonRestricted.isEnabled = changeButtonRestricted.collider.enabled = true;
                    }
                }

            }
            //lobby



            {
                // The leader skill panel shows the unit of the player in slot 0. Each link in the
                // chain is null-checked, and the panel is hidden when the slot list or its first
                // player is missing. With a player but a null unit, the panel is activated but not
                // refilled.
                if (null != m_UILeaderSkill)
                {
                    if( Singleton<CoopManager>.IsValid() && ( null != Singleton<CoopManager>.I.SlotList ) && ( Singleton<CoopManager>.I.SlotList.Length > 0 ) && 
                       ( null != Singleton<CoopManager>.I.SlotList[0] ) && ( null != Singleton<CoopManager>.I.SlotList[0].lobbyPlayer ) )
                    {
                        m_UILeaderSkill.gameObject.SetActive( true );
                        UnitModel.Param unit = Singleton<CoopManager>.I.SlotList[0].lobbyPlayer.unit;
                        if( null != unit )
                        {
                            m_UILeaderSkill.Open( unit );
                        }
                    }
                    else
                    {
                        m_UILeaderSkill.gameObject.SetActive( false );
                    }
                }
            }
        }


        /// <summary>
        /// Invoked through LeaveRoomMenu when a refresh error forces the player out of the room; it
        /// does nothing while unset.
        /// </summary>
        public Action OnLeaveRoom;
        private void LeaveRoomMenu()
        {
            if (OnLeaveRoom != null)
            {
                OnLeaveRoom();
            }
        }

        /// <summary>
        /// needReturn tells the caller whether this cancel should leave the screen, and the host
        /// always leaves. A READY guest instead drops back to WAIT, redraws and broadcasts. So a
        /// guest's first cancel only withdraws readiness, and a second one, now from WAIT, leaves.
        /// </summary>
        public void OnCancel(out bool needReturn)
        {
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                needReturn = true;
            }
            else
            {
                var clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
                if (clientInfo.status == CoopManager.ClientStatus.READY)
                {
                    clientInfo.status = CoopManager.ClientStatus.WAIT;

                    RefreshRoomInfo();
                    SendClientStatus();

                    needReturn = false;
                }
                else
                {
                    needReturn = true;
                }
            }
        }

        /// <summary>
        /// Optional leader skill panel; every use checks it for null.
        /// </summary>
        [SerializeField]
        private UI_PortalLeaderSkill    m_UILeaderSkill = null;
    }
}

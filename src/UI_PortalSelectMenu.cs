/*
 * Shows the selected quest's details and offers the ways to enter co-op: creating a room, creating
 * a guild room, moving to room-number search, random matching and mutual-follow random matching.
 * Open needs Owner with a selected quest. It fills the labels, marks the restriction when the
 * current deck breaks it, and animates in one of two info panels. OnButton routes presses by
 * object name. Each network request blocks input until its result callback, and success passes
 * control to Owner.OnSelectCoopRoom.
 */
using System;
using UnityEngine;

public class UI_PortalSelectMenu : MonoBehaviour
{
	public UI_Portal Owner
	{
		get;
		set;
	}

	[SerializeField]
	private UILabel missionLabel;

	// Require information
	[SerializeField]
	private UILabel			m_LabelBattlePoint		= null;
	[SerializeField]
	private UILabel			titleLabel;
	[SerializeField]
	private UILabel			clearConditionLabel;
	[SerializeField]
	private UILabel			restrictLabel;
	[SerializeField]
	public	Color			m_RestrictedLabelColor;
	[SerializeField]
	public	Color			m_DefaultLabelColor;

	[SerializeField]
	public GameObject randomButton;

	[SerializeField]
	public GameObject createButton;
	
	[SerializeField]
	public GameObject joinButton;

	[SerializeField]
	public GameObject followRandomButton;

	private GameObject callbackTarget;

	private Vector3		defaultCreateButtonPosition;
	private Vector3		defaultJoinButtonPosition;

	public void Awake()
	{
	}

	public void Open()
	{
		// The coop flag is set on every Open; only Close clears it.
		Singleton<CoopManager>.I.IsCoop = true;

		// Owner and Owner.SelectQuest are read without null checks, so both must be set before
		// Open. With no mission of either kind, the mission label keeps its earlier text.
		if ( Owner.SelectMission != null )
			missionLabel.text = Owner.SelectMission.name;
		else if ( Owner.SelectEventMission != null )
			missionLabel.text = Owner.SelectEventMission.name;

		m_LabelBattlePoint.text	= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_BATTLE_POINT), Owner.SelectQuest.teamBp.ToString());
		titleLabel.text			= Owner.SelectQuest.name;
		clearConditionLabel.text = Owner.SelectQuest.clearRequirement;
		// Cleared first so a quest without a restriction shows no leftover text.
		restrictLabel.text = string.Empty;
		if( Owner.SelectQuest.restrict != null && string.IsNullOrEmpty(Owner.SelectQuest.restrict.text) == false )
		{
			restrictLabel.text	= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), Owner.SelectQuest.restrict.text);
			bool isRestricted	= false;
			if( Owner.SelectQuest.restrict != null )
			{
				int nowDeckNo	= Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
				// A deck number at or beyond the deck count skips the check and leaves the label
				// unrestricted.
				if( nowDeckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count )
				{
					DeckModel.Param nowDeck = Singleton<GlobalDataManager>.I.m_Player.decks[nowDeckNo];
					if( Singleton<CoopManager>.I.IsCoop4 )
					{
						//4人協力ならリーダーで判定
						if( Owner.SelectQuest.restrict.IsUnitRestricted(nowDeck.HandLeaderUnit, nowDeck) == true )
							isRestricted = true;
					}
					else
					{
						// Outside four-player coop the whole current deck is tested.
						if( Owner.SelectQuest.restrict.IsDeckRestricted(nowDeck) == true )
							isRestricted = true;
					}
				}
			}
			
			// Both branches set the colour and the alpha tween, so no state from a previous quest
			// remains.
			if( isRestricted == true )
			{
				restrictLabel.color = m_RestrictedLabelColor;
				restrictLabel.GetComponent<TweenAlpha>().enabled = true;
			}
			else
			{
				restrictLabel.color = m_DefaultLabelColor;
				restrictLabel.GetComponent<TweenAlpha>().enabled = false;
			}
		}

		// With follow matching enabled the second info panel animates in; otherwise the first
		// does. Both are given an empty completion callback.
		if ( Singleton<GlobalDataManager>.I.isEnableFollowMatch )
			Owner.m_SelectInfo2.AnimateFromBackWard(() => {});
		else
			Owner.m_SelectInfo.AnimateFromBackWard(() => {});
	}

	public void Close()
	{
		Singleton<CoopManager>.I.IsCoop = false;
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "ButtonCreate":	CreateRoom(false, 0);				break;
		// Join makes no network call here; it only moves the portal to the search place.
		case "ButtonJoin":		Owner.ChangePlace(UI_Portal.Place.Search);	break;
		case "ButtonGuild":		CreateRoom(true, 0);				break;

		case "ButtonBack":
			// Back returns to the event list only when an event mission is selected and no normal
			// mission is; otherwise it returns to the quest list.
			if (Owner.SelectEventMission != null && Owner.SelectMission == null)
				Owner.ChangePlace(UI_Portal.Place.Event);
			else
				Owner.ChangePlace(UI_Portal.Place.Quest);
			break;

		case "ButtonRandom":		RandomMatch();			break;
		case "ButtonFollowRandom":	FollowRandomMatch();	break;

		default:
			break;
		}
	}

	/// <summary>
	/// OnButton always passes lobby id 0; isGuild separates the guild button from the normal create
	/// button.
	/// </summary>
	public void CreateRoom(bool isGuild, int userLobbyId)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// The wait banner and the input block both stay up until the create callback closes them.
		UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);

		/// @note ルームを作成する（パーティ情報に反映）
		string locationId = string.Empty;
		// An empty location id and status 0 are passed; event mode comes from the common save
		// data.
		RoomModel.SlotInfo.Status status = 0;
		Singleton<CoopManager>.I.CreateRoom(Owner.SelectQuest.questId,
			locationId,
			status,
			Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode,
			isGuild,
			userLobbyId,
			(ret) => {

				UI_WaitStatusDialog.CloseWaitStatusDialog();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

				// Success moves on to the room. Unknown shows a dialog and reloads the portal
				// scene once it is dismissed. Any other error reloads the portal scene at once,
				// with no dialog.
				if (ret == App.Network.Error.None)
				{
					Owner.OnSelectCoopRoom();
					return;
				}
				else if (ret == App.Network.Error.Unknown)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_CREATE_PARTY), (result) => {
						// @note シーンを再開して初期化する
						SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
					});
					return;
				}

				/// @note とりあえずシーンを再開して初期化してみる
				SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
		});
	}

	private void RandomMatch() 
	{
		RequestJoin(false);
	}

	private void FollowRandomMatch()
	{
		RequestJoin(true);
	}

	private void RequestJoin( bool isMutualFollow )
	{
		// Lobby id is fixed at 0; only isMutualFollow separates the two random buttons.
		int lobbyId = 0;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<CoopManager>.I.JoinRoomRandomQuest( lobbyId, Owner.SelectQuest.questId, isMutualFollow, RoomModel.SlotInfo.Status.WAITING, (joinRet) => {

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			if (joinRet == App.Network.Error.None)
			{
				Owner.OnSelectCoopRoom();
			}
			else
			{
				string errorMessage = string.Empty;
				// Known errors get their own messages. Unlike the number-search join, no room is
				// cancelled, and the dialog has no callback, so this screen stays as it was.
				switch (joinRet)
				{
				case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY: errorMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH); break;
				case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:	errorMessage	= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_NO_SLOT); break;
				default:								errorMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN); break;
				}
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, errorMessage, null);
			}
		});
		return;
	}
}

/*
 * Shows a numeric keypad for typing a fixed-length room number and then joining that co-op room.
 * Open stores the digit count, the two callbacks and the quest id. It fills either a plain title
 * or the selected quest's details, then resets the entry to a row of dashes. OnButton dispatches
 * each press by the pressed object's name. Digits overwrite the dashes from left to right, and the
 * join button is enabled only once no dash remains. Joining sends the typed text to
 * CoopManager.JoinRoom; on failure the room is cancelled, an error dialog is shown and the entry
 * is cleared after it is dismissed.
 */
using UnityEngine;

public class UI_PortalSearchNumMenu : MonoBehaviour
{
	public UI_Portal Owner
	{
		get;
		set;
	}

	[SerializeField]
	public	GameObject		m_LocationName	= null;

	[SerializeField]
	private UILabel titleLabel;

	// Require information
	[SerializeField]
	public	GameObject		m_QuestInfo				= null;
	[SerializeField]
	public	UILabel			m_LabelBattlePoint		= null;
	[SerializeField]
	public	UILabel			m_QuestLabel			= null;
	[SerializeField]
	public	UILabel			m_QuestTitle			= null;
	[SerializeField]
	public	UILabel			m_QuestClearCondition	= null;
	[SerializeField]
	public	UILabel			m_QuestRestrict			= null;
	[SerializeField]
	public	Color			m_RestrictedLabelColor;
	[SerializeField]
	public	Color			m_DefaultLabelColor;

	[SerializeField]
	private int maxNumCount;
	[SerializeField]
	private UILabel labelNum;
	[SerializeField]
	private UIButton joinButton;
	[SerializeField]
	private UISprite joinButtonBaseSprite;
	[SerializeField]
	private UISprite joinButtonTextSprite;

	/// <summary>
	/// Index of the next character to overwrite, from 0 up to m_nDigit; equal to m_nDigit means
	/// every digit has been typed.
	/// </summary>
	private int m_nCursor;
	/// <summary>
	/// Room number length set by Open; ClearNum writes this many dashes, and AddNum stops accepting
	/// input at this count.
	/// </summary>
	private int m_nDigit;

	private System.Action m_OnJoin;
	private System.Action m_OnBack;
	private int m_QuestId;

	public void Open(int digitNum, int questId, string questName, System.Action onJoin, System.Action onBack)
	{
		// The coop flag is set on every Open; only Close clears it.
		Singleton<CoopManager>.I.IsCoop = true;

		m_nDigit = digitNum;
		m_OnJoin = onJoin;
		m_OnBack = onBack;
		m_QuestId = questId;

		// Falls back to the plain title when there is no owner, no quest-info panel or no selected
		// quest; an empty questName leaves the title label as it was.
		if (Owner == null || m_QuestInfo == null || Owner.SelectQuest == null)
		{
			if (string.IsNullOrEmpty(questName) == false)
			{
				titleLabel.text = questName;
			}
		}
		else
		{
			if (m_LocationName != null)
			{
				m_LocationName.SetActive(false);
			}
			
			m_QuestInfo.SetActive(true);

			// A normal mission name wins over an event mission name; if neither is set, the label
			// keeps its earlier text.
			if ( Owner.SelectMission != null )
				m_QuestLabel.text = Owner.SelectMission.name;
			else if ( Owner.SelectEventMission != null )
				m_QuestLabel.text = Owner.SelectEventMission.name;

			m_LabelBattlePoint.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_BATTLE_POINT), Owner.SelectQuest.teamBp.ToString());
			m_QuestTitle.text = Owner.SelectQuest.name;
			m_QuestClearCondition.text = Owner.SelectQuest.clearRequirement;

			// Cleared first so a quest without a restriction does not keep the text from a
			// previously opened quest.
			m_QuestRestrict.text = string.Empty;
			if(Owner.SelectQuest.restrict != null && string.IsNullOrEmpty(Owner.SelectQuest.restrict.text) == false)
			{
				m_QuestRestrict.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), Owner.SelectQuest.restrict.text);
				bool isRestricted = false;
				if(Owner.SelectQuest.restrict != null)
				{
					int nowDeckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
					// A deck number at or beyond the deck count skips the check, so the label
					// stays in the unrestricted state.
					if(nowDeckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count)
					{
						DeckModel.Param nowDeck = Singleton<GlobalDataManager>.I.m_Player.decks[nowDeckNo];
						// In four-player coop only the deck's leader unit is tested; in other
						// modes the whole deck is tested.
						if(Singleton<CoopManager>.I.IsCoop4)
						{
							if(Owner.SelectQuest.restrict.IsUnitRestricted(nowDeck.HandLeaderUnit, nowDeck) == true)
								isRestricted = true;
						}
						else
						{
							if(Owner.SelectQuest.restrict.IsDeckRestricted(nowDeck) == true)
								isRestricted = true;
						}
					}
				}
				// Both branches set the colour and the alpha tween, so the state from an earlier
				// Open does not carry over.
				if (isRestricted == true)
				{
					m_QuestRestrict.color = m_RestrictedLabelColor;
					m_QuestRestrict.GetComponent<TweenAlpha>().enabled = true;
				}
				else
				{
					m_QuestRestrict.color = m_DefaultLabelColor;
					m_QuestRestrict.GetComponent<TweenAlpha>().enabled = false;
				}
			}
		}
		
		// Seven or more digits switch the label to font size 60; fewer digits keep whatever size
		// the label already has.
		if (7 <= digitNum)
		{
			labelNum.fontSize = 60;
		}
		// Must come after m_nDigit is set, because it builds the dash row from that count.
		ClearNum();
	}

	public void Close()
	{
		Singleton<CoopManager>.I.IsCoop = false;
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button1":        AddNum(1);                          break;
		case "Button2":        AddNum(2);                          break;
		case "Button3":        AddNum(3);                          break;
		case "Button4":        AddNum(4);                          break;
		case "Button5":        AddNum(5);                          break;
		case "Button6":        AddNum(6);                          break;
		case "Button7":        AddNum(7);                          break;
		case "Button8":        AddNum(8);                          break;
		case "Button9":        AddNum(9);                          break;
		case "Button0":        AddNum(0);                          break;
		case "ButtonClear":    ClearNum();                         break;
		// Back only runs the caller's callback; it does not call Close itself.
		case "ButtonBack":     if (m_OnBack != null) m_OnBack();   break;
		case "ButtonJoin":     RequestSearchRoom();                break;

		default:
			break;
		}
	}

	private void AddNum(int value)
	{
		// Values outside 0 to 9 and presses after the entry is full are ignored.
		if (0 > value || 9 < value)
		{
			return;
		}

		if (m_nDigit <= m_nCursor)
		{
			return;
		}

		// Replaces the character at the cursor. With four digits, text "12--" and cursor 2,
		// AddNum(5) gives "125-" and cursor 3. This relies on the text having m_nDigit characters,
		// as ClearNum leaves it.
		string newText = labelNum.text.Remove(m_nCursor, 1).Insert(m_nCursor, value.ToString());
		labelNum.text = newText;

		m_nCursor = Mathf.Min(m_nDigit, m_nCursor + 1);

		UpdateNumState();
	}

	private void ClearNum()
	{
		labelNum.text = string.Empty;
		// One dash per digit: a digit count of 4 gives "----".
		for (int i = 0; i < m_nDigit; ++i)
		{
			labelNum.text += "-";
		}

		m_nCursor = 0;

		UpdateNumState();
	}

	private void UpdateNumState()
	{
		// The dash is the empty-slot marker, so the join button becomes usable only once every
		// slot is filled. Turning off both the collider and the button blocks taps, and the
		// sprites swap to match.
		bool isEnable = (false == labelNum.text.Contains("-"));
		joinButton.collider.enabled	= isEnable;
		joinButton.enabled			= isEnable;

		if (isEnable)
		{
			joinButtonBaseSprite.spriteName = "btn_common_yes";
			joinButtonTextSprite.spriteName = "txt_join";
		}
		else
		{
			joinButtonBaseSprite.spriteName = "btn_common2_disable";
			joinButtonTextSprite.spriteName = "txt_join_g";
		}
	}

	private void RequestSearchRoom()
	{
		// Input is blocked while the request is pending; the callback lowers the collider first,
		// whatever the result.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// The full typed text is sent as the room number, with the slot status WAITING.
		Singleton<CoopManager>.I.JoinRoom(m_QuestId, labelNum.text, RoomModel.SlotInfo.Status.WAITING,
		                                  (joinRet) => {

												Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

												if (joinRet == App.Network.Error.None)
												{
													if (m_OnJoin != null)
													{
														m_OnJoin();
													}
													return;
												}

												// Two known errors get their own messages; any other
												// error gets the generic join-failure message.
												string errorMessage = string.Empty;
												switch (joinRet)
												{
												case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY: errorMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH); break;
 												case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:	errorMessage	= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_NO_SLOT); break;
													default:								errorMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN); break;
												}

												// On failure the room is cancelled before the dialog
												// opens, and the entry is reset only after the
												// player closes the dialog.
												Singleton<CoopManager>.I.CancelRoom((ret) => {

													Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, errorMessage, (retDialog) => {
														ClearNum();
													});

												});

											});
	}
}

/*
 * Builds one row of the board. CreateItem stores the message and the owning board, then SetupInfo
 * creates an optional unit icon and activates the single balloon that matches the message type.
 * Button handlers pass the stored message to callbacks set by the owner, or open menus.
 * UnloadResource drops those callbacks. Tapping another player's plain balloon first fetches the
 * local player's guild role through RequestUserRole, then opens a master or a member submenu.
 * Joining a guild and viewing a friend's guild both check the player's level and guild tutorial
 * first.
 */
using UnityEngine;
using Message;
using App.Network;

public class UI_BoardListItem : MonoBehaviour
{
	[SerializeField]
	private GameObject
		m_UnitIconParent;
	[SerializeField]
	private UI_BoardTextBalloon
		m_TextBalloonOther;
	[SerializeField]
	private UI_BoardTextBalloon
		m_TextBalloonMe;
	[SerializeField]
	private UI_BoardRequestJoinGuildBalloon
		m_RequestJoinGuildObject;
	[SerializeField]
	private UI_BoardScoutBalloon
		m_ScoutObject;
	[SerializeField]
	private UI_BoardGuildMatchingBalloon
		m_GuildMatchingObject;
	[SerializeField]
	private UI_BoardSystemMessageBalloon
		m_SystemMessageObject;

	[SerializeField]
	private UILabel   m_SystemDescriptionLabel;

	public BoardMessageModel.Param	m_BoardMessageModel;
	private UnitModel.Param           m_Unit;
	private PlayerModel.Param         m_Player;
	private UI_BoardUnitListItem      m_UnitListItem;
	/// <summary>
	/// Sender id copied when a balloon is tapped, so the role callback can tell whether the message
	/// is the local player's own.
	/// </summary>
	private int m_playerId;
	private int m_guildId;
	/// <summary>
	/// Written only by RequestUserRole's response, from the entry that matches the local player;
	/// otherwise it keeps its earlier value, initially 0.
	/// </summary>
	private int m_guildRole;
	/// <summary>
	/// The int argument is 1 for approve and 0 for reject.
	/// </summary>
	public System.Action<BoardMessageModel.Param, int> m_OnApproval;
	public System.Action<BoardMessageModel.Param> m_OnJoinQuest;
	public System.Action<BoardMessageModel.Param, bool> m_OnJoinGuild;         // 加入申請の承認する/しない

	public UI_Board m_Board;

	private UI_BoardUnitListItem Icon { get { return m_UnitListItem; } }

	private void Awake()
	{

	}

	public void CreateItem(BoardMessageModel.Param boardMessageModel, UI_Board parent)
	{
		m_BoardMessageModel = boardMessageModel;

		m_Board = parent;

		SetupInfo();
	}

	private void SetupInfo()
	{
		if (m_BoardMessageModel == null)
		{
			return;
		}

		var type = (BoardMessageModel.MessageType)m_BoardMessageModel.type;
		bool isMe = m_BoardMessageModel.IsMe;

		// The icon shows for system messages and for other players' messages; the sender's own
		// messages of other types get none.
		bool isUnitIconVisible = (type == BoardMessageModel.MessageType.SystemMessage || !isMe);
		if (isUnitIconVisible)
		{
			// ボードメッセージに紐付いている所有ユニット情報の設定
			// 本人以外
			var iconObj = Instantiate(Resources.Load("UI/Prefabs/UI_BoardUnitListItem")) as GameObject;
			// After parenting, scale and position are reset so the icon sits at the parent's
			// origin at normal size.
			iconObj.transform.parent        = m_UnitIconParent.transform;
			iconObj.transform.localScale    = Vector3.one;
			iconObj.transform.localPosition = Vector3.zero;
			m_UnitListItem = iconObj.GetComponent<UI_BoardUnitListItem>();
			m_UnitListItem.Open(m_BoardMessageModel.Unit, false, m_Board);
			// Tapping the icon routes to OnShowDetail, which can refuse sender ids of zero or
			// below.
			m_UnitListItem.m_OnClick = OnShowDetail;

		}
		m_UnitIconParent.SetActive(isUnitIconVisible);

		// メッセージ欄
		UI_BoardTextBalloon boardTextBalloon = null;
		// Every balloon is hidden first, so only the one chosen below ends up active; a type not
		// in the switch leaves all hidden.
		m_TextBalloonOther.gameObject.SetActive(false);
		m_TextBalloonMe.gameObject.SetActive(false);
		m_RequestJoinGuildObject.gameObject.SetActive(false);
		m_ScoutObject.gameObject.SetActive(false);
		m_GuildMatchingObject.gameObject.SetActive(false);
		m_SystemMessageObject.gameObject.SetActive(false);

		switch ((BoardMessageModel.MessageType)m_BoardMessageModel.type)
		{
		case BoardMessageModel.MessageType.Default:
			// 本人のメッセージ
			boardTextBalloon = isMe ? m_TextBalloonMe : m_TextBalloonOther;
			break;
		case BoardMessageModel.MessageType.RequestJoinGuild:
			// 加入申請承認メッセージ
			boardTextBalloon = m_RequestJoinGuildObject;
			break;
		case BoardMessageModel.MessageType.Scout:
			// ギルドスカウトメッセージ
			boardTextBalloon = m_ScoutObject;
			break;
		case BoardMessageModel.MessageType.GuildMatching:
			// ギルドマッチングメッセージ
			boardTextBalloon = m_GuildMatchingObject;
			break;
		case BoardMessageModel.MessageType.SystemMessage:
			// システムメッセージ
			boardTextBalloon = m_SystemMessageObject;
			break;
		case BoardMessageModel.MessageType.TwoPlayCoopMatching:
			// 2人協力募集メッセージ
			boardTextBalloon = m_GuildMatchingObject;
			break;
		}

		if (boardTextBalloon != null)
		{
			boardTextBalloon.gameObject.SetActive(true);
			boardTextBalloon.SetupInfo(m_BoardMessageModel);

			// 自分の発言時はCollider無効化
			if (m_TextBalloonMe.gameObject.activeInHierarchy)
			{
				// Disables every collider under this row, including the icon's and any buttons.
				Collider[] colliders = GetComponentsInChildren<Collider>();
				foreach (Collider c in colliders)
				{
					c.enabled = false;
				}
			}
		}
	}

	public void OnShowDetail(UI_BoardUnitListItem item)
	{
		// システムメッセージ以外
		if (m_BoardMessageModel != null && m_BoardMessageModel.userInfo.id <= 0)
		{
			return;
		}

		OutGameManager.I.Menu.OpenUnitDetail(item.m_Unit, null);
	}

	public void UnloadResource()
	{
		if (m_UnitListItem != null)
		{
			// The callbacks are cleared so this row no longer calls back into its owner.
			m_UnitListItem.UnloadResource();
		}
		m_Board = null;
		m_OnApproval = null;
		m_OnJoinGuild = null;
		m_OnJoinQuest = null;
	}

	private void OnDestroy()
	{
	}

	public void OnClickApprovalYesButton(GameObject buttonObj)
	{
		if (m_OnApproval != null)
		{
			m_OnApproval(m_BoardMessageModel, 1);
		}
	}

	public void OnClickApprovalNoButton(GameObject buttonObj)
	{
		if (m_OnApproval != null)
		{
			m_OnApproval(m_BoardMessageModel, 0);
		}
	}

	public void OnClickJoinButton(GameObject buttonObj)
	{
		if (m_OnJoinQuest != null)
		{
			m_OnJoinQuest(m_BoardMessageModel);
		}
	}

	public void OnClickJoinGuildYesButton(GameObject buttonObj)
	{
		// The required level is 1, and the same 1 is formatted into the error text, which shows
		// for one second.
		if (GlobalDataManager.I.m_Player.status.level < 1) {
			// 規定レベル以下の場合
			string errMessage = string.Format(MessageManager.I.GetMessage(Common_msg.MENU_RANK_LACK), 1);
			UI_WaitStatusDialog.OpenWaitStatusDialog(errMessage, 1.0f);
			return;
		}

		// Players who have not finished the guild tutorial get an OK dialog instead of the
		// callback.
		if (GlobalDataManager.I.m_Tutorial.IsGuildEnd() == false) {
			UIManager.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				MessageManager.I.GetMessage(Common_msg.ERR_GUILD_PLAYER_NOT_READY),
				null,
				false
			);
			return;
		}

		if (m_OnJoinGuild != null)
		{
			m_OnJoinGuild(m_BoardMessageModel, true);
		}
	}

	public void OnClickJoinGuildNoButton(GameObject buttonObj)
	{
		if (m_OnJoinGuild != null)
		{
			m_OnJoinGuild(m_BoardMessageModel, false);
		}
	}


	public void OnClickShowFriendGuild(GameObject buttonObj)
	{
		if (GlobalDataManager.I.m_Player.status.level < 1) {
			// 規定レベル以下の場合
			string errMessage = string.Format(MessageManager.I.GetMessage(Common_msg.MENU_RANK_LACK), 1);
			UI_WaitStatusDialog.OpenWaitStatusDialog(errMessage, 1.0f);
			return;
		}

		if (GlobalDataManager.I.m_Tutorial.IsGuildEnd() == false) {
			UIManager.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				MessageManager.I.GetMessage(Common_msg.ERR_GUILD_PLAYER_NOT_READY),
				null,
				false
			);
			return;
		}

		// 出撃ボード
		UI_Board boardParent = UIManager.I.SystemGUICamera.GetComponentInChildren<UI_Board>();
		boardParent.OpenFriendGuild(m_BoardMessageModel);
	}

	// 発言がタッチされた
	private void OnClickTextBalloon()
	{
		// Stored before the async role request, because the completion closure compares it with
		// the local player id.
		m_playerId = m_BoardMessageModel.userInfo.id;
		RequestUserRole(() => 
			{
				if (m_playerId != GlobalDataManager.I.m_Player.info.id)
				{
					GameObject board;
					UI_BoardSubMenu boardSubMenu;
					// Master and SubMaster open the master submenu; any other role value opens the
					// member submenu.
					switch (m_guildRole) 
					{
						case (int)UserGuildInfoModel.UserGuildRole.Master:
						case (int)UserGuildInfoModel.UserGuildRole.SubMaster:
							board = Instantiate(Resources.Load("UI/Prefabs/UI_BoardSubMenuMaster")) as GameObject;
							boardSubMenu = board.GetComponent<UI_BoardSubMenu>();
							boardSubMenu.OpenSubMenu(m_BoardMessageModel, null);
							break;
						case (int)UserGuildInfoModel.UserGuildRole.Member:
						default:
							GameObject boardMember = Instantiate(Resources.Load("UI/Prefabs/UI_BoardSubMenuMember")) as GameObject;
							UI_BoardSubMenu boardSubMenuMember = boardMember.GetComponent<UI_BoardSubMenu>();
							boardSubMenuMember.OpenSubMenu(m_BoardMessageModel, null);
							break;
					}
				}
			});
	}

	public void OnButton(GameObject buttonObj)
	{
		// Only the plain balloon for other players reacts here; taps while other balloon types are
		// shown do nothing.
		if (m_TextBalloonOther.gameObject.activeInHierarchy)
		{
			OnClickTextBalloon();
		}
	}

	public int GetListItemHeight(BoardMessageModel.MessageType messageType)
	{
		// Height comes from the bounds of all widgets under this row, cut to an int. For example,
		// min.y -60 and max.y 45.5 give 105.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		int height = (int)(bounds.max.y - bounds.min.y);

		return height;
	}

	public void RequestUserRole(System.Action onComplete = null)
	{
		GuildShowSendParam sendParam = new GuildShowSendParam();

		int guildID = GlobalDataManager.I.m_Player.status.guildId;
		// With no guild, onComplete runs right away with no request and the role unchanged.
		if (guildID <= 0)
		{
			onComplete();
			return;
		}

		sendParam.guildId = guildID;

		// The frontal collider is on while the request runs and is switched off at the end of the
		// response handler.
		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<GuildShowSendParam, GuildShowModel>(GuildShowModel.URL,
																	sendParam,
			                                                        delegate(GuildShowModel ret){
			// エラー
			Error error = ret.Error;
			if (error != Error.None) 
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
					(Dialog.Result sel) => 
					{
						if (sel == Dialog.Result.Yes)
						{
							// Yes repeats the whole request with the same onComplete; any other
							// choice leaves for the fatal scene.
							RequestUserRole(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				
			}
			else 
			{
				// If the local player is not in the returned list, the role keeps its previous
				// value.
				foreach (UserGuildInfoModel.Param m in ret.result.userGuildList)
				{
					if (GlobalDataManager.I.m_Player.info.id == m.userInfo.id)
					{
						m_guildRole = m.guildInfo.role;
					}
				}
				onComplete();
			}
			// Runs on both branches, including right after the error dialog opens.
			UIManager.I.CommonUI.FrontalCollider = false;
		}, string.Empty);
	}
}

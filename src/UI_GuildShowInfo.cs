/*
 * Open copies a guild's data into the labels and stores the mode, guild screen object, guild data
 * and user role that the button handlers read later. Editing first fetches the full guild and then
 * builds the editor under the guild screen object. Joining picks a join request or a direct join
 * from the guild's accept type. Every request blocks input with FrontalCollider and unblocks it in
 * its callback. On an error it shows the error dialog and skips onComplete, so m_OnClose(true) is
 * reported only after a finished join or after the editor reports leaving or disbanding.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ギルド情報表示
/// Shows a guild's flag, name, level, country, members, conditions and description. In Edit mode
/// (the player's own guild) its button opens the guild editor; in Join mode it sends a join (or,
/// for a guild that approves members, a join request).
/// </summary>
public class UI_GuildShowInfo : MonoBehaviour
{
	/// <summary>
	/// 表示の種類
	/// </summary>
	public enum ViewMode
	{
		Edit,	// 自分のギルド
		Join,	// 他のギルド
	}

	[SerializeField]
	private UI_GuildFlag m_GuildFlag;
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelLevel;
	[SerializeField]
	private UILabel m_LabelCountry;
	[SerializeField]
	private UILabel m_LabelMemberCount;
	[SerializeField]
	private UILabel m_LabelAcceptType;
	[SerializeField]
	private UILabel m_LabelNeedRank;
	[SerializeField]
	private UILabel m_LabelDescription;
	[SerializeField]
	private UIButton m_ButtonEdit;
	[SerializeField]
	private UIButton m_ButtonJoin;

	/// <summary>
	/// ギルド画面を閉じるとき (true when the player's guild changed)
	/// </summary>
	public Action<bool> m_OnClose;

	/// <summary>
	/// Set only by Open, so the button handlers depend on Open having run first.
	/// </summary>
	private ViewMode m_ViewMode;
	private GameObject m_GuildObj;
	private GuildInfoModel.Param m_GuildInfo;
	private UserGuildInfoModel.UserGuildRole m_UserRole;

	public void Open(ViewMode viewMode, GameObject guildObj, GuildInfoModel.Param guildInfo, bool isRequested, UserGuildInfoModel.UserGuildRole userRole)
	{
		m_ViewMode = viewMode;
		m_GuildObj = guildObj;
		m_GuildInfo = guildInfo;
		m_UserRole = userRole;

		m_GuildFlag.SetData(guildInfo.flagAccessory, guildInfo.flagDesign, guildInfo.flagColor);
		m_LabelName.text = guildInfo.name;
		m_LabelLevel.text = guildInfo.level.ToString();
		m_LabelCountry.text = GuildInfoHelper.GetCountryString(guildInfo.country);
		m_LabelMemberCount.text = GuildInfoHelper.GetMemberCount(guildInfo.memberCount, guildInfo.maxMemberCount);
		m_LabelAcceptType.text = GuildInfoHelper.GetAcceptTypeString((GuildInfoModel.GuildAcceptType)guildInfo.acceptType);
		m_LabelNeedRank.text = guildInfo.needRank.ToString();
		m_LabelDescription.text = guildInfo.description;

		// Each mode shows exactly one of the two buttons.
		m_ButtonEdit.gameObject.SetActive(viewMode == ViewMode.Edit);
		m_ButtonJoin.gameObject.SetActive(viewMode == ViewMode.Join);
		// 申請済み、非公開のギルドには加入できない
		m_ButtonJoin.isEnabled = !isRequested && (GuildInfoModel.GuildAcceptType)guildInfo.acceptType != GuildInfoModel.GuildAcceptType.Private;
	}

	private void Close(bool isChanged)
	{
		if (m_OnClose != null)
		{
			m_OnClose(isChanged);
		}
	}

	//---------------------------------------------.
	//	編集ボタン: the editor needs the member list, so the guild is fetched first.
	private void OnClickEditButton(GameObject buttonObj)
	{
		GuildShowSendParam param = new GuildShowSendParam();
		param.guildId = m_GuildInfo.id;
		// Input stays blocked until the response arrives, and the callback unblocks it before
		// checking for an error.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildShowSendParam, GuildShowModel>(GuildShowModel.URL, param, (GuildShowModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_EditGuild")) as GameObject;
			// The editor is parented to the guild screen object rather than to this view, so it
			// sits alongside the view.
			obj.transform.parent = m_GuildObj.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			UI_EditGuild editGuild = obj.GetComponent<UI_EditGuild>();
			// 脱退・解散したらギルド画面ごと閉じる
			editGuild.m_OnClose = (bool isFinish) =>
			{
				// When isFinish is false the editor closed without leaving, so this view stays
				// open and reports nothing.
				if (isFinish)
				{
					Close(true);
				}
			};
			// The editor receives the freshly fetched base info and member list rather than the
			// m_GuildInfo passed to Open.
			editGuild.Open(ret.result.baseInfo, ret.result.userGuildList, (GuildInfoHelper.GuildEventStatus)ret.result.eventStatus, m_UserRole);
		});
	}

	//	加入ボタン.
	private void OnClickJoinButton(GameObject buttonObj)
	{
		// A guild that approves members only receives a request, so the view stays open with its
		// join button disabled. Any other guild is joined directly, and after the player confirms
		// the OK dialog the view closes with true.
		if ((GuildInfoModel.GuildAcceptType)m_GuildInfo.acceptType == GuildInfoModel.GuildAcceptType.Approve)
		{
			RequestRequestJoinGuild(m_GuildInfo.id, () =>
			{
				m_ButtonJoin.isEnabled = false;
			});
		}
		else
		{
			RequestJoinGuild(m_GuildInfo.id, () =>
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_JOIN_GUILD_COMPLETE), (sel) =>
				{
					Close(true);
				}, false);
			});
		}
	}

	/// <summary>
	/// ギルドに加入する. On success the player's guild and its bonuses are kept before onComplete,
	/// which tells the player (the scout board shows its logo first).
	/// </summary>
	public void RequestJoinGuild(int guildId, Action onComplete)
	{
		GuildJoinSendParam param = new GuildJoinSendParam();
		param.guildId = guildId;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildJoinSendParam, GuildJoinModel>(GuildJoinModel.URL, param, (GuildJoinModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			// The player's guild id comes from the response's guild info, not from the guildId
			// argument.
			Singleton<GlobalDataManager>.I.m_Player.status.guildId = ret.result.guildInfo.id;
			Singleton<GlobalDataManager>.I.m_Player.status.isJoinGuild = true;
			Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
			Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
			if (onComplete != null) onComplete();
		});
	}

	/// <summary>
	/// ギルドに加入を申請する
	/// </summary>
	private void RequestRequestJoinGuild(int guildId, Action onComplete)
	{
		GuildRequestJoinSendParam param = new GuildRequestJoinSendParam();
		param.guildId = guildId;
		// The join request is always sent with an empty message.
		param.message = string.Empty;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildRequestJoinSendParam, GuildRequestJoinModel>(GuildRequestJoinModel.URL, param, (GuildRequestJoinModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			if (onComplete != null) onComplete();
		});
	}
}

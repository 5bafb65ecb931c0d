/*
 * Fills one guild list entry from a GuildInfoModel.Param. The guild panel shows a lazily created
 * flag, level, members, acceptance, minimum rank, optional ranking points and an active marker. A
 * second panel shows the guild master with a unit icon. The player's own guild gets different
 * background sprites. Open stores the data and redraws, SwitchDisplayedInfo picks which panel is
 * visible, and taps are passed to m_OnButton with the entry itself.
 */
using UnityEngine;

public class UI_GuildListItem : MonoBehaviour
{
	#region 定数

	public enum DisplayType
	{
		GUILD,	//!< サムネイル表示で通常のギルド情報を表示
		GUILD_MASTER, //!< ギルドマスター情報を表示
	};

	#endregion

	#region serialize

	// ギルド情報用
	[SerializeField] private GameObject m_GuildInfoBg;
	[SerializeField] private GameObject m_GuildMasterInfoBg;
	[SerializeField] private UISprite m_ButtonBg;
	[SerializeField] private UISprite m_HeaderImage;
	[SerializeField] private UISprite m_ActiveImage;
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private GameObject m_FlagImageObj;
	[SerializeField] private UILabel m_GuildLevelLabel;
	[SerializeField] private UILabel m_MemberNumLabel;
	[SerializeField] private UILabel m_MinRankLabel;
	[SerializeField] private GameObject m_BpBg;
	[SerializeField] private UILabel m_BpLabel;
	[SerializeField] private UILabel m_AcceptTypeLabel;
	[SerializeField] private UILabel m_ActiveLabel;

	// ギルドマスター情報用
	[SerializeField] private GameObject m_UnitIconParent;
	[SerializeField] private GameObject m_ObjIconNoUser;
	[SerializeField] private UILabel m_MasterNameLabel;
	[SerializeField] private UILabel m_MasterRankLabel;
	[SerializeField] private UILabel m_MasterCommentLabel;
	[SerializeField] private UILabel m_MasterDateLabel;

	#endregion
	
	private UI_GuildFlag m_GuildFlag;
	private UI_UnitListItem m_UnitListItem;
	private UI_UnitListItem Icon { get { return m_UnitListItem; } }

	/// <summary>
	/// Data from the last Open. It is public so m_OnButton handlers can read the tapped entry's
	/// guild.
	/// </summary>
	public GuildInfoModel.Param m_guildInfo;

	/// <summary>ボタンタップでコールされる</summary>
	public System.Action<UI_GuildListItem> m_OnButton;

	/// <summary>
	/// Clears the held references, including the tap callback, when the entry is destroyed.
	/// </summary>
	void OnDestroy()
	{
		m_GuildFlag = null;
		m_UnitListItem = null;
		m_guildInfo = null;
		m_OnButton = null;
	}

	public void Open (GuildInfoModel.Param guildInfo, bool isShowPoint)
	{
		m_guildInfo = guildInfo;
		SetGuildInfo(m_guildInfo, isShowPoint);
	}

	private void SetGuildInfo (GuildInfoModel.Param guildInfo, bool isShowPoint)
	{
		if(m_GuildFlag == null)
		{
			// Created once at 1.2 scale and reused when the entry is opened again.
			GameObject flagObj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildFlag")) as GameObject;
			flagObj.transform.parent = m_FlagImageObj.transform;
			flagObj.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			flagObj.transform.localPosition = Vector3.zero;
			m_GuildFlag = flagObj.GetComponent<UI_GuildFlag>();
		}

		// The player's own guild gets a distinct sprite pair. The else branch sets the normal
		// pair, so a reopened entry loses an earlier highlight.
		if(guildInfo.id == Singleton<GlobalDataManager>.I.m_Player.status.guildId)
		{
			m_ButtonBg.spriteName = "pl_nquest_green";
			m_HeaderImage.spriteName = "pl_nquest4";
		}
		else
		{
			m_ButtonBg.spriteName = "pl_nquest1";
			m_HeaderImage.spriteName = "pl_nquest2";
		}

		// ギルド情報
		m_NameLabel.text = guildInfo.name;
		m_GuildFlag.SetData(guildInfo.flagAccessory, guildInfo.flagDesign, guildInfo.flagColor);
		m_GuildLevelLabel.text = guildInfo.level.ToString();
		m_MemberNumLabel.text = GuildInfoHelper.GetMemberCount(guildInfo.memberCount, guildInfo.maxMemberCount);
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString((GuildInfoModel.GuildAcceptType)guildInfo.acceptType);
		if(isShowPoint)
		{
			m_BpBg.SetActive(true);
			// "#,0" gives whole numbers with the culture's group separator, for example 1234567
			// becomes "1,234,567" with a comma separator.
			m_BpLabel.text = guildInfo.currentRankingPoint.ToString("#,0");
		}
		else
		{
			m_BpBg.SetActive(false);
		}
		m_MinRankLabel.text = guildInfo.minRank.ToString();
		// The active marker is touched only when both widgets are assigned. It is shown only when
		// isActive equals 1.
		if(m_ActiveImage != null && m_ActiveLabel != null)
		{
			if(guildInfo.isActive == 1)
			{
				m_ActiveImage.gameObject.SetActive(true);
				m_ActiveLabel.gameObject.SetActive(true);
			}
			else
			{
				m_ActiveImage.gameObject.SetActive(false);
				m_ActiveLabel.gameObject.SetActive(false);
			}
		}


		// ギルドマスター情報
		m_MasterNameLabel.text = guildInfo.masterUser.userInfo.name;
		m_MasterRankLabel.text = guildInfo.masterUser.userStatus.level.ToString();
		m_MasterCommentLabel.text = guildInfo.masterUser.userInfo.comment;
		m_MasterDateLabel.text = guildInfo.masterUser.userInfo.lastLogin;

		// The no-user placeholder is hidden because every call builds a master unit icon.
		m_ObjIconNoUser.SetActive(false);
		// A unit icon is instantiated on every call, and the previous call's icon is destroyed.
		if(m_UnitListItem != null)
		{
			Destroy(m_UnitListItem.gameObject);
		}
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = m_UnitIconParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_UnitListItem = obj.GetComponent<UI_UnitListItem>();
		m_UnitListItem.Open(guildInfo.masterUser.Unit, UI_UnitListItem.ParamShowType.None);
		m_UnitListItem.m_OnClick = OnShowDetail;

		// 通常表示
		SwitchDisplayedInfo(DisplayType.GUILD);
	}

	// ユニット情報表示
	public void OnShowDetail(UI_UnitListItem item)
	{
		// マスター情報クリックではダイアログを表示しない
	}

	public void SwitchDisplayedInfo(DisplayType displayType)
	{
		// Both panels are hidden first so exactly one ends up visible. Unknown values fall back to
		// the guild panel.
		m_GuildInfoBg.SetActive(false);
		m_GuildMasterInfoBg.SetActive(false);
		switch(displayType)
		{
		case DisplayType.GUILD:
			m_GuildInfoBg.SetActive(true);
			break;
		case DisplayType.GUILD_MASTER:
			m_GuildMasterInfoBg.SetActive(true);
			break;
		default:
			m_GuildInfoBg.SetActive(true);
			break;
		}
	}

	private void OnButton (GameObject buttonObj)
	{
		// Every tap reaches m_OnButton when it is set, whatever the button's name.
		switch(buttonObj.name)
		{
			case "Button BG":
				break;
		}
		if(m_OnButton != null)
		{
			m_OnButton(this);
		}
	}
}

/*
 * Hosts the guild screen with three tabs: the player's own guild, the ranking and the search. The
 * first time a tab is chosen, it creates its panel prefab under its background object and caches
 * the component; every later switch reopens that panel. Open stores the guild data and object
 * shared by all panels and always starts on the own-guild tab. Close destroys this object together
 * with the panels parented beneath it.
 */
using System;

public class UI_MyGuild : UnityEngine.MonoBehaviour
{
	private enum TabType
	{
		/// <summary>
		/// None is the value Open resets to, so the first ChangeTab call never hits the same-tab
		/// early return.
		/// </summary>
		None = -1,
		MyGuild,
		Ranking,
		Search,
	}

	#region SerializeField

	[UnityEngine.SerializeField]
	private UISprite									m_TabMyGuildButton;

	[UnityEngine.SerializeField]
	private UISprite									m_TabRankingButton;

	[UnityEngine.SerializeField]
	private UISprite									m_TabSearchButton;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject						m_MyGuildBg;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject						m_RankingBg;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject						m_SearchBg;

	#endregion

	#region プライベート変数

	private UnityEngine.GameObject						m_GuildObj;

	// ギルド情報画面
	private UI_GuildShowInfo							m_GuildShowInfo;

	// ギルド検索画面
	private UI_GuildSearch								m_GuildSearch;

	// ギルドランキング
	private UI_GuildRanking								m_GuildRanking;

	// 現在のタブ
	private TabType										m_TabType;

	// ギルド情報
	private GuildShowMyGuildModel.Param					m_MyGuildShowInfo;

	#endregion

	#region パブリック変数

	// ギルドのデータ取得時に呼ばれるコールバック
	public System.Action<bool> m_OnClose;

	#endregion

	#region コールバック

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
	}
	/// <summary>
	/// Drops references only; the panels are destroyed with this object because they are its
	/// children.
	/// </summary>
	private void OnDestroy()
	{
		m_GuildObj = null;
		m_GuildShowInfo = null;
		m_GuildSearch = null;
		m_GuildRanking = null;
		m_OnClose = null;
		m_MyGuildShowInfo = null;
	}

	/// <summary>
	/// リストのギルドを選択した時
	/// </summary>
	private void OnSelectItem(UI_GuildListItem item)
	{
	}

	#endregion

	#region パブリック関数

	/// <summary>
	/// 開く処理
	/// </summary>
	public void Open(
		GuildShowMyGuildModel.Param myGuildShowInfo
		, UnityEngine.GameObject guildObj
	)
	{
		// Resetting to None makes the own-guild tab reopen and refresh even if it was the current
		// tab before.
		m_TabType = TabType.None;
		m_MyGuildShowInfo = myGuildShowInfo;
		m_GuildObj = guildObj;

		// とりあえずギルド情報へ
		ChangeTab(TabType.MyGuild);
	}

	/// <summary>
	/// 閉じる処理
	/// </summary>
	public void Close()
	{
		UnityEngine.Object.DestroyImmediate(this.gameObject);
	}

	/// <summary>
	/// タブの切り替え
	/// </summary>
	private void ChangeTab(TabType tabType)
	{
		// Pressing the active tab again does nothing, so no panel is reopened or re-requested.
		if (m_TabType == tabType)
		{
			return;
		}

		m_TabType = tabType;
		// All tabs are switched off first, so exactly one tab sprite and one background are on
		// afterwards.
		m_TabMyGuildButton.spriteName = "tab_off";
		m_TabRankingButton.spriteName = "tab_off";
		m_TabSearchButton.spriteName = "tab_off";
		m_MyGuildBg.SetActive(false);
		m_RankingBg.SetActive(false);
		m_SearchBg.SetActive(false);

		switch (tabType)
		{
			case TabType.MyGuild:
				{
					m_TabMyGuildButton.spriteName = "tab_on";
					m_MyGuildBg.gameObject.SetActive(true);
					if (m_GuildShowInfo == null)
					{
						UnityEngine.GameObject guildInfoPrefab = UnityEngine.Resources.Load("UI/Prefabs/UI_GuildShowInfo") as UnityEngine.GameObject;
						var guildInfoObj = UnityEngine.Object.Instantiate(guildInfoPrefab) as UnityEngine.GameObject;
						guildInfoObj.transform.parent = m_MyGuildBg.transform;
						guildInfoObj.transform.localScale = UnityEngine.Vector3.one;
						guildInfoObj.transform.localPosition = UnityEngine.Vector3.zero;
						m_GuildShowInfo = guildInfoObj.GetComponent<UI_GuildShowInfo>();
						// m_OnClose is copied once, when the panel is created. It must be assigned
						// before the tab is first opened, because a later assignment does not
						// reach an existing panel.
						m_GuildShowInfo.m_OnClose = m_OnClose;
					}

					// Needs the data passed to Open, with myUserGuild set; the stored role is cast
					// to the guild role enum.
					var userRole = (UserGuildInfoModel.UserGuildRole)m_MyGuildShowInfo.myUserGuild.guildInfo.role;
					m_GuildShowInfo.Open(
						UI_GuildShowInfo.ViewMode.Edit,
						m_GuildObj,
						m_MyGuildShowInfo.guildInfo.baseInfo,
						false,
						userRole);
				}
				break;

			case TabType.Ranking:
				{
					m_TabRankingButton.spriteName = "tab_on";
					m_RankingBg.gameObject.SetActive(true);
					if (m_GuildRanking == null)
					{
						UnityEngine.GameObject guildRankingPrefab = UnityEngine.Resources.Load("UI/Prefabs/UI_GuildRanking") as UnityEngine.GameObject;
						var guildRankingObj = UnityEngine.Object.Instantiate(guildRankingPrefab) as UnityEngine.GameObject;
						guildRankingObj.transform.parent = m_RankingBg.transform;
						guildRankingObj.transform.localScale = UnityEngine.Vector3.one;
						guildRankingObj.transform.localPosition = UnityEngine.Vector3.zero;
						m_GuildRanking = guildRankingObj.GetComponent<UI_GuildRanking>();
						m_GuildRanking.m_OnClose = m_OnClose;
					}

					m_GuildRanking.Open(false, m_GuildObj);
					// Every switch to this tab requests the ranking list again; the completion
					// callback does nothing.
					m_GuildRanking.RequestRankingList(() =>
					{
					});
				}
				break;

			case TabType.Search:
				{
					m_TabSearchButton.spriteName = "tab_on";
					m_SearchBg.gameObject.SetActive(true);
					if (m_GuildSearch == null)
					{
						UnityEngine.GameObject guildSearchPrefab = UnityEngine.Resources.Load("UI/Prefabs/UI_GuildSearch") as UnityEngine.GameObject;
						var guildSearchObj = UnityEngine.Object.Instantiate(guildSearchPrefab) as UnityEngine.GameObject;
						guildSearchObj.transform.parent = m_SearchBg.transform;
						guildSearchObj.transform.localScale = UnityEngine.Vector3.one;
						guildSearchObj.transform.localPosition = UnityEngine.Vector3.zero;
						m_GuildSearch = guildSearchObj.GetComponent<UI_GuildSearch>();
						m_GuildSearch.m_OnClose = m_OnClose;
					}

					m_GuildSearch.Open(false, m_GuildObj);
					// The search panel is opened with false as its first argument, and a fresh
					// search is requested on every switch.
					m_GuildSearch.RequestSearchGuild(false, () =>
					{
					});
				}
				break;
		}
	}

	#endregion
	/// <summary>
	/// タブボタン押した時の処理
	/// </summary>
    #region ボタン
    private void OnClickTabMyGuildButton(UnityEngine.GameObject buttonObj)
	{
		ChangeTab(TabType.MyGuild);
	}

	private void OnClickTabRankingButton(UnityEngine.GameObject buttonObj)
	{
		ChangeTab(TabType.Ranking);
	}

	private void OnClickTabSearchButton(UnityEngine.GameObject buttonObj)
	{
		ChangeTab(TabType.Search);
	}
	#endregion
}

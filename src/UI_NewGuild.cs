/*
 * Hosts the guild screen for a player without a guild, with a join tab and a create tab. The join
 * tab creates the guild search panel under its background once and reuses it; the create tab uses
 * a create panel that is already in the scene. Open stores the guild data and object and always
 * starts on the join tab. Close destroys this object.
 */
using System;
using System.Linq;

public class UI_NewGuild : UnityEngine.MonoBehaviour
{
	private enum TabType
	{
		/// <summary>
		/// Open resets to this value, so the first switch to Join is never skipped.
		/// </summary>
		None = -1,
		Join,
		Create,
	}

	#region SerializeField

	[UnityEngine.SerializeField]
	private UISprite									m_TabJoinButton;

	[UnityEngine.SerializeField]
	private UISprite									m_TabCreateButton;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject						m_JoinBg;

	[UnityEngine.SerializeField]
	private UI_GuildCreate								m_CreateBg;

	#endregion

	#region プライベート変数

	private UnityEngine.GameObject						m_GuildObj;

	// ギルド検索画面
	private UI_GuildSearch								m_GuildSearch;

	// ギルド情報
	private GuildShowMyGuildModel.Param					m_MyGuildShowInfo;

	// 現在のタブ
	private TabType										m_TabType;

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
	private void OnDestroy()
	{
		m_GuildObj = null;
		m_GuildSearch = null;
		m_MyGuildShowInfo = null;
		m_OnClose = null;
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
		m_TabType = TabType.None;
		m_MyGuildShowInfo = myGuildShowInfo;
		m_GuildObj = guildObj;

		// とりあえずギルド参加へ
		ChangeTab(TabType.Join);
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
		// Pressing the active tab again does nothing.
		if (m_TabType == tabType)
		{
			return;
		}

		m_TabType = tabType;
		m_TabJoinButton.spriteName = "tab_off";
		m_TabCreateButton.spriteName = "tab_off";
		// Both tabs are hidden first, so exactly one panel is visible afterwards.
		m_JoinBg.gameObject.SetActive(false);
		m_CreateBg.gameObject.SetActive(false);

		switch (tabType)
		{
			case TabType.Join:
				{
					m_TabJoinButton.spriteName = "tab_on";
					m_JoinBg.gameObject.SetActive(true);
					if (m_GuildSearch == null)
					{
						UnityEngine.GameObject guildSearchPrefab = UnityEngine.Resources.Load("UI/Prefabs/UI_GuildSearch") as UnityEngine.GameObject;
						var guildSearchObj = UnityEngine.Object.Instantiate(guildSearchPrefab) as UnityEngine.GameObject;
						guildSearchObj.transform.parent = m_JoinBg.transform;
						guildSearchObj.transform.localScale = UnityEngine.Vector3.one;
						guildSearchObj.transform.localPosition = UnityEngine.Vector3.zero;
						m_GuildSearch = guildSearchObj.GetComponent<UI_GuildSearch>();
						// Copied once, when the panel is created, so m_OnClose must be set before
						// the join tab first opens.
						m_GuildSearch.m_OnClose = m_OnClose;
					}

					// Opened with true here, whereas the own-guild screen passes false; a new
					// search is requested on every switch.
					m_GuildSearch.Open(true, m_GuildObj);
					m_GuildSearch.RequestSearchGuild(false, () =>
					{
					});
				}
				break;

			case TabType.Create:
				m_TabCreateButton.spriteName = "tab_on";
				m_CreateBg.gameObject.SetActive(true);
				// The create panel receives the guild data each time the tab is chosen.
				m_CreateBg.Open(m_MyGuildShowInfo);
				break;
		}
	}

	#endregion
	/// <summary>
	/// タブボタン押した時の処理
	/// </summary>
    #region ボタン
    private void OnClickTabJoinButton(UnityEngine.GameObject buttonObj)
	{
		ChangeTab(TabType.Join);
	}

	private void OnClickTabCreateButton(UnityEngine.GameObject buttonObj)
	{
		ChangeTab(TabType.Create);
	}
	#endregion
}

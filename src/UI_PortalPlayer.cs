/*
 * Shows one player slot in one of two styles, each backed by its own child object. Join displays a
 * player item filled from a ClientInfo; PublicSlot displays an empty recruiting slot. Setup tears
 * down the previous style's object only when the style changes, then shows the requested one. Open
 * hides both objects, and Close, which also runs on destroy, closes and hides both.
 */
using UnityEngine;

public class UI_PortalPlayer : MonoBehaviour
{
	public enum Style
	{
		PublicSlot,		// 募集枠
		Join,			// 募集中
	}

	[SerializeField]
	private UI_PortalLobbyPlayerItem joinObject;
	[SerializeField]
	private UI_PortalLobbySlotItem waitObject;

	private CoopManager.ClientInfo clientInfo = null;

	/// <summary>
	/// Starts as PublicSlot, the enum's first value, so a first Setup with PublicSlot skips the
	/// cleanup.
	/// </summary>
	public Style StyleType { get; private set; }

	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
		CreateListItem();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		DestroyListItem();
	}

	/// <summary>
	/// 破棄タイミング
	/// </summary>
	private void OnDestroy()
	{
		Close();
	}

	private void CreateListItem()
	{
		// Both objects start hidden; only SetupViewMode shows one.
		waitObject.gameObject.SetActive(false);
		joinObject.gameObject.SetActive(false);
	}

	private void DestroyListItem()
	{
		waitObject.Close();
		joinObject.Close();
		waitObject.gameObject.SetActive(false);
		joinObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// 表示スタイルを指定。
	/// </summary>
	/// <param name="style"></param>
	/// <param name="info"></param>
	public void Setup(Style style, CoopManager.ClientInfo info = null)
	{
		// 違うスタイルが指定されたら掃除
		if(style != this.StyleType){
			CloseViewMode();
		}
		SetupViewMode(style, info);
		this.StyleType = style;
	}
	/// <summary>
	/// 表示スタイルのセットアップ
	/// </summary>
	/// <param name="style"></param>
	/// <param name="info"></param>
	private void SetupViewMode(Style style, CoopManager.ClientInfo info = null)
	{
		switch(style)
		{
		case Style.Join:		// 参加
			// With no info, Join shows nothing, but Setup still records StyleType as Join.
			if(info == null) return;
			clientInfo = info;
			joinObject.gameObject.SetActive(true);
			joinObject.Setup(clientInfo);
			break;
		case Style.PublicSlot:	// 募集中を表示
			// The recruiting slot carries no player, so the previous client info is dropped.
			clientInfo = null;
			waitObject.gameObject.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// 表示スタイルのお掃除
	/// </summary>
	private void CloseViewMode()
	{
		switch(StyleType)
		{
		case Style.Join:		// 参加
			joinObject.Close();
			joinObject.gameObject.SetActive(false);
			break;
		case Style.PublicSlot:	// 募集中を表示
			waitObject.Close();
			waitObject.gameObject.SetActive(false);
			break;
		}
	}
}

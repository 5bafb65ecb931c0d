/*
 * Shows the rooms that mutually followed players are hosting, as fetched from the server, plus a
 * text shown when there are none. Open and the reload button both go through CreateList.
 * CreateList starts a local countdown, sends the request and hands the result to the list menu.
 * While the countdown runs, Update keeps the reload button disabled. The countdown length is then
 * replaced by the server's refreshTime. Cancel closes everything and plays the counter animation,
 * then returns to the coop top screen.
 */
using UnityEngine;

/// <summary>
/// フレンド参戦ルーム一覧メニュー
/// </summary>
public class UI_PortalMutualFollowerRoomMenu : MonoBehaviour
{
	[SerializeField]
	private UI_PortalMutualFollowerRoomListMenu MutualFollowerRoomListMenu;
	[SerializeField]
	private UILabel m_roomIsNothingTxt;
	[SerializeField]
	private UIButton m_reloadButton;
	/// <summary>
	/// Seconds left before reload is allowed again; Update lowers it by DeltaTime3D each frame. For
	/// example, with the 1.0 interval, the button is re-enabled about one second after CreateList.
	/// </summary>
	float m_reloadTime;
	float RELOAD_INTERVAL_TIME = 1.0f;	// ローカル待機時間
	public UI_Portal Owner { get; set; }

	public void Awake()
	{
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		// Both isEnabled and the collider are switched, so the button neither looks active nor
		// takes touches until the countdown reaches zero or below.
		m_reloadTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if(m_reloadTime <= 0.0f){
			m_reloadButton.isEnabled = true;
			m_reloadButton.collider.enabled = true;
		}else{
			m_reloadButton.isEnabled = false;
			m_reloadButton.collider.enabled = false;
		}
	}

	/// <summary>
	/// メニューを開きます
	/// </summary>
	public void Open()
	{
		// Close hides the reload button along with the list, so it is shown again here before the
		// request.
		Close();
		if(m_reloadButton != null)
			m_reloadButton.gameObject.SetActive(true);
		CreateList();
	}

	/// <summary>
	/// メニューを閉じます
	/// </summary>
	public void Close(bool isCloseTitle = true)
	{
		if(null != MutualFollowerRoomListMenu)
		{
			MutualFollowerRoomListMenu.Close(isCloseTitle);
		}
		if(m_roomIsNothingTxt != null)
			m_roomIsNothingTxt.gameObject.SetActive(false);
		if(m_reloadButton != null)
			m_reloadButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// キャンセルボタンを押した
	/// </summary>
	private void OnButtonCancel()
	{
		Owner.CloseButtonNews();
		UI_PortalCounter.Anim animType = UI_PortalCounter.Anim.Normal_Out;
		// An event mission with no normal mission selected means an event map, which uses a
		// different exit animation.
		if(Owner.SelectEventMission != null && Owner.SelectMission == null)
		{
			animType = UI_PortalCounter.Anim.Take_0012;//イベントマップの場合は特殊な戻りをします
		}
		Close();
		// The menu is closed before the animation starts, and the coop top screen is entered only
		// from the completion callback.
		Owner.PortalCount.Play(animType, Owner.OnFadeOutBlackBG, 
			() => {
				Owner.OnSelectCoopTop();
			});
	}
	void OnButtonReload()
	{
		// Passes false for isCloseTitle to the list menu, unlike Open, which uses the default
		// true.
		Close(false);
		if(m_reloadButton != null)
			m_reloadButton.gameObject.SetActive(true);
		CreateList();
	}
	/// <summary>
	/// サーバから現在のフレンド参戦一覧情報を取得して一覧に渡します
	/// </summary>
	public void CreateList()
	{
		// The countdown restarts before the request, so the button also stays disabled while
		// waiting for the reply.
		m_reloadTime = RELOAD_INTERVAL_TIME;
		// FrontalCollider is set for the duration of the request and cleared first thing in the
		// callback, on both the error and success paths.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			RequestMutualFollowerRoomList((ret) => {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if(ret.Error != App.Network.Error.None){
					                // Yes reruns the whole CreateList, which resets the timer and
					                // sets the collider again; any other answer leaves for the
					                // Fatal out-game scene. The return keeps the list from being
					                // updated with failed data.
					                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,ret.Error,(sel)=>{
					if(sel == Dialog.Result.Yes){
						CreateList();
					}else{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
					});
					return;
				}
				// ドロー時間の値を保存しておく
				this.RELOAD_INTERVAL_TIME = ret.result.refreshTime;

				// 取得結果が０件の場合『現在ルーム作成中のユーザーはいません』を表示する
				if(ret.result.lobbies.Count == 0) {
					m_roomIsNothingTxt.gameObject.SetActive(true);
				}
				else {
					m_roomIsNothingTxt.gameObject.SetActive(false);
				}

				// The list menu needs its data and both owners assigned before Open builds its
				// items.
				MutualFollowerRoomListMenu.LobbiesInfo = ret.result.lobbies;
				MutualFollowerRoomListMenu.HelpersInfo = ret.result.friends;
				MutualFollowerRoomListMenu.Portal = Owner;
				MutualFollowerRoomListMenu.Owner = this.gameObject;

				MutualFollowerRoomListMenu.Open();
			});
		return;
	}
	/// <summary>
	/// 相互フォローの部屋一覧を取得
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	private void RequestMutualFollowerRoomList(System.Action<MutualFollowerRoomListModel> onComplete) {
		Singleton<NetworkManager>.I.Request<MutualFollowerRoomListModel>(MutualFollowerRoomListModel.URL, onComplete);
	}
}

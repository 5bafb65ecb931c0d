/*
 * Lets the player pick random matching or follow matching. The choice is recorded in retType and
 * passed to the callback given to Open when the dialog closes. A toggle flips the global
 * isAlwaysRandomMatching setting; while that setting is on, the follow matching button is
 * disabled.
 */
using System;

using UnityEngine;

/// <summary>
/// オンラインダイアログ
/// </summary>
public class UI_PortalOpenOnlineDialog : MonoBehaviour
{
	[SerializeField]
	private UIButton randomOnlineMatchingButton;	// ランダムマッチング
	[SerializeField]
	private UIButton mutualFollowMatchingButton;	// マイおともフレンド
    [SerializeField]
    private UI_Toggle toggleAlwaysOnline;       // オンラインに出しっぱなしにする

	/// <summary>
	/// Holds the last choice; Open does not reset it, and every button path sets it before calling
	/// Close.
	/// </summary>
	private UI_PortalRoomMenu.OpenSlotType retType;	// 戻り値

	private Action<UI_PortalRoomMenu.OpenSlotType> onCallback;

	public void Open(Action<UI_PortalRoomMenu.OpenSlotType> callback)
	{
		// フレンド募集開放チェック
		if( !Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching ){
			// The collider and isEnabled are switched together so the disabled button neither
			// looks pressable nor takes touches.
			this.mutualFollowMatchingButton.collider.enabled = true;
			this.mutualFollowMatchingButton.isEnabled = true;
		}else{
			this.mutualFollowMatchingButton.collider.enabled = false;
			this.mutualFollowMatchingButton.isEnabled = false;
		}

        // マッチング設定
        this.toggleAlwaysOnline.SetValid(Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching);

		onCallback = callback;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		if(onCallback != null){
			// The callback is kept after closing, so every later Close reports again to the same
			// callback.
			onCallback(retType);
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		// Buttons are matched by GameObject name, so the scene objects must carry exactly these
		// names; unmatched names do nothing.
		switch(buttonObj.name){
		case "RandomMatching":
			this.retType = UI_PortalRoomMenu.OpenSlotType.RANDOM;	// ランダムマッチング
			Close();
			break;

		case "FollowRandomMatching":
			this.retType = UI_PortalRoomMenu.OpenSlotType.FOLLOW;	// フォローランダムマッチング
			Close();			
			break;

		case "CloseButton":
			this.retType = UI_PortalRoomMenu.OpenSlotType.NONE;		// ダイアログを閉じただけ
			Close();
			break;

        case "ToggleButton":
            // The dialog stays open on toggle. The follow button and the toggle are refreshed at
            // once so they match what Open would set for the new value.
            Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching = !Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching;

			this.mutualFollowMatchingButton.collider.enabled = !Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching;
			this.mutualFollowMatchingButton.isEnabled = !Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching;

            this.toggleAlwaysOnline.SetValid( Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching );
            break;
		}
	}
}

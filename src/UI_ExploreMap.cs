/*
 * Runs the start of an expedition quest. Open places the quest-mode deck panel, hidden, and starts
 * OpenImp, which plays the logo sound and animation, opens the confirm dialog, then shows the deck
 * panel. Confirming builds a quest generation request. RequestQuestGenerate then blocks input,
 * checks the startup downloads and sends the request. It either fills GlobalDataManager and enters
 * the in-game scene, or shows an error dialog that leads to another scene, a retry or unblocking.
 * Declining asks whether to leave: yes calls the cancel callback with the deck number, and no
 * reopens the confirm dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ExploreMap : MonoBehaviour {
	
	[SerializeField]
	private UI_ExploreDialog m_Dialog;
	
	[SerializeField]
	private GameObject m_MapObj;
	
	private UI_ExploreDeckListItem m_UI_ExploreDeckListItem;
	
	private System.Action<int> m_OnCancel;
	private System.Action m_OnBack;
	/// <summary>
	/// Replaced by Open; the default instance only keeps the field non-null until then.
	/// </summary>
	private UserExploreModel.Param m_UserExplore	= new UserExploreModel.Param();
	
	private GameObject m_GetLogoObj;
	
	/// <summary>
	/// Shared logo scale; UI_ExploreDeckListItem restores the logo to this size after shrinking it.
	/// </summary>
	public static readonly Vector3 LOGO_SIZE = new Vector3(600f, 600f, 600f);
	
	public void Open( UserExploreModel.Param userExplore, Action<int> onCancelQuest, System.Action onBack ) {
		
		m_UserExplore = userExplore;
		this.m_OnCancel		= onCancelQuest;
		
		// ユーザーのデッキ情報を描画する
		GameObject ExploreDeckListItemObj = GameObject.Instantiate( Resources.Load("UI/Prefabs/Explore/UI_ExploreDeckListItemQuest") ) as GameObject;
		ExploreDeckListItemObj.transform.parent = this.transform;
		ExploreDeckListItemObj.transform.localScale = Vector3.one;
		// Reparenting keeps the world transform, so scale and position are reset. The panel stays
		// hidden until the logo animation ends.
		ExploreDeckListItemObj.transform.localPosition = Vector3.up * -420;
		m_UI_ExploreDeckListItem = ExploreDeckListItemObj.GetComponent<UI_ExploreDeckListItem>();
		m_UI_ExploreDeckListItem.gameObject.SetActive(false);
		
		m_OnBack = onBack;

		// The handle is kept so stopOpenImp can halt the sequence, as OnDestroy does.
		openCoroutine = StartCoroutine(OpenImp());
	}
	
	Coroutine openCoroutine;
	public void stopOpenImp(){
		if (openCoroutine != null) {
			base.StopCoroutine(openCoroutine);
		}
	}
	private IEnumerator OpenImp() {
		
		// logo_exploreの表示
		Singleton<SoundManager>.I.PlaySE(SoundManager.SE.explore_logo_monster.ToString());
		m_GetLogoObj = GameObject.Instantiate( Resources.Load("Logo/Prefabs/logo_explore_Monster") ) as GameObject;
		m_GetLogoObj.transform.parent = m_MapObj.transform;
		m_GetLogoObj.transform.localPosition =  new Vector3(0f,350f,0f);
		m_GetLogoObj.transform.localScale = LOGO_SIZE;
		// Hands the logo to the deck panel so that opening a unit detail can hide it.
		m_UI_ExploreDeckListItem.LogoObj = m_GetLogoObj;
		
		// ロゴアニメーション待ち
		var anim = m_GetLogoObj.GetComponent<Animation>();
		// Polls once per frame until the logo's Animation stops; the logo prefab is expected to
		// carry an Animation component.
		while(anim.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// The dialog opens without waiting for an answer, so the deck panel appears beneath it on
		// the same frame.
		DialogChallenge();
		
		m_UI_ExploreDeckListItem.gameObject.SetActive(true);
		m_UI_ExploreDeckListItem.Open( m_UserExplore, UI_ExploreDeckListItem.ShowMode.Quest );
	}
	
	/// チャレンジ確認ダイアログ表示.
	private void DialogChallenge() {
		Action<Dialog.Result> onResult = delegate (Dialog.Result sel) {
			if (sel == Dialog.Result.Yes) {
				// Switches the network manager out of online mode before the request; the fid,
				// fcid, fwid and hard fields are sent as 0.
				Singleton<NetworkManager>.I.m_IsOnlineMode = false;
				
				QuestGenerateModel.RequestSendForm sendParam	= new QuestGenerateModel.RequestSendForm();
				sendParam.qt	= QuestGenerateModel.CreateQuestToken();
				sendParam.qid	= m_UserExplore.questId;
				sendParam.did	= m_UserExplore.deckNo;
				sendParam.fid	= 0;
				sendParam.fcid	= 0;
				sendParam.fwid	= 0;
				sendParam.hard	= 0;
				this.RequestQuestGenerate(sendParam);
			}
			else if (sel == Dialog.Result.No) {
				this.DialogMapConfirm();
			}
		};
		
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_QUEST_CONFIRM);
		// The dialog's background collider is hidden while this prompt is up, and pressing a
		// dialog button shows it again.
		m_Dialog.hideBGColliderDialog();
		m_Dialog.Open(Dialog.Type.YesNo, message, onResult);
	}
	
	/// マップ情報から戻るか確認するダイアログ表示.
	private void DialogMapConfirm() {
		string message	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.EXPLORE_QUEST_CANCEL_CONFIRM);
		// No here returns to the challenge prompt, so the two prompts alternate until one is
		// answered Yes.
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, message, delegate( Dialog.Result sel ) {
			if (sel == Dialog.Result.Yes) {
				QuestCancel();
			}
			else if (sel == Dialog.Result.No) {
				this.DialogChallenge();
			}
		});
	}
	
	private void QuestCancel() {
		// 受注タブに戻る
		m_OnCancel(m_UserExplore.deckNo);
	}
	
	// クエスト生成要求.
	private void RequestQuestGenerate( QuestGenerateModel.RequestSendForm sendParam ) {
		// ボタン押下制御.
		Singleton<UIManager>.I.CommonUI.FrontalCollider	= true;
		
		// スタートアップデータダウンロードチェック.
		this.RequestCheckStartupData(delegate (bool isValid) {
			// サーバー問題発生により次シーン不可状態のためここで停止.
			if (isValid == false) {
				return;
			}
			
			// 必要なデータダウンロードの状態チェックが通ったらゲーム側通信.
			string message	= string.Empty;
			// Runs only after the startup download check reports valid; the response handler then
			// switches on ret.Error.
			Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, sendParam,
			                                                                                            delegate (QuestGenerateModel ret) {
				switch (ret.Error) {
					// エリア未解放またはサーバー処理エラー.
				case App.Network.Error.ERR_QUEST_NOT_OPEN:
					// 通信エラーを検出.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, delegate( Dialog.Result sel ) {
						if (Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent) {
							// イベントの場合は即イベントエリアに戻す.
							Singleton<GlobalDataManager>.I.SetCurrentAreaFromPost();
						}
						
						// エリアへ移動.
						SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
					});
					break;
					
					// ロスト可能上限到達
				case App.Network.Error.ERR_QUEST_COST_OVER:
					message	= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message, delegate( Dialog.Result sel ) {
						// 街へ移動.
						SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
					});
					break;
					
					// 剣所持上限オーバー.
				case App.Network.Error.ERR_QUEST_WEAPON_OVER:
					message	= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message, delegate( Dialog.Result sel ) {
						// 街へ移動.
						SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
					});
					break;
					
					// アクセサリ所持上限オーバー.
				case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
					message	= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_ACCESSORY_OVER);
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message, delegate( Dialog.Result sel ) {
						// 街へ移動.
						SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
					});
					break;
					
					// クエスト構成制限違反.
				case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE: {
					// Uses the restriction text of this expedition's quest when there is one, otherwise
					// the generic message.
					QuestModel.Param questInfo = m_UserExplore.questInfo;
					if (questInfo != null && questInfo.restrict != null && !string.IsNullOrEmpty(questInfo.restrict.text)) {
						message	= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT), questInfo.restrict.text);
					}
					else {
						message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
					}
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, message, delegate( Dialog.Result sel ) {
						if (sel == Dialog.Result.Yes) {
							// 街へ移動.
							SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
						}
						else {
							// ボタン押下制御解除.
							Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;
						}
					});
					break;
				}
					
					// 正常
				case App.Network.Error.Nothing:
					// ボタン押下制御解除.
					Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;
					
					// Global state is filled before ChangeScene, so the in-game scene starts from
					// this expedition's quest, location, generated quest and deck. The event
					// resume flags are cleared and the helper info is set to null.
					Singleton<GlobalDataManager>.I.m_CurrentQuest			= m_UserExplore.questInfo;
					Singleton<GlobalDataManager>.I.m_CurrentLocation		= m_UserExplore.locInfo;
					Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest	= ret.result;
					Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent	= false;
					Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume	= false;
					Singleton<GlobalDataManager>.I.m_ExploreDeckForQuest = m_UserExplore.deck;
					Singleton<GlobalDataManager>.I.RefreshExploreDeck();
					Singleton<GlobalDataManager>.I.isExploreQuest = true;
					Singleton<GlobalDataManager>.I.m_HelperInfo				= null;
					
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart);
					Singleton<SoundManager>.I.StopBGM(0.0f);		// フィールド音は使わず.
					
					// クリアフラグリセット.
					Singleton<CoopManager>.I.Clear();
					
					// インゲームに移動する.
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame);
					break;
					
					// タイムアウト、エラー発生
				default:
					// ミッション情報を取得できなかった場合はエラーにする.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate( Dialog.Result sel ) {
						// Yes resends the same send form, quest token included. No unblocks input
						// and goes to the fatal scene.
						if (sel == Dialog.Result.Yes) {
							// インゲーム通信のリトライ
							this.RequestQuestGenerate(sendParam);
						}
						else {
							// ボタン押下制御解除.
							Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;
							
							// サーバー問題ガード画面への移動.
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}, string.Empty);
			});
	}
	
	// スタートアップデータダウンロードチェック.
	private void RequestCheckStartupData(System.Action<bool> onComplete) {
		// 必要なデータのダウンロード状態取得.
		StartCoroutine(Singleton<OutGameManager>.I.CheckVersionStartupDownloadBundles(this, delegate (bool r) {
			// Forwards the result of the OutGameManager download check, which runs as a coroutine
			// on this component.
			onComplete(r);
		}));
	}
	
	public void OnButton( GameObject obj ) {
		string name = obj.name;
		
		// Buttons are told apart by GameObject name, and names other than ButtonBack are ignored.
		switch( name ) {
		case "ButtonBack" :		// 戻る
			m_OnBack();
			break;
		}
	}
	/// Destroy時の処理.
	private void OnDestroy() {
		// Stops the open sequence if it started, then destroys the logo created in OpenImp.
		stopOpenImp();
		if (m_GetLogoObj != null) {
			GameObject.Destroy(m_GetLogoObj.gameObject);
		}
	}
}

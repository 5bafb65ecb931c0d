/*
 * Runs the startup loading screen, from first registration to the first out-game scene. On open it
 * turns off the sleep timeout and shows the waiting and hint-lock UI. If there is no account
 * token, it first registers the user and saves the returned token and player data. A chunked bulk
 * download runs only when the player status asks for it and the tutorial is in the quest dream,
 * with tutorial step logs 1 and 2 sent around it. Every path then sends step log 3, loads the
 * bundles named in the startup list, and picks the next scene. Update rotates tips while the bulk
 * download shows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UI_StartupDownload : UIController
{
	[SerializeField] private UILabel caption;
	[SerializeField] private UILabel nums;

	/// <summary>
	/// Starts true and is set true again before the common bundles load; Update does nothing while
	/// it is false.
	/// </summary>
	private bool flagRotateTips = true;
	/// <summary>
	/// True only once the tips images have been downloaded. It is passed to the tip rotation so it
	/// knows whether images are available.
	/// </summary>
	private bool flagImageTips;
	/// <summary>
	/// Tip index passed to the tip rotation. It grows by one per rotation and goes back to 0 once
	/// it passes 100000.
	/// </summary>
	private int rotateTipsId;
	/// <summary>
	/// DateTime ticks of the last tip shown. It starts at 0, so the first qualifying Update shows a
	/// tip at once.
	/// </summary>
	private long timerTips;
	private UI_BulkDownloadInfo bulkdownloadInfoObj;
	/// <summary>
	/// Set by the skip button. Each bulk-download batch checks it both before it starts and after
	/// it finishes.
	/// </summary>
	private bool flagSkipBulkDownload;

	/// <summary>
	/// Reset to false before registration and set true only on the success branch. This gates the
	/// download in Open.
	/// </summary>
	private bool registSuccess;


	/// <summary>
	/// Turns the sleep timeout back on with 30f, undoing the disable done in Open. Both
	/// scene-change helpers call it before leaving.
	/// </summary>
	private void ValidateSleepMode(){
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30f);
	}
	
	private void ChangeOutGameScene(OutGameManager.Scene scene){
		Singleton<UIManager>.I.CommonUI.ShowHintLock = false;
		ValidateSleepMode();
		Singleton<OutGameManager>.I.ChangeScene(scene, true);
	}
	
	private void ChangeFatal(){
		Singleton<UIManager>.I.CommonUI.ShowHintLock = false;
		ValidateSleepMode();
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
	}

	public override void Open(Action<bool> onComplete)
	{
		base.Open(onComplete);

		// Sleep stays off for the whole startup until ValidateSleepMode runs on a scene change.
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0f);
		Singleton<UIManager>.I.CommonUI.IsShowWaiting	= true;
		
		nums.gameObject.SetActive(false);
		caption.text = String.Empty;
		nums.text = String.Empty;
		
		Singleton<UIManager>.I.CommonUI.ShowHintLock = true;
		
		// A null or empty token means the user is not registered yet, so registration has to
		// finish before any download.
		if (String.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token)) {

			registSuccess = false;
			
			// The callback runs only on the success branch. On failure the dialog either retries
			// with this same callback or goes to Fatal.
			RequestRegisterUser(() => {

				if (registSuccess) {

					entryDownload();

				}
			});
		}
		else {
			entryDownload();
		}
	}

	private void RequestRegisterUser(Action onComplete)
	{
		var param = new UserRegisterSendParam();
		
		{
			var id = NetworkNative.getUniqueDeviceId();
			// A null device id is sent as an empty string rather than null.
			param.d = (id != null) ? id : String.Empty;
		}

		{
			var installReferrer = Native.GetInstallReferrer();
			// With no install referrer, the referrer fields of the send param are left at their
			// defaults.
			if (installReferrer != null) {
				param.fromCode = installReferrer.fromCode;
				param.fromParam = installReferrer.fromParam;
				param.fromAffiliate = installReferrer.fromAffiliate;
			}
		}
		
		param.languageId = Singleton<GlobalDataManager>.I.RegistPlayerLanguageId;
		param.region = Singleton<GlobalDataManager>.I.m_Account.region;


		Singleton<NetworkManager>.I.Request<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, param, (UserRegisterModel ret) => {

			var error = ret.Error;
			switch (error) {
				case App.Network.Error.None:
					// The token is taken from NetworkManager.m_TokenTemp, not from the response.
					// The account is saved before the cookie is set.
					Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
					Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;
					
					SaveData.SetData<GlobalDataManager.Account>(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
					SaveData.Save();
					
					Cookie.setCookieToken(Singleton<GlobalDataManager>.I.m_Account.token);

					Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
					Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
					Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
					Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
					Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
					Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;

					registSuccess = true;
					onComplete();
					break;

				// Any non-None error opens a Yes/No dialog. Yes sends the whole request again. No
				// goes to Fatal, after first resetting the stored region to 0 and saving it when
				// the region was rejected.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error,
						(sel) => {
							if (sel == Dialog.Result.Yes) {
								RequestRegisterUser(onComplete);
							}
							else {

								if (ret.Error == App.Network.Error.ERR_REGISTER_REGION_INVALID) {
									Singleton<GlobalDataManager>.I.m_Account.region = 0;
									SaveData.SetData<GlobalDataManager.Account>(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
									SaveData.Save();
								}

								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
					break;
			}
		}, String.Empty);

	}



	/// <summary>
	/// Bulk download needs both status.bulkdownload and IsQuestDream. This is the same pair of
	/// conditions Update checks for tip rotation.
	/// </summary>
	private void entryDownload()
	{

		if (Singleton<GlobalDataManager>.I.m_Player.status.bulkdownload)
		{
			if(Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestDream())
			{
				beforeBulkdownload();
			}
			else
			{
				loadCommonAssetBundles();
			}
		}
		else
		{
			loadCommonAssetBundles();
		}

	}

	/// <summary>
	/// Sends step log 1 and continues once the response arrives, without checking its result. The
	/// download is sized as opening files plus tips images. The info panel is parented to the
	/// system GUI camera at local y 250, and its skip button is wired up before the tips images
	/// start.
	/// </summary>
	private void beforeBulkdownload()
	{

		// ループログ送信（一括ダウンロード前）
		TutorialStepLogSendParam param = new TutorialStepLogSendParam();
		{
			param.step = 1;
		}
		
		Singleton<NetworkManager>.I.Request<TutorialStepLogSendParam, TutorialStepLogModel>(TutorialStepLogModel.URL, param, (TutorialStepLogModel ret) =>
		{

			Singleton<NetworkManager>.I.BulkDownloadPrepare(DownloadFileDefines.FilesOpenning.Length + DownloadFileDefines.FilesTipsImage.Length);
			
			bulkdownloadInfoObj = (UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_US/UI_BulkDownloadInfo"))as GameObject).GetComponent<UI_BulkDownloadInfo>();
			
			bulkdownloadInfoObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
			
			bulkdownloadInfoObj.transform.localScale = Vector3.one;
			bulkdownloadInfoObj.transform.localPosition = new Vector3(0.0f,250.0f,0.0f);
			
			bulkdownloadInfoObj.ActionOnSkipButton = this.OnClickSkipBulkDownload;
			
			loadBulkDownloadTipsImage();
			
		}, String.Empty);

	}
	
	
	/// <summary>
	/// The guard means CancelBulkDownload runs at most once, however often the button is pressed.
	/// </summary>
	private void OnClickSkipBulkDownload()
	{

		if(!flagSkipBulkDownload)
		{
			flagSkipBulkDownload = true;
			Singleton<NetworkManager>.I.CancelBulkDownload();
		}
	
	}
	
	private void loadBulkDownloadTipsImage()
	{
		
		flagImageTips = false;
		
		var paths = new List<string>();
		
		foreach (var path in DownloadFileDefines.FilesTipsImage) {
			paths.Add(path);
		}
		
		// With no tips images, flagImageTips stays false and the opening files start at offset 0.
		if (paths.Count == 0) {
			
			loadBulkdownloadBeforeCommons(0);
			
		} else {
			
			// The callback does not look at the skip flag; loadBulkdownloadBeforeCommons checks it
			// first thing.
			Singleton<NetworkManager>.I.RequestAssetsBulkDownload(paths, (assets) => {
				
				flagImageTips = true;
				
				loadBulkdownloadBeforeCommons(0);
				
			}, cancelabel:true, ignoreUtilizationStatus:false);
			
		}
	}

	/// <summary>
	/// Downloads FilesOpenning in batches of up to 30, chaining each batch from the previous
	/// callback. For example, with 70 files the batches are 0–29, 30–59 and 60–69; the last run
	/// reaches index 70 and sets isLast. With exactly 60 files, the 30–59 batch ends without
	/// isLast, so the next call finds no paths and ends through the empty check.
	/// </summary>
	private void loadBulkdownloadBeforeCommons(int offset = 0)
	{
		
		var paths = new List<string>();
		
		bool isLast = false;
		
		for (int i=offset; i<offset+30; i++) {
			
			if(i < DownloadFileDefines.FilesOpenning.Length) {
				paths.Add(DownloadFileDefines.FilesOpenning[i]);
			} else {
				isLast = true;
				break;
			}

			// A large file is kept but closes its batch. For example, a large file at index 5
			// gives batch 0–5, and the next batch starts at 6.
			if (LargeAssetFileDefine.IsLargeFile (DownloadFileDefines.FilesOpenning [i])) {
				break;
			}

		}

		// No paths left, or skip pressed before this batch started, ends the download at once.
		if (paths.Count == 0 || flagSkipBulkDownload) {

			endBulkdownload ();

		} else {

			Singleton<NetworkManager>.I.RequestAssetsBulkDownload(paths, (assets) => {

				if(flagSkipBulkDownload){

					endBulkdownload();
					
				}else{

					if (!isLast) {
						loadBulkdownloadBeforeCommons (offset + paths.Count);
					} else {
						endBulkdownload ();
					}	
				}
				
			}, cancelabel:true, ignoreUtilizationStatus:true);
			
		}
	}

	/// <summary>
	/// Destroys the info panel and nulls it, so a later call skips that step. It then ends the
	/// download and sends step log 2. The completion dialog shows even after a skip, and its OK
	/// leads on to the common bundles.
	/// </summary>
	private void endBulkdownload()
	{
		
		if(bulkdownloadInfoObj != null){

			bulkdownloadInfoObj.gameObject.SetActive(false);

			UnityEngine.Object.Destroy(bulkdownloadInfoObj.gameObject);

			bulkdownloadInfoObj = null;
			
		}

		Singleton<NetworkManager>.I.BulkDownloadEnd();
		
		// ループログ送信（一括ダウンロード完了）
		TutorialStepLogSendParam param = new TutorialStepLogSendParam();
		{
			param.step = 2;
		}
		Singleton<NetworkManager>.I.Request<TutorialStepLogSendParam, TutorialStepLogModel>(TutorialStepLogModel.URL, param, (TutorialStepLogModel retlog) =>
		{
			
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BULK_DOWNLOAD_COMPLETE), (ret) => {
				
				loadCommonAssetBundles();
				
			}, false);

		}, String.Empty);

	}

	/// <summary>
	/// Both the bulk and non-bulk paths come here. Step log 3 is sent and the bundle load waits for
	/// its response.
	/// </summary>
	private void loadCommonAssetBundles()
	{

		// ループログ送信（一括ダウンロード終了しダイアログ表示前）
		TutorialStepLogSendParam param = new TutorialStepLogSendParam();
		{
			param.step = 3;
		}
		
		Singleton<NetworkManager>.I.Request<TutorialStepLogSendParam, TutorialStepLogModel>(TutorialStepLogModel.URL, param, (TutorialStepLogModel retlog) =>
		{
			
			_loadCommonAssetBundles();
			
		}, String.Empty);
	}
	
	private void _loadCommonAssetBundles()
	{
		
		flagRotateTips = true;
		flagImageTips = true;

		// Low-memory mode is only ever cleared here, and only when it is disabled globally.
		if (Singleton<GlobalDataManager>.I.isEnableLowmemoryMode == false) {
			Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode = false;
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest(AssetModel.List.BulkDownload.GetStartupAssetPath(), this, (asset) => {

			if (asset.error != 0)
			{
				ChangeFatal();
				return;
			}
			
			var paths = new List<string>();

			// The text asset lists one bundle name per line.
			string[] assetBundleName = (asset.asset as TextAsset).text.Split('\n');

			for (int i = 0; i < assetBundleName.Length; ++i)
			{
				// "Effect" is skipped when split bundles are used, and "Sound/SE" when SE loading
				// is off. Blank lines, such as one left by a trailing newline, are dropped.
				if(assetBundleName[i] == "Effect" && Singleton<GlobalDataManager>.I.UseSplitBundle){
					continue;
				}
				if (assetBundleName[i] == "Sound/SE" && !Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad) {
					continue;
				}
				if (string.IsNullOrEmpty(assetBundleName[i]) == true)
				{
					continue;
				}

				var path = assetBundleName[i];
				paths.Add(path);
			}

			if (paths.Count > 0)
			{
				Singleton<ResourceManager>.I.LoadAsyncRequest(paths, Singleton<GlobalDataManager>.I, (assets) => {
					// Any error on the list or on the bundles goes to Fatal. An empty list goes
					// straight to the scene change.
					if (assets.error != 0)
					{
						ChangeFatal();
						return;
					}

					endLoadCommonAssetBundles();

				}, false, false, true);
			}
			else
			{

				endLoadCommonAssetBundles();
			}

		}, true, false );
	}

	private void endLoadCommonAssetBundles()
	{
		
		Singleton<UIManager>.I.CommonUI.ShowHintLock = false;
		
		ChangeScene();
	}
	
	private void Update()
	{

		if (flagRotateTips) {
			
			DateTime now = DateTime.Now;
			
			// Integer division of the ticks gives whole seconds, so "> 3" needs at least 4. For
			// example, 3.9 s gives 3 and waits, while 4.0 s gives 4 and rotates. timerTips only
			// resets when a tip is shown.
			if((now.Ticks - timerTips) / TimeSpan.TicksPerSecond > 3){
				
				if(Singleton<GlobalDataManager>.I.m_Player.status.bulkdownload
				   &&
				   Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestDream()){

					Singleton<UIManager>.I.CommonUI.ShowAndRotateTipsForBulkDownload(rotateTipsId, flagImageTips);
					
					timerTips = DateTime.Now.Ticks;
					
					rotateTipsId++;
					if(rotateTipsId > 100000){
						rotateTipsId = 0;
					}
				}
				
			}
		}
	}

	/// <summary>
	/// Order of choice is: quest dream, then automatic quest return, then a valid multi invite
	/// (Portal), and otherwise Area.
	/// </summary>
	private void ChangeScene()
	{

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		Singleton<UIManager>.I.CommonUI.IsShowWaiting = false;

		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestDream()) {
			ChangeOutGameScene(OutGameManager.Scene.Dream);
		}
		else if (Singleton<GlobalDataManager>.I.IsReturnQuest) {
			// 自動戻る対応

			Singleton<NetworkManager>.I.m_IsOnlineMode = false;

			// The quest request is built from the current in-game quest, the deck number and the
			// last difficulty. m_HelperInfo is replaced by the in-game helper before its ids are
			// read.
			var param = new QuestGenerateModel.RequestSendForm();
			param.qt = QuestGenerateModel.CreateQuestToken();
			param.qid = Singleton<GlobalDataManager>.I.inGame.currentQuest.questId;
			param.did = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
						
			Singleton<GlobalDataManager>.I.m_HelperInfo			= Singleton<GlobalDataManager>.I.inGame.helperInfo;
			param.fid	= Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
			param.fwid	= Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Weapon.wId;
			param.fcid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
			param.hard	= Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
			
			RequestQuestGenerate(param);
		}
		else if (Singleton<GlobalDataManager>.I.IsValidInviteToMulti()) {
			ChangeOutGameScene(OutGameManager.Scene.Portal);
		}else
		{
			ChangeOutGameScene(OutGameManager.Scene.Area);
		}
	}


	/// <summary>
	/// Turns FrontalCollider on for the request. Not open goes to Area; cost, weapon or accessory
	/// over goes to Inn with a message. Success stores the quest, plays the jingle, stops the BGM
	/// and enters the game. Other errors offer a retry with the same param, or Fatal.
	/// </summary>
	private void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam)
	{
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		string msg = string.Empty;
		
		Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, sendParam, (ret) =>
		{
			
			var error = ret.Error;
			switch (error)
			{
			case App.Network.Error.ERR_QUEST_NOT_OPEN:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
					                                           {
					ChangeOutGameScene(OutGameManager.Scene.Area);
				});
				break;
			case App.Network.Error.ERR_QUEST_COST_OVER:
				msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
				
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) =>
				{
					ChangeOutGameScene(OutGameManager.Scene.Inn);
				}, false);
				break;
			case App.Network.Error.ERR_QUEST_WEAPON_OVER:
				msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
				
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) =>
				{
					ChangeOutGameScene(OutGameManager.Scene.Inn);
				}, false);
				break;
			case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
				msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_ACCESSORY_OVER);
				
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) =>
				                                           {
					ChangeOutGameScene(OutGameManager.Scene.Inn);
				}, false);
				break;
			case App.Network.Error.None:
				
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				
				Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
				
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart, false);
				Singleton<SoundManager>.I.StopBGM(0.0f);
				
				Singleton<GlobalDataManager>.I.isExploreQuest = false;
				
				ChangeOutGameScene(OutGameManager.Scene.GoToInGame);
				break;
			default:
				
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestQuestGenerate(sendParam);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						ChangeFatal();
					}
				});
				
				break;
			}
			
		}, String.Empty);

	}

}

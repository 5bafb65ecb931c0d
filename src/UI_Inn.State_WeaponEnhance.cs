/*
 * Runs the inn's weapon enhance screen. Open either shows the owned-weapon list or, right after an
 * enhance, goes straight back to that weapon's detail panel. Choosing a weapon loads its per-level
 * compose data, from owner.m_CacheLeveledUpData keyed by uwId or from the server, and then builds
 * the detail panel. Confirming on that panel sends the enhance request. On success, the stock
 * weapon list, decks, gold and tutorial step are updated, an animation action is stored in
 * owner.m_WeaponCreateExecAction, and the state changes to WeaponEnhanceExec, which runs that
 * action. When the animation ends, the state comes back here. The detail panel and simple talk
 * objects live in fields that are destroyed before a new one is made and again on Close.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Inn
{
	public partial class State_WeaponEnhance : State_Base
	{
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponCreate.SetActive(true);

			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_In);
			owner.m_WeaponEnhanceList.gameObject.SetActive(true);

			// 強化したばっかなら
			WeaponModel.Param enhancedWeapon = Singleton<GlobalDataManager>.I.m_LastEnhancedWeapon;
			// When GlobalDataManager still holds a just-enhanced weapon, the list is skipped and
			// that weapon's detail reopens. The wId > 0 test also treats a param with no weapon id
			// as nothing.
			if (enhancedWeapon != null && enhancedWeapon.wId > 0)
			{
				owner.m_WeaponEnhanceList.ReadyToEaseInUI();

				// nullで上書き
				Singleton<GlobalDataManager>.I.m_LastEnhancedWeapon = null;

				// The global was cleared just before this call, so the next Open takes the list
				// path instead of reopening this detail again.
				OpenDetailProc(enhancedWeapon);
			}
			else
			{
				owner.m_WeaponEnhanceList.UpdateMoney(0);

				// 使ってる武器mId
				System.Collections.Generic.List<UnitModel.Param> equipments = new System.Collections.Generic.List<UnitModel.Param>();
				// Collects units that hold a weapon (UwId not "0") from every deck. A unit that
				// sits in several decks is added once per deck, because AddRange does not remove
				// duplicates.
				Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck => {
					var list = deck.units.Where(u => u.UwId != "0");
					equipments.AddRange(list);
				});

				owner.m_WeaponEnhanceList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, Vector3.zero, equipments);
				// The list reports the chosen weapon, or null when it is closed without a choice;
				// OpenDetailProc turns null into a return to WeaponTop.
				owner.m_WeaponEnhanceList.m_OnClose = (weapon) =>
				{
					OpenDetailProc(weapon);
				};
				// The tutorial talk is only offered on the list path, not when coming back from an
				// enhance.
				TutorialSimpleTalk();
			}

			// This replaces the scene-change hook on every Open. While the enhance list is shown,
			// the continuation goes through menuButtonWeaponUpdate; otherwise it runs at once.
			Singleton<OutGameManager>.I.m_OnChangeScene = oncomplete =>
			{
				if (owner.m_WeaponEnhanceList.isActiveAndEnabled)
				{
					owner.m_WeaponEnhanceList.menuButtonWeaponUpdate(oncomplete);
				}
				else
				{
					oncomplete();
				}
			};
		}
		/// <summary>
		/// Removes any earlier detail panel before loading data, so at most one panel exists. A
		/// null weapon or a failed data load returns to WeaponTop.
		/// </summary>
		void OpenDetailProc(WeaponModel.Param weapon){
			if (weapon != null)
			{
				if (m_WeaponEnhanceDetail != null)
				{
					Destroy(m_WeaponEnhanceDetail.gameObject); m_WeaponEnhanceDetail = null;
				}

				// 合成の情報を取得する
				PullWeaponCompoData(weapon, (bSuccess, LeveledUpData) => {
					if (bSuccess)
					{
						// The callback passed here is empty, so a successful enhance runs only the
						// steps inside RequestCompoProc.
						OpenDetail(weapon, LeveledUpData, () => {

						});
					}
					else
					{
						// 合成データ取得に失敗したら
						owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
					}
				});
			}
			else
			{
				// weaponがnullならトップへ
				owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
			}
		}

		void OpenDetail(WeaponModel.Param weapon, DeckGetCompoWeaponDataListModel.Param leveledUpData, System.Action onEnhanced)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEnhanceDetail")) as GameObject;
			// Assigning transform.parent keeps the world transform, so scale and position are
			// reset afterwards to fit under the list.
			obj.transform.parent = owner.m_WeaponEnhanceList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.position = Vector3.zero;
			m_WeaponEnhanceDetail = obj.GetComponent<UI_WeaponEnhanceDetail>();

			m_WeaponEnhanceDetail.m_Weapon = weapon;
			// The data is null when the weapon is already at levelMax (see PullWeaponCompoData),
			// and then the panel's next-level list is left as it is.
			if (leveledUpData != null)
			{
				m_WeaponEnhanceDetail.mNextLevelDataList = leveledUpData.compoWeapons;
			}
			
			// bDecide true means the confirm button and false means back. On confirm with enough
			// cost, a YesNo dialog appears; No only closes the dialog and the panel stays.
			m_WeaponEnhanceDetail.m_OnButton = (d, bDecide) =>
			{
				if (bDecide)
				{
					if (m_WeaponEnhanceDetail.mEnoughCost)
					{
						string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_CONFIRM), weapon.name);

						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel => {
							// いいえ
							if (sel == Dialog.Result.No)
							{
								// そのまま画面を閉じてしまう
							}
							// はい
							else
							{
								// m_LevelUpCount is read when Yes is chosen, so it reflects
								// whatever the panel holds at that moment.
								RequestCompoProc(weapon, m_WeaponEnhanceDetail.m_LevelUpCount, onEnhanced);
							}
						});
					}
					else
					{
						string message = string.Empty;
						// The level limit takes priority over the gold shortage. If neither flag
						// is false, the OK dialog shows an empty message.
						if (!m_WeaponEnhanceDetail.mEnoughLevel)
						{
							message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_WARN_LIMIT);
						}
						else if (!m_WeaponEnhanceDetail.mEnoughGold)
						{
							message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
						}
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
					}
				}
				else
				{
					if (m_WeaponEnhanceDetail != null)
					{
						Destroy(m_WeaponEnhanceDetail.gameObject); m_WeaponEnhanceDetail = null;
					}
					// Open is run again to rebuild the list and its callbacks; the detail path
					// through the just-enhanced weapon never opened the list.
					Open();
				}
			};
			m_WeaponEnhanceDetail.Open();
		}

		//============================================================================================================
		/*
		強化＆合成リクエスト発行
		*/
		//============================================================================================================
		void RequestCompoProc(WeaponModel.Param weapon, int levelUpCount = 1, System.Action onComplete = null)
		{
			// Sends the weapon's uwId and the level-up count, which defaults to 1.
			DeckCompoWeaponSendParam param = new DeckCompoWeaponSendParam();
			param.uwId = weapon.uwId;
			param.up = levelUpCount;

			RequestWeaponCompo(param, (bSuccess, weaponOld, weaponNew) => {
				if (bSuccess)
				{
					// The action is stored on owner before the state change at the ChangeState
					// call below, because WeaponEnhanceExec calls it in its Open.
					owner.m_WeaponCreateExecAction = () =>
					{
						// The second callback sends another enhance for weaponNew with the same
						// count through this method. Its oncomp argument is not called here.
						owner.m_WeaponShop.PlayEnhance(weaponOld, weaponNew, () =>
						{
							// 終わったら帰る
							owner.m_StateContext.ChangeState(UI_Inn.State.WeaponEnhance);
						},
						(oncomp) =>
						{
							// ウィンドウのリフレッシュ
							RequestCompoProc(weaponNew, levelUpCount, onComplete);
						}
						);
					};

					owner.m_StateContext.ChangeState(UI_Inn.State.WeaponEnhanceExec);

					if (m_WeaponEnhanceDetail != null)
					{
						Destroy(m_WeaponEnhanceDetail.gameObject); m_WeaponEnhanceDetail = null;
					}

					if (onComplete != null)
					{
						onComplete();
					}

				}
				else
				{
					// On failure only the panel is removed and the state does not change.
					if (m_WeaponEnhanceDetail != null)
					{
						Destroy(m_WeaponEnhanceDetail.gameObject); m_WeaponEnhanceDetail = null;
					}
				}
			});
		}

		//============================================================================================================
		/*
		合成データ発行
		*/
		//============================================================================================================
		void PullWeaponCompoData(WeaponModel.Param weapon, System.Action<bool, DeckGetCompoWeaponDataListModel.Param> onComplete)
		{
			// キャッシュに残っていたら、そっち使う
			if (owner.m_CacheLeveledUpData.ContainsKey(weapon.uwId))
			{
				// A cache hit calls onComplete synchronously, before this method returns.
				onComplete(true, owner.m_CacheLeveledUpData[weapon.uwId]);
			}
			// キャッシュになければ通信開始
			else
			{
				// レベルアップした武器が最大値に達してなければ通信してみる
				int nextLv = weapon.level + 1;
				// For example, level 9 with levelMax 10 gives nextLv 10 and a request. At level
				// 10, nextLv 11 exceeds the max, so onComplete gets (true, null) with no network
				// call.
				if (nextLv <= weapon.levelMax)
				{
					DeckGetCompoWeaponDataListSendParam param = new DeckGetCompoWeaponDataListSendParam();
					// The request sends weapon.weaponId, while the result is cached under
					// weapon.uwId.
					param.wId = weapon.weaponId;

					// FrontalCollider is cleared only on success. On error it stays set while the
					// retry dialog is open.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
					Singleton<NetworkManager>.I.Request<DeckGetCompoWeaponDataListSendParam, DeckGetCompoWeaponDataListModel>(
						DeckGetCompoWeaponDataListModel.URL,
						param,
						(ret) =>
						{
							if (ret.Error == App.Network.Error.NONE)
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

								// Stored with Add, so an entry already cached under this uwId
								// would make the call throw. The evolution state removes entries
								// after an evolve.
								owner.m_CacheLeveledUpData.Add(weapon.uwId, ret.result);
								onComplete(true, ret.result);
							}
							else
							{
								// Yes reruns the whole method, including the cache check, and No
								// moves to the Fatal scene. This path therefore never reports
								// false.
								Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
								{
									if (sel == Dialog.Result.Yes)
									{
										PullWeaponCompoData(weapon, onComplete);
									}
									else
									{
										SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
									}
								});
							}
						});
				}
				// レベルが上限に達していたら、データがnull
				else
				{
					onComplete(true, null);
				}
			}
		}

		/// <summary>
		/// Unlike the other requests, this one clears FrontalCollider on both outcomes and reports
		/// false on error without a retry dialog.
		/// </summary>
		void RequestWeaponCompoData(DeckGetCompoWeaponDataSendParam sendParam, System.Action<bool, DeckGetCompoWeaponDataModel.Param> onComplete){
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.Request<DeckGetCompoWeaponDataSendParam, DeckGetCompoWeaponDataModel>(DeckGetCompoWeaponDataModel.URL, sendParam, ret =>
			{
				if (ret.Error == App.Network.Error.NONE)
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					onComplete(true, ret.result);
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					onComplete(false, null);
				}
			});
		}

		//============================================================================================================
		/*
		武器合成(強化)リクエスト
		*/
		//============================================================================================================
		void RequestWeaponCompo(DeckCompoWeaponSendParam sendParam, System.Action<bool, WeaponModel.Param, WeaponModel.Param> onComplete)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			// 強化を送信
			Singleton<NetworkManager>.I.Request<DeckCompoWeaponSendParam, DeckCompoWeaponModel>(
				DeckCompoWeaponModel.URL,
				sendParam,
				(ret) => {
					if (ret.Error == App.Network.Error.NONE)
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						// 変換取得
						WeaponModel.Param oldWeaponParam = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find(w => w.uwId == sendParam.uwId);
						WeaponModel.Param newWeaponParam = ret.result.weapon;

						// 新しい方で置き換える
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Remove(oldWeaponParam);
						// The entry is swapped by Remove and then Add, so the enhanced weapon
						// moves to the end of stockWeapons. RefreshDecks runs after the swap so
						// decks see the new param.
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(newWeaponParam);

						//保有している武器の情報を更新したので、デッキにいるキャラについてるのも更新
						Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

						// 手持ち更新
						Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
						// The tutorial's enhance moves its step, which the talk after it reads.
						Singleton<GlobalDataManager>.I.m_Player.status.tutorial = ret.result.userStatus.tutorial;
						// Refreshes the top menu after gold and tutorial are updated, so it shows
						// the new values.
						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

						// コールバックに値を渡して開放
						onComplete(true, oldWeaponParam, newWeaponParam);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
						{
							if (s == Dialog.Result.Yes)
							{
								// Retries with the same send parameters, so a later success still
								// finds the old weapon under the same uwId.
								RequestWeaponCompo(sendParam, onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
					}
				}
			);
		}

		void TutorialSimpleTalk()
		{
			// The talk shows only after the enhance tutorial has ended and only while the
			// "weapon_enhance_end" read flag is unset. The flag is set when the talk closes, so it
			// is not repeated.
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorialEnd() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("weapon_enhance_end"))
			{
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

				UI_SimpleTalk ust = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo option = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = null;
				pageInfo = new UI_SimpleTalk.PageInfo();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_END_0);
				pageInfo.SetCharacter(20600000);
				option.m_PageInfos.Add(pageInfo);

				pageInfo = new UI_SimpleTalk.PageInfo();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_END_1);
				pageInfo.SetCharacter(20600000);
				option.m_PageInfos.Add(pageInfo);

				// 閉じるときに既読して消す
				ust.Open(option, () =>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("weapon_enhance_end");
					DestroySimpleTalk();
				});
			}
		}

		UI_SimpleTalk CreateSimpleTalk(GameObject parent)
		{
			// Any existing talk is destroyed first, so m_SimpleTalk holds at most one instance.
			DestroySimpleTalk();
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
			obj.transform.parent = parent.transform;
			obj.transform.localScale = Vector3.one;
			m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

			return m_SimpleTalk;
		}

		void DestroySimpleTalk()
		{
			if (m_SimpleTalk != null)
			{
				Destroy(m_SimpleTalk.gameObject); m_SimpleTalk = null;
			}
		}

		public override void Close(State nextState, System.Action onComplete)
		{
			if (m_WeaponEnhanceDetail != null)
			{
				Destroy(m_WeaponEnhanceDetail.gameObject); m_WeaponEnhanceDetail = null;
			}

			// The list is cleared and hidden here, so the next Open always repopulates it.
			owner.m_WeaponEnhanceList.ClearList();
			owner.m_WeaponEnhanceList.gameObject.SetActive(false);

			DestroySimpleTalk();

			base.Close(nextState, onComplete);
		}
	}
}

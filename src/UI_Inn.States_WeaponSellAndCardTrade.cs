/*
 * Runs three states of the inn screen's state machine: selling weapons and accessories at the
 * weapon shop, leaving the shop, and trading cards. The sell state opens two lists that can hand
 * control to each other and asks for a Yes/No confirmation of the selection. It then sends a sell
 * request whose reply replaces the player's gold, stock and decks, and the state returns to
 * WeaponTop. The card trade state blurs the inn background, fetches the trade list from the server
 * and lets the player pick a prize. It then builds material candidates from deck units and stock
 * items and passes a full selection to the detail view. Every request turns on
 * CommonUI.FrontalCollider while waiting, and any error it does not handle offers a retry or sends
 * the game to the Fatal scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Message;

/// <summary>
///  酒場のUI操作コントローラ
/// </summary>
public partial class UI_Inn : UIController
{
    //----------------------------------------
    #region StateClasses

    /// <summary>
    /// 売却 
    /// </summary>
    public partial class State_WeaponSell : State_Base
    {
        /// <summary>
        /// オープン
        /// </summary>
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu(); // 武器舗ではトップメニューを非表示とする
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu(); // 下部メニューを表示する

            //----------------------------------------
            // 酒場を非表示にし
            // 武器舗を表示にする
            //----------------------------------------
            owner.m_PlaceInn.SetActive(false);
            owner.m_PlaceWeapon.SetActive(true);
            owner.m_PlaceWeaponSell.SetActive(true); 
            // No completion callback is passed to this animation, so the list setup below goes
            // ahead without waiting on one.
            owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Sell_In);

            //----------------------------------------
            // 武器一覧表示開始
            //----------------------------------------

			// ユニットに装備している武器を列挙
			List<UnitModel.Param> equipments = new List<UnitModel.Param>();
			// Gathers every unit in every deck whose UwId is not "0". For example, units with UwId
			// "0" and "12" in one deck and "7" in another give a list of two units. A unit that
			// sits in several decks is added once per deck, because nothing removes duplicates.
			// The list is captured once and is reused when the player answers No and the list
			// reopens.
			Singleton<GlobalDataManager>.I.m_Player.decks.ForEach((DeckModel.Param deck) =>
			{
				IEnumerable<UnitModel.Param> units = deck.units.Where(u => u.UwId != "0");
				equipments.AddRange(units);
			});

            // リストの表示
            owner.m_WeaponSellList.gameObject.SetActive(true);
            // Resets the displayed sale amount to zero on open. After a successful sale it is set
            // to the amount the server returns.
            owner.m_WeaponSellList.UpdateMoney(0);
            // The same four arguments are passed again on the No path. stockWeapons is read fresh
            // at that point, but equipments is the list captured above.
            owner.m_WeaponSellList.Open(
                Singleton<GlobalDataManager>.I.m_Player.stockWeapons,
                Vector3.zero,
				equipments,
                null
            );
            // 一覧表示を閉じるときのコールバックを設定
            owner.m_WeaponSellList.m_OnClose = (weapon) =>
            {
                // 選択済みのアイテム一覧を取得
                List<WeaponModel.Param> selectWeapons = owner.m_WeaponSellList.m_SelectWeapons;

                // 何かしら選択されていたら
                if (selectWeapons != null && selectWeapons.Count > 0)
                {
					// The confirmation text is built one of two ways: one weapon shows its name
					// and price, and several weapons show a list grouped by rarity plus the total.
					string dialogMessage = string.Empty;
					if (selectWeapons.Count == 1)
					{
						WeaponModel.Param p = selectWeapons[0];
						dialogMessage += string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_CONFIRM), p.name, p.sMoney);
					}
					else
					{
						// sellMoney is a local sum shown only in the confirmation. The report
						// after the sale uses the amount the server returns.
						int sellMoney = 0;
						// Sorts by rarity, highest first, in place, so m_SelectWeapons and the ids
						// sent later follow this order too. List.Sort is not stable, so weapons of
						// equal rarity may change their relative order.
						selectWeapons.Sort((a, b) => (b.rarity - a.rarity));
						selectWeapons.ForEach((x) => sellMoney += x.sMoney);

						string viewList = string.Empty;
						// -1 marks that no heading has been written yet, so the first heading gets
						// no blank line before it.
						int prevRarity = -1;
						foreach (var selectWeapon in selectWeapons)
						{
							// A heading is written only when the rarity changes and is below 6.
							// Sorted rarities 6,5,5,3 give: the 6 listed with no heading, then the
							// rarity-5 heading with both 5s, then a blank line, the rarity-3
							// heading and the 3.
							if (selectWeapon.rarity != prevRarity && selectWeapon.rarity < 6)
							{
								// レアリティ6以上以外はレアリティごとの表記を表示する
								if(prevRarity != -1)
								{
									// 最初のレアリティ表記以外は、前レアリティ一覧とのスペースを空ける
									viewList += "\n";
								}
								// The heading message id is 1587 plus rarity minus one, so rarity
								// 1 uses entry 1587 and rarity 5 uses 1591. Those Common_msg
								// entries must stay consecutive and in rarity order for this to
								// hold.
								viewList += Singleton<MessageManager>.I.GetMessage((Common_msg)(1587 + (selectWeapon.rarity - 1))) + "\n";

								prevRarity = selectWeapon.rarity;
							}

							viewList += string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_NAME), selectWeapon.name) + "\n";
						}
						viewList += "\n"; // 最後にスペースつめる
						// WEAPON_SELL_CONFIRM_MULTI takes the grouped name list as {0} and the
						// summed price as {1}.
						dialogMessage += string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_CONFIRM_MULTI), viewList, sellMoney);
					}
					
					// 選択したアイテムを売却しますか?のメッセージ
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, dialogMessage, 
                        (sel) =>
                        {
					        // Answering No sends nothing and reopens the weapon list with the
					        // equipments captured when the state opened.
					        if (sel == Dialog.Result.No)
					        {
						        // 選択をやり直し 再度リストを表示する
						        owner.m_WeaponSellList.Open(
										Singleton<GlobalDataManager>.I.m_Player.stockWeapons,
							            Vector3.zero,
										equipments,
							            null
						        );
						        return;
					        }

					        // 「はい」を選択されたので、売却処理間始する

					        // 送信用のパラメータをセット
					        DeckSellWeaponSendParam sendParam = new DeckSellWeaponSendParam();
					        // The ids are taken from the sorted selection, so they go out in
					        // descending rarity order.
					        sendParam.SetMaterialUwIds(selectWeapons);

					        // The selection is passed along so that the success report can use the
					        // weapon name or the count.
					        RequestWeaponSell(sendParam, selectWeapons);
				        },
                        true
                    );
                }
                // 選択が何もなければ終了
                else
                {
                    // A null or empty selection leaves the sell state without asking anything.
                    owner.m_StateContext.ChangeState(State.WeaponTop);
                }
            };

            // 一覧表示時にアクセサリを編集に戻るときのコールバック
            owner.m_WeaponSellList.m_OnSwitchAccessory = () =>
            {
                // Switching lists turns the accessory list on and the weapon list off. The
                // scene-change hook below relies on isActiveAndEnabled to decide which list
                // handles a menu transition.
                owner.m_AccessoryEditList.gameObject.SetActive(true);
                owner.m_AccessoryEditList.Resume();
                owner.m_WeaponSellList.gameObject.SetActive(false);
            };

            // 一覧表示時に武器を更新したときのコールバック
            owner.m_WeaponSellList.m_OnUpdateWeapon = (weapon) =>
            {
                // 何もしない
            };

            //----------------------------------------
            // アクセサリ一覧表示開始
            //----------------------------------------
            owner.m_AccessoryEditList.Setup();
            
            // 一覧表示を閉じるときのコールバックを設定
            owner.m_AccessoryEditList.m_OnClose = (accessory) =>
            {
                // 選択済みのアイテム一覧を取得
                List<AccessoryModel.Param> selectAccessories = owner.m_AccessoryEditList.GetSelectedList();

                // 何かしら選択されていたら
                if (selectAccessories != null && selectAccessories.Count > 0)
                {
                    // Unlike the weapon path, the accessory confirmation is not sorted and shows
                    // only a count and a total, with no names.
                    string dialogMessage = string.Empty;
                    if (selectAccessories.Count == 1)
                    {
                        AccessoryModel.Param p = selectAccessories[0];
                        dialogMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_SELL_CONFIRM), p.name, p.sMoney);
                    }
                    else
                    {
                        int sellMoney = 0;
                        selectAccessories.ForEach((x) => sellMoney += x.sMoney);
                        // With three accessories priced 100, 200 and 300, the message gets 3 and
                        // 600.
                        dialogMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_SELL_CONFIRM_MULTI), selectAccessories.Count, sellMoney);
                    }

                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, dialogMessage,
                        (sel) =>
                        {
                            // Answering No reopens the accessory list through ReOpen, not by
                            // passing the data again, and sends no request.
                            if (sel == Dialog.Result.No)
                            {
                                // 選択をやり直し 再度リストを表示する
                                owner.m_AccessoryEditList.ReOpen();

                                return;
                            }

                            // 「はい」を選択されたので、売却処理間始する

                            // 送信用のパラメータをセット
                            DeckSellAccessorySendParam sendParam = new DeckSellAccessorySendParam();
                            // The ids are set from the selection in the order the accessory list
                            // returned it.
                            sendParam.SetMaterialUaIds(selectAccessories);

                            RequestAccessorySell(sendParam, selectAccessories);
                        },
                        false
                    );
                }
                // 選択が何もなければ終了
                else
                {
                    // As on the weapon side, closing with nothing selected goes back to WeaponTop.
                    owner.m_StateContext.ChangeState(State.WeaponTop);
                }
            };

            // 一覧表示時に武器を編集に戻るときのコールバック
            owner.m_AccessoryEditList.m_OnSwitchWeapon = () =>
            {
                // This is the reverse of the weapon list's switch callback. Exactly one list is
                // left active, which the scene-change hook depends on.
                owner.m_AccessoryEditList.gameObject.SetActive(false);
                owner.m_WeaponSellList.gameObject.SetActive(true);
                owner.m_WeaponSellList.Resume();
            };

            // アクセサリ一覧表示時にアクセサリを更新したときのコールバック
            owner.m_AccessoryEditList.m_OnUpdateAccessory = (accessory) =>
            {
                // 何もしない
            };

            //----------------------------------------
            // グローバルボタンイベントハンドラをフック
            //----------------------------------------

            // アイテム画面で遷移するときにグローバルエラー検知のためイベントをフックしておく
            Singleton<OutGameManager>.I.m_OnChangeScene = (oncomplete) =>
            {
				// 装備一覧が表示されてる時
				if (owner.m_WeaponSellList.isActiveAndEnabled)
				{
					// The weapon list is checked first and gets the completion callback. If
					// neither list is active, the callback runs at once so the scene change goes
					// ahead.
					owner.m_WeaponSellList.menuButtonWeaponUpdate(oncomplete);
				}
				// アクセサリー一覧が表示されてる時
				else if (owner.m_AccessoryEditList.isActiveAndEnabled)
				{
					owner.m_AccessoryEditList.menuButtonAccessoryUpdate(oncomplete);
				}
				else
				{
                	oncomplete();
				}
            };
        }

        /// <summary>
        /// 武器売却リクエスト送信
        /// </summary>
        private void RequestWeaponSell(DeckSellWeaponSendParam sendParam, List<WeaponModel.Param> weapons)
        {
            //----------------------------------------
            // 送信
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            // FrontalCollider stays on until the reply is handled. Success clears it at once, the
            // two known errors clear it after their dialog closes, and Yes on other errors keeps
            // it on through the retried request.
            Singleton<NetworkManager>.I.Request<DeckSellWeaponSendParam, DeckSellWeaponModel>(DeckSellWeaponModel.URL, sendParam, (ret) =>
            {
                //----------------------------------------
                // 返事
                switch (ret.Error)
                {
                    //----------------------------------------
                    // レスポンス正常
                    case App.Network.Error.None:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						
                        // 成功

                        // ゴールド更新
                        Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                        // UpdateMoney shows this sale's amount from the server, and
                        // UpdateGoldLabel refreshes the accessory list's gold so both lists match
                        // the new player gold.
                        owner.m_WeaponSellList.UpdateMoney(ret.result.sellMoney);
                        owner.m_AccessoryEditList.UpdateGoldLabel();

                        // トップメニュー更新
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                        // 売却後のアイテムリストを更新
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;

						// Decks are refreshed only after stockWeapons has been replaced with the
						// server's list.
						Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                        // 売却音
                        Singleton<SoundManager>.I.Play(SoundManager.SE.sell);

						string reportMesssage = string.Empty;
						// Both report forms use ret.result.sellMoney, the server's figure, not the
						// local sum from the confirmation.
						if (weapons.Count == 1)
						{
							string weaponName = weapons[0].name;
							reportMesssage = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_REPORT), weaponName, ret.result.sellMoney);
						}
						else
						{
							reportMesssage = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_REPORT_MULTI), weapons.Count, ret.result.sellMoney);
						}

                        // 売却結果メッセージ表示
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, reportMesssage, 
                        (s) =>
                        {
                            // OKが押されたら酒場に戻ります
                            owner.m_StateContext.ChangeState(State.WeaponTop);
                        },
                        false
                        );

                        // The success dialog's callback changes the state to WeaponTop, which
                        // triggers Close and so clears both lists.
                        break;

					// デッキが空になっていたら
					case App.Network.Error.ERR_DECK_EMPTY_WEAPON_ID:
					// Both deck errors show the server's error in an OK dialog and go back to
					// WeaponTop without resending.
					case App.Network.Error.ERR_DECK_NOT_SELL_WEAPON:
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
							(s) =>
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								// 酒場に戻ります
								owner.m_StateContext.ChangeState(State.WeaponTop);
							}
						);
					}
					break;

                    default:
                        // Any other error asks whether to retry. Yes resends the same parameters
                        // and selection, and No clears the collider and changes the scene to
                        // Fatal.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
							(s) =>
							{
								if (s == Dialog.Result.Yes)
								{
									// The recursive call turns FrontalCollider on again and sends
									// the same request object.
									RequestWeaponSell(sendParam, weapons);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									// No の場合は情報取得失敗してるのでタイトルに戻す
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							}
						);
                        break;

                }
            });
        }

        /// <summary>
        /// アクセサリ売却リクエスト送信
        /// </summary>
        private void RequestAccessorySell(DeckSellAccessorySendParam sendParam, List<AccessoryModel.Param> accessories)
        {
            //----------------------------------------
            // 送信
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            Singleton<NetworkManager>.I.Request<DeckSellAccessorySendParam, DeckSellAccessoryModel>(DeckSellAccessoryModel.URL, sendParam, (ret) =>
            {
                //----------------------------------------
                // 返事
                switch (ret.Error)
                {
                    //----------------------------------------
                    // レスポンス正常
                    case App.Network.Error.None:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						
                        // 成功

                        // ゴールド更新
                        Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                        // The accessory sale amount is shown through the weapon list's money
                        // display.
                        owner.m_WeaponSellList.UpdateMoney(ret.result.sellMoney);

                        // トップメニュー更新
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                        // 売却後のアイテムリストを更新
                        Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;

                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                        // 売却音
                        Singleton<SoundManager>.I.Play(SoundManager.SE.sell);

                        string reportMessage = string.Empty;
                        // One accessory reports its name and several report a count, both with the
                        // server's sell amount.
                        if (accessories.Count == 1)
                        {
                            string accessoryName = accessories[0].name;
                            reportMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_SELL_REPORT), accessoryName, ret.result.sellMoney);
                        }
                        else
                        {
                            reportMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.ACCESSORY_SELL_REPORT_MULTI), accessories.Count, ret.result.sellMoney);
                        }

                        // 売却結果メッセージ表示
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, reportMessage,
                        (s) =>
                        {
                            // OKが押されたら酒場に戻ります
                            owner.m_StateContext.ChangeState(State.WeaponTop);
                        },
                        false
                        );

                        // 一覧を更新して表示する
                        owner.m_AccessoryEditList.Setup();


                        break;

                    // デッキが空になっていたら
                    case App.Network.Error.ERR_DECK_EMPTY_WEAPON_ID:
                    // The same two deck error codes as the weapon request lead to the same OK
                    // dialog and a return to WeaponTop.
                    case App.Network.Error.ERR_DECK_NOT_SELL_WEAPON:
                        {
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
                                (s) =>
                                {
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    // 酒場に戻ります
                                    owner.m_StateContext.ChangeState(State.WeaponTop);
                                }
                            );
                        }
                        break;

                    default:
                        // Yes retries with the same parameters and accessory list, and No clears
                        // the collider and changes the scene to Fatal.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                            (s) =>
                            {
                                if (s == Dialog.Result.Yes)
                                {
                                    RequestAccessorySell(sendParam, accessories);
                                }
                                else
                                {
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    // No の場合は情報取得失敗してるのでタイトルに戻す
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            }
                        );
                        break;

                }
            });
        }

        /// <summary>
        /// クローズ
        /// </summary>
        public override void Close(State nextState, System.Action onComplete)
        {
            // Both lists are cleared and hidden before the base close runs, so the next state
            // starts with neither list visible.
            owner.m_WeaponSellList.ClearList();
			owner.m_WeaponSellList.gameObject.SetActive(false);

            owner.m_AccessoryEditList.ClearList();
            owner.m_AccessoryEditList.gameObject.SetActive(false);

            base.Close(nextState, onComplete);
        }
    }

	/// <summary>
	/// 武器舗から出る時の演出
	/// </summary>
	public class State_WeaponExit : State_Base
	{
		//----------------------------------------

		public State_WeaponExit()
		{
		}

		//----------------------------------------

		/// <summary>
		/// オープン
		/// </summary>
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu(); // 武器舗ではトップメニューを非表示とする
			// The bottom menu is hidden here, while the sell state shows it.
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu(); // 下部メニューを非表示とする
			
			//----------------------------------------
			// 酒場は非表示にする
			//----------------------------------------
			owner.m_PlaceInn.SetActive(false);

			// 演出
			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Out,
				() =>
				{
					// The state changes to InnEnter only when the Out animation reports that it
					// has finished.
					owner.m_StateContext.ChangeState(State.InnEnter);
				}
			);
		}

		/// <summary>
		/// クローズ
		/// </summary>
		public override void Close(State nextState, System.Action onComplete)
		{
			// Adds nothing to the base close.
			base.Close(nextState, onComplete);
		}
	}

    /// <summary>
    /// カード交換
    /// </summary>
    public partial class State_CardTrade : State_Base
    {
        //----------------------------------------
        // インスペクタ調整用の定数
        //----------------------------------------

        /// <summary>
        /// 背景ぼかしのイン演出の時間
        /// </summary>
        private float m_BlurInTime = 0.5f;

        /// <summary>
        /// 背景ぼかしのアウト演出の時間
        /// </summary>
        private float m_BlurOutTime = 0.3f;

        /// <summary>
        /// 交換可能なレアリティの設定
        /// </summary>
        public int TradableRarity = 4;

        //----------------------------------------
        // ローカル変数
        //----------------------------------------

        /// <summary>
        /// 交換可能なマスタデータ
        /// </summary>
        private CardTradeListModel.Param m_CardTradeMaster;

        /// <summary>
        /// シンプル会話ビューのクラス
        /// </summary>
        private UI_SimpleTalk m_SimpleTalk;

        /// <summary>
        /// 選択したカード景品
        /// </summary>
        private CardModel.Param m_SelectedPrize;

        /// <summary>
        /// 交換できるユニットのリスト
        /// </summary>
        private List<UnitModel.Param> m_UnitTradeCandidates;

        /// <summary>
        /// 変換できるアイテムのリスト
        /// </summary>
        private List<ItemModel.Param> m_ItemTradeCandidates;

		/// <summary>
		/// 詳細表示ビュー
		/// </summary>
		private UI_CardTradeDetail m_ViewDetail;

        //----------------------------------------

        public State_CardTrade()
        {
        }

        //----------------------------------------
        // 定数
        //----------------------------------------
        private static string READ_FLG_AGENCY_FIRST = "character_trade_first";

        //----------------------------------------

        /// <summary>
        /// オープン
        /// </summary>
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu(); // カード交換ではトップメニューを非表示とする
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu(); // 下部メニューを表示する

            //----------------------------------------
            // 酒場を再表示にし
            // カード交換ビューを表示する
            //----------------------------------------
            owner.m_PlaceInn.SetActive(true);
            // The inn place stays visible behind the trade view while the player camera is turned
            // off. SetOverAll(true) is the input block that the prize and material lists lift with
            // SetOverAll(false).
            owner.m_PlaceCardTrade.SetActive(true);
            owner.m_InnPlayerCamera.gameObject.SetActive(false);
            owner.SetOverAll(true);
            // The opening runs as a coroutine on owner, so the blur tween and the server request
            // begin after this method returns.
            owner.StartCoroutine(OpenImp());
        }

        /// <summary>
        /// オープン処理の演出部
        /// </summary>
        private IEnumerator OpenImp()
        {
            // カメラぶらし効果
            var blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
            // A new BlurEffect is added on every open, with spread 0 so the view starts unblurred.
            // CloseImp looks up this component and destroys it.
            blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
            blur.blurSpread = 0f;
            blur.iterations = 2;

            // 背景をフェードアウト状態初期化
            owner.m_InnSpriteBG.alpha = 0f;

            // ぼかしイン/背景フェードイン
            iTween.ValueTo(blur.gameObject,
                iTween.Hash(
                    "from", 0,
                    "to", 1,
                    "time", m_BlurInTime,
                    "onupdate", (System.Action<float>)((v) =>
                    {
                        // v runs from 0 to 1 over m_BlurInTime (0.5s). At v = 0.5 with
                        // m_InnSpriteBGAlpha at 0.8, the background alpha is 0.4 and the blur
                        // spread is 0.5.
                        owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
                        blur.blurSpread = v;
                    })
                )
            );

            // The coroutine waits for the tween's duration, not for a callback from the tween, and
            // then starts prize selection.
            yield return new WaitForSeconds(m_BlurInTime);

            // 選出メニューの表示
            ProcSelectPrize();
        }

        /// <summary>
        /// クローズ
        /// </summary>
        public override void Close(State nextState, System.Action onComplete)
        {
            // アイテム画面で遷移するときに呼ばれるイベントを削除
            Singleton<OutGameManager>.I.m_OnChangeScene = null;

            // カード交換リストの解放
            CloseCardTradePrizeList();

            // カード素材選択の解放
            CloseCardTradeMaterialList();

            // クローズ処理
            owner.StartCoroutine(CloseImp(nextState, onComplete));
        }

        /// <summary>
        /// クローズ処理の演出部
        /// </summary>
        private IEnumerator CloseImp(State nextState, System.Action onComplete)
        {
            // Input is blocked while the close effect plays and unblocked at the end, just before
            // the base close.
            owner.SetOverAll(true);

            // 詳細表示ビューになる場合は入力禁止だけでカメラ制御は行わない
            // それ以外は戻るときの演出を行う
            var blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
            // Going to None or CardTradeExec skips the blur-out, so the player camera stays
            // disabled. Only CardTradeExec adds a screen fade.
            if(nextState != State.None && nextState != State.CardTradeExec)
            {
                // The blur restarts at full spread and the background at full alpha, then both run
                // to 0 over m_BlurOutTime (0.3s).
                blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
                blur.blurSpread = 1f;
                blur.iterations = 2;

                // 背景をフェードイン状態初期化
                owner.m_InnSpriteBG.alpha = owner.m_InnSpriteBGAlpha;

                // ぼかしアウト/背景フェードアウト
                iTween.ValueTo(blur.gameObject,
                    iTween.Hash(
                        "from", 1,
                        "to", 0,
                        "time", m_BlurOutTime,
                        "onupdate", (System.Action<float>)((v) =>
                        {
                            owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
                            blur.blurSpread = v;
                        })
                    )
                );

                // The player camera that Open turned off is turned back on only in this branch.
                yield return new WaitForSeconds(m_BlurOutTime);

                // カメラを再開
                owner.m_InnPlayerCamera.gameObject.SetActive(true);
            }
            // カードの交換を行う場合はフェードアウトを行う
            else if(nextState == State.CardTradeExec)
            {
                // A fixed 0.3s fade-out is started and waited out before the base close runs.
                float time = 0.3f;
                Singleton<TransitionManager>.I.FadeOut(0, time);
                yield return new WaitForSeconds(time);
            }

            // 終わったらオブジェクトを削除
            Object.Destroy(blur);
            // The blur component is destroyed on every path, after any fade or tween wait has
            // finished.
            owner.SetOverAll(false);
            base.Close(nextState, onComplete);
        }

        /// <summary>
        /// 説明画面を開く
        /// </summary>
        private void OpenDescription()
        {
            string notificationUrl = GlobalDataManager.NotificationUrl_CardAgencyHelp;
            // Opens the help notification from the URL that GlobalDataManager holds.
            Singleton<NotificationManager>.I.Open(notificationUrl);
        }

        /// <summary>
        /// 商品選択画面処理
        /// </summary>
        private void ProcSelectPrize()
        {
            // 各リストを初期化
            InitTradePrizeList();

            // カード景品を生成
            GeneratePrizeList();
        }

        /// <summary>
        /// 素材選択処理
        /// </summary>
        private void ProcSelectMaterials()
        {
            // 各リストを初期化
            InitTradeMaterialCandidate();

            // 素材の候補を生成
            GenerateMaterialCandidate();

            // 素材選択一覧を表示
            OpenTradeMaterialList();
        }

		/// <summary>
		/// プレゼント交換リストを初期化
		/// </summary>
        private void InitTradePrizeList()
        {
            //カード交換リストの解放
            CloseCardTradePrizeList();

            //カード素材選択の解放
            CloseCardTradeMaterialList();
        }

        //----------------------------------------
        // シンプル会話ビュー
        //----------------------------------------

        /// <summary>
        /// シンプル会話ビューを作成
        /// </summary>
        private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
        {
            // 前回のがあれば削除してから生成し直し
            DestroySimpleTalk();

            // プレハブからインスタンス作成
            GameObject go = Object.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
            // Assigning transform.parent keeps the world transform, so the local scale is reset to
            // one afterwards.
            go.transform.parent = parent.transform;
            go.transform.localScale = Vector3.one;

            // 他の子も参照するので共有変数で保持する
            m_SimpleTalk = go.GetComponent<UI_SimpleTalk>();
            // Returns the same instance kept in m_SimpleTalk, which DestroySimpleTalk uses to
            // remove it later.
            return this.m_SimpleTalk;
        }

        /// <summary>
        /// シンプル会話ビューを削除
        /// </summary>
        private void DestroySimpleTalk()
        {
            // The null check makes repeated calls harmless. Clearing the field stops a later
            // create from destroying the object twice.
            if (this.m_SimpleTalk != null)
            {
                Object.Destroy(m_SimpleTalk.gameObject);
                this.m_SimpleTalk = null;
            }
        }

        /// <summary>
        /// チュートリアルを開く
        /// </summary>
        private void OpenTutorial()
        {
            // チュートリアルはチュートリアルと名前がついてるが、最初の一回のみだすもの
            if(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_AGENCY_FIRST))
            {
                // Once the read flag is saved, the tutorial never opens again and no help page is
                // shown from here.
                return;
            }

            // 注意　OpenとCloseメソッドの呼び出し順番には気をつけてね
            UI_SimpleTalk ui_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

            // シンプル会話ビュー拡張情報
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
            // The talk view has a black background at 70% opacity.
            openInfo.m_ColorBG = new Color(0, 0, 0, 0.7f);

            // シンプル会話ビューのメッセージ描画情報
            UI_SimpleTalk.PageInfo page01 = new UI_SimpleTalk.PageInfo();
            // Five pages are added in order, TUT_01 to TUT_05, each with the same NPC character.
            page01.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.AGENCY_TUT_01);
            page01.SetCharacter(CardModel.Param.NPCIndex.Helena);
            openInfo.m_PageInfos.Add(page01);

            UI_SimpleTalk.PageInfo page02 = new UI_SimpleTalk.PageInfo();
            page02.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.AGENCY_TUT_02);
            page02.SetCharacter(CardModel.Param.NPCIndex.Helena);
            openInfo.m_PageInfos.Add(page02);

            UI_SimpleTalk.PageInfo page03 = new UI_SimpleTalk.PageInfo();
            page03.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.AGENCY_TUT_03);
            page03.SetCharacter(CardModel.Param.NPCIndex.Helena);
            openInfo.m_PageInfos.Add(page03);

            UI_SimpleTalk.PageInfo page04 = new UI_SimpleTalk.PageInfo();
            page04.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.AGENCY_TUT_04);
            page04.SetCharacter(CardModel.Param.NPCIndex.Helena);
            openInfo.m_PageInfos.Add(page04);

            UI_SimpleTalk.PageInfo page05 = new UI_SimpleTalk.PageInfo();
            page05.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.AGENCY_TUT_05);
            page05.SetCharacter(CardModel.Param.NPCIndex.Helena);
            openInfo.m_PageInfos.Add(page05);

            // The read flag is saved only in this completion callback, so the tutorial keeps
            // appearing on later opens until the talk has been finished once.
            ui_SimpleTalk.Open(openInfo, () =>
            {
                // チュートリアルは一回でいいので破棄する
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_AGENCY_FIRST);

                // The talk view is destroyed before the help page opens, so the help page does not
                // sit under it.
                DestroySimpleTalk();
                OpenDescription();
            });

        }

        //----------------------------------------
        // 交換可能なカード
        //----------------------------------------

        /// <summary>
        /// 交換可能リストを生成
        /// </summary>
        private void GeneratePrizeList()
        {
            // フロントコライダーセット
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            // 送信
            Singleton<NetworkManager>.I.Request<CardTradeListModel>(CardTradeListModel.URL, (ret) =>
            {
                // 返事
                switch (ret.Error)
                {
                    // The master data must be stored before OpenCardTradePrizeList, which reads
                    // it. The collider is cleared only after the list has opened.
                    case App.Network.Error.None:
                        {
                            // マスタデータを保存
                            m_CardTradeMaster = ret.result;

                            // 各マスターから生成
                            OpenCardTradePrizeList();

							// フロントコライダー解除
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        }
                        break;

                    default:
                        // エラー
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						   (sel) =>
						   {
							   // Yes resends the list request, which turns the collider on again.
							   // No clears it and changes the scene to Fatal.
							   if (sel == Dialog.Result.Yes)
							   {
								   GeneratePrizeList();
							   }
							   else
							   {
								   Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								   // No の場合は情報取得失敗してるのでタイトルに戻す
								   SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							   }
						   }
					   );
                        break;
                }
            });
        }

        /// <summary>
        /// カード交換リストを生成
        /// </summary>
        private void OpenCardTradePrizeList()
        {
            // Without a trade list nothing is shown and the method returns early.
            if (this.m_CardTradeMaster.tradeList == null)
            {
                return;
            }

            var ListView = owner.m_CardTradePrizeList;
            if (ListView == null)
            {
                return;
            }

            // 選択状態をクリアしておく
            this.m_SelectedPrize = null;


            // 表示用のパラメータに詰める
            var tempUnitList = new List<UnitModel.Param>();
            // Each card is wrapped in a UnitModel.Param with no weapon, because the list view
            // takes units. Three cards give three entries.
            foreach(CardModel.Param c in this.m_CardTradeMaster.tradeList)
            {
                var p = new UnitModel.Param();
                p.Card = c;
                p.Weapon = null;
                tempUnitList.Add(p);
            }

            // 入力ブロック解除
            owner.SetOverAll(false);

            // 選択肢リストの表示
            ListView.gameObject.SetActive(true);



            // カード選択時
            System.Action<UnitModel.Param> card_selected = (selectUnit) =>
            {
                // 選択肢リストから選んだものを保存
                if(selectUnit == null) // Noneは選ばれてない状態
                {
                    // A null selection means the player left without choosing, so the state goes
                    // back to InnTop.
                    owner.m_StateContext.ChangeState(State.InnTop);
                }
                else // カード選択
                {
                    // 選択したカードを保存
                    this.m_SelectedPrize = selectUnit.Card;

                    // 選択画面を閉じる
                    CloseCardTradePrizeList();

                    // 素材選択に遷移
                    ProcSelectMaterials();
                }
                
            };

            // 説明クリック時のコールバック
            ListView.m_OnClickDescription = () =>
            {
                // The help button opens the same notification page as the end of the tutorial.
                OpenDescription();
            };

            // カード素材に必要な枚数をセット
            ListView.TradeMaterialCount = this.m_CardTradeMaster.materialCnt;

            // 商品説明文
            if(string.IsNullOrEmpty(this.m_CardTradeMaster.description))
            {
                ListView.TradeDescription = string.Empty;
            }
            else
            {
                // Turns the two-character sequence backslash-n from the server text into real line
                // breaks, so "a\nb" shows as two lines.
                ListView.TradeDescription = this.m_CardTradeMaster.description.Replace("\\n", "\n");
            }


            // 入力コールバックを指定して表示する
            ListView.Open(tempUnitList, card_selected);

            //----------------------------------------
            // チュートリアル
            //----------------------------------------
            OpenTutorial();
        }


        /// <summary>
        /// 交換対象の選択肢リストを閉じる
        /// </summary>
        public void CloseCardTradePrizeList()
        {
            // This is null-safe and is called from Close, from InitTradePrizeList and after a
            // prize is chosen, so it may run on a list that is already hidden.
            var ListView = owner.m_CardTradePrizeList;
            if (ListView != null)
            {
                ListView.Clear();
                ListView.gameObject.SetActive(false);
            }
        }

        //----------------------------------------
        // 交換対象選択一覧系
        //----------------------------------------

        /// <summary>
        /// 交換に必要な素材の候補を初期化
        /// </summary>
        public void InitTradeMaterialCandidate()
        {
            // The candidate lists are created on first use and emptied on later calls, so
            // OpenTradeMaterialList finds them non-null once this has run.
            if(this.m_UnitTradeCandidates == null)
            {
                this.m_UnitTradeCandidates = new List<UnitModel.Param>();
            }
            this.m_UnitTradeCandidates.Clear();

            if(this.m_ItemTradeCandidates == null)
            {
                this.m_ItemTradeCandidates = new List<ItemModel.Param>();
            }
            this.m_ItemTradeCandidates.Clear();


            // 素材一覧を閉じておく
            CloseCardTradeMaterialList();
        }

        /// <summary>
		/// 交換に必要な素材の候補を生成
        /// </summary>
        public void GenerateMaterialCandidate()
        {
            //----------------------------------------
            // 交換に必要ならユニットのリストを生成 

            // フィルタリングして作る先の一時リスト
            var tempUnitCandidates = new List<UnitModel.Param>();
            // Holds the card ids already taken, so only the first unit of each cId across all
            // decks is kept.
            var workCIdList = new List<int>();

            // 取得済みのカードを取得
            foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
            {
                foreach(UnitModel.Param unit in deck.units)
                {
					// 主従判定入っているのでここでは全て渡して問題ない
					if(unit.Card.rar >= this.TradableRarity && !workCIdList.Contains(unit.Card.cId))
					{
						// With TradableRarity 4, units whose cards have cId 10 at rar 5, cId 10 at
						// rar 5 and cId 11 at rar 3 yield one candidate: the first cId 10 unit.
						tempUnitCandidates.Add(unit);
						workCIdList.Add(unit.Card.cId);
					}
                }
            }
            // Clears IsInDeckMember on the candidates' cards before marking them. This writes to
            // the Card objects the decks share.
            tempUnitCandidates.ForEach(u => u.Card.IsInDeckMember = false);
            foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
			{
				// A candidate is marked as a deck member when its card's UcId matches the UcId of
				// any unit in any deck's HandUnits.
				foreach (UnitModel.Param u in deck.HandUnits)
				{
					IEnumerable<UnitModel.Param> linq = tempUnitCandidates.Where(unit => unit.Card.UcId == u.UcId);
					if (linq != null)
					{
						List<UnitModel.Param> result = linq.ToList<UnitModel.Param>();
						result.ForEach(i => i.Card.IsInDeckMember = true);
					}
				}
			}

            // 共有の変数に持っておく
            this.m_UnitTradeCandidates.Clear();
            // Candidates are copied into the shared list that OpenTradeMaterialList passes to the
            // view.
            this.m_UnitTradeCandidates.AddRange(tempUnitCandidates);


            
            //----------------------------------------
            // 交換に必要ならアイテムのリストを作る
            var tradeItems = Singleton<GlobalDataManager>.I.m_Player.stockItems.Where(item => this.m_CardTradeMaster.materialItemIds.Contains(item.iId));
            // Item candidates are the player's stock items whose iId appears in the master's
            // materialItemIds.
            this.m_ItemTradeCandidates.Clear();
            this.m_ItemTradeCandidates.AddRange(tradeItems);
        }

        /// <summary>
        /// カード素材一覧を閉じる
        /// </summary>
        public void CloseCardTradeMaterialList()
        {
            // This is null-safe, so it can run when no material list was opened.
            var ListView = owner.m_CardTradeMaterialList;
            if (ListView != null)
            {
                ListView.Clear();
                ListView.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 素材選択一覧を表示
        /// </summary>
        public void OpenTradeMaterialList()
        {
            // Both candidate lists must exist, so InitTradeMaterialCandidate has to run first, as
            // ProcSelectMaterials does.
            if(this.m_UnitTradeCandidates == null || this.m_ItemTradeCandidates == null)
            {
                return;
            }

            // A missing view returns before the input block is lifted.
            var ListView = owner.m_CardTradeMaterialList;
            if(ListView == null)
            {
                return;
            }

            // 入力ブロック解除
            owner.SetOverAll(false);

            // リストの表示
            ListView.gameObject.SetActive(true);

            // カード素材に必要な枚数をセット
            ListView.MaterialCount = this.m_CardTradeMaster.materialCnt;

            // リスト表示
            System.Action<List<CardTradeMaterial>> selected = (materials) =>
            {
                // If the selection is null or has fewer than materialCnt entries, the list closes
                // and prize selection starts again, which requests the trade list from the server
                // anew. With materialCnt 3, two picks go back and three go on to OpenDetail.
                if (materials == null || materials.Count < this.m_CardTradeMaster.materialCnt)
                {
                    ListView.Clear();
                    ListView.gameObject.SetActive(false);

                    // ProcSelectPrize resets both lists before requesting the trade list again.
                    ProcSelectPrize();
                }
                else
                {
                    //詳細確認へ
                    this.OpenDetail(materials);
                }
            };

            // リストの表示
            ListView.Open(this.m_UnitTradeCandidates, this.m_ItemTradeCandidates, selected);
        }
    }
    #endregion
    //----------------------------------------

}

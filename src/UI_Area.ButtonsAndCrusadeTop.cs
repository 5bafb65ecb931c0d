/*
 * Handles the area screen's button presses and its crusade top page. OnButton dispatches on the
 * pressed GameObject's name to place changes, scene changes, coop room handling, deck confirmation
 * and quest generation. The crusade entry points each fetch server data before showing UI, and
 * every request shares one error pattern: Yes retries the same request with the same callback, and
 * any other answer moves to the Fatal scene. Crusade state lives in
 * GlobalDataManager.m_CrusadeStatus and the isOpenCrusade flag. The two timer coroutines poll that
 * status every 0.2 seconds and stop once CloseCrusadeTOP clears isOpenCrusade, which it does along
 * with destroying boss, reward and background objects and unloading assets loaded under
 * m_PlaceCrusade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;
using UnityEngine;

public partial class UI_Area : UIController {

	/// <summary>
	/// Asks every friend list item to switch which info it shows, and does nothing when the friend
	/// panel or its item list is not set up yet.
	/// </summary>
	private void ChangeHelperInfo() {
		if ( m_FriendInfo == null ) return;

		List<UI_FriendListItem> list = m_FriendInfo.m_FriendListItems;
		if ( list == null ) return;

		list.ForEach( ite => ite.ChangeInfoType() );
	}

	/// <summary>
	/// Routes a click by the exact name of the pressed GameObject, so renaming a button in the
	/// scene disconnects it; names that match no case are ignored.
	/// </summary>
	public void OnButton( GameObject buttonObj ) {
		switch ( buttonObj.name ) {
		case "Button Change Friend Info":
			ChangeHelperInfo();
			break;
		case "Location Image":
			OpenLinkLocationImage();
			break;
		case "Button (btn_back) Map":
			Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.World );
			break;
		case "Button (btn_back) EventExit":
			Singleton<GlobalDataManager>.I.SetCurrentAreaFromPost();
			Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Area );
			break;
		case "Button (btn_back) Location":
			// The location counts as an event location only when an event is current and one of
			// its entries has the same locationId as the current location; back then goes to event
			// selection instead of the map.
			bool isEventLocation = ( Singleton<GlobalDataManager>.I.m_CurrentEvent != null && Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Find( e => e.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId ) != null );
			if ( isEventLocation ) {
				ChangePlace( Place.EventSelect );
			} else {
				ChangePlace( Place.Map );
			}
			break;
		case "Button (btn_back) Friend":
			ChangePlace( Place.Location );
			break;
		case "Button (btn_back) EventSelect":
			ChangePlace( Place.Map );
			break;
		case "Button (btn_coop_no)":	// ＮＰＣ同行設定
			bool isChange = false;
			// OnCancel reports through isChange whether a room master setting was undone; when it
			// was not, the screen stays where it is.
			m_CoopInfo.OnCancel( out isChange );
			if ( isChange ) {
				// ルームマスター設定をキャンセルした場合
				if ( m_isOpenMapCoop ) {
					// マップ画面から設定した時はマップ画面に戻る
					ChangePlace( Place.Map );
				}
				else if ( Singleton<CoopManager>.I.IsRoomOwner() == true && m_isBackToMapFromCoopRoom == false ) {
					// Room owners who did not arrive through the Button Coop path return to friend
					// selection; everyone else falls through to the map.
					ChangePlace( Place.Friend );
				}
				else {
					ChangePlace( Place.Map );
				}
			}
			break;
		case "Coop QuestInfo":
			m_CoopInfo.ShowQuestDetail();
			break;
		case "Coop QuestInfo Detail":
			m_CoopInfo.ShowQuestInfo();
			break;
		case "Button (btn_back) Deck":
			// Set before the deck number update is sent and not cleared on this path; the place
			// changes only when the request succeeds, so a failure leaves the player on the deck
			// screen.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			RequestDeckNoUpdate( ( bool isSuccess ) => {
				if ( isSuccess ) {
					// Outside both the tutorial and the guild end stage the player goes back to
					// location selection, otherwise to friend selection.
					if ( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() == false && Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() == false ) {
						ChangePlace( Place.Location );
					}
					else {
						ChangePlace( Place.Friend );
					}
				}
			});
			break;
		case "Button (btn_challenge) Deck":
			// During the in-game character change tutorial only deck 0 may start the quest; any
			// other deck shows a one page talk and sends no request.
			if ( Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameCharaChangeTutorial() == true && m_DeckInfo.m_CurrentDeckNo != 0 ) {
				// エリア変更の説明を出す
				UI_SimpleTalk ui = CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent );
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
				page.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_AREA_CHANGE_WARN );
				page.SetCharacter( 10400010 );
				openInfo.m_PageInfos.Add( page );
				ui.Open( openInfo, () => {
					DestroySimpleTalk();
				});
			}
			else {
				// Marks the session offline before building the quest generate form.
				Singleton<NetworkManager>.I.m_IsOnlineMode = false;

				QuestGenerateModel.RequestSendForm form = new QuestGenerateModel.RequestSendForm();
				form.qt		= QuestGenerateModel.CreateQuestToken();
				form.qid	= Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
				form.did	= m_DeckInfo.m_CurrentDeckNo;
				// With no helper chosen, the friend id, card id and weapon id are all sent as 0.
				if ( Singleton<GlobalDataManager>.I.m_HelperInfo != null ) {
					form.fid	= Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
					form.fcid	= Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
					form.fwid	= Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Weapon.wId;
				}
				else {
					form.fid	= 0;
					form.fcid	= 0;
					form.fwid	= 0;
				}
				// The saved difficulty applies only outside event mode; in event mode 0 is sent.
				form.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode == false
						? 
						Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue
						:
						0;

				RequestQuestGenerate( form );
			}
			break;
		case "Button (btn_coop_yes)":		// ＮＰＣ同行設定
			m_CoopInfo.OnButton();
			break;
		case "Button (btn_chat_global)":		// 全体チャット
			m_CoopInfo.OnGlobalChatButton();
			break;
		case "Button (btn_coop_invite)":		// パーティに誘う
			m_CoopInfo.OpenInviteToMulti();
			break;
		case "Button (btn_change) Coop":	// パーティ編成
			m_CoopInfo.ChangeParty();
			break;
		case "Button Change Location":
			// ChangeQuestViewMode gets the next index and its result is written back, so each
			// press steps the shown parameter forward by whatever rule that method applies.
			m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode( m_LocationInfo.m_ShowParamIndex + 1 );
			break;
		case "DeckSelect QuestInfo":		// クエストの詳細表示
			m_DeckInfo.ShowQuestDetail();
			break;
		case "DeckSelect QuestInfo Detail":		// クエストの詳細表示
			m_DeckInfo.ShowQuestInfo();
			break;
		case "Button Coop":
			// ルームマスター権限なしの場合、ルームに入ってから遷移する
			m_isBackToMapFromCoopRoom = true;
			// On a successful join the room's quest and location become the current ones before
			// the coop place opens; a missing lobby leads to creating a room from the player's own
			// quests when the area allows coop.
			m_CoopInfo.JoinNormalRoom( ( ret ) => {
				switch ( ret ) {
				case Error.None:
					Singleton<CoopManager>.I.IsCoop = true;
					SetCoopLocation( Singleton<CoopManager>.I.RoomInfo.locationInfo );
					Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
					Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
					ChangePlace( Place.Coop );
					break;
				case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
					{
						// 参加可能なロビーがない場合は条件をみたす自分のクエストをルームを作成する
						if ( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.IsEnableCoop ) {
							QuestModel.Param sendQuest = null;
							Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests.ForEach( ite => {
								// Locked quests, quests not shown for coop, or epic are
								// skipped. Among the rest, a lower QuestStatus takes over,
								// otherwise, at equal status, a higher questId does.
								if ( ite.QuestStatus == QuestModel.Param.Status.Lock ) return;
								if ( ite.IsShowCoop == false ) return;
								if ( ite.IsEpic == true ) return;

								// Example: two unlocked, non-epic coop quests of equal status with
								// ids 101 and 105 leave 105 chosen, while a quest with a lower
								// status would replace either.
								if ( sendQuest == null ) {
									sendQuest = ite;
								} else if ( ite.QuestStatus < sendQuest.QuestStatus ) {
									sendQuest = ite;
								} else if ( ite.QuestStatus == sendQuest.QuestStatus && ite.questId > sendQuest.questId ) {
									// より進んだクエストの場合
									sendQuest = ite;
								}
							} );
							if ( sendQuest != null ) {
								// The chosen quest becomes current before CreateRoom is called.
								Singleton<GlobalDataManager>.I.m_CurrentQuest = sendQuest;
								m_CoopInfo.CreateRoom( ( retCreate ) => {
									if ( retCreate == Error.None ) {
										Singleton<CoopManager>.I.IsCoop = true;
										m_isBackToMapFromCoopRoom = true;
										ChangePlace( Place.Coop );
									}
									else {
										Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_FAILED_CREATE_PARTY ), null, false );
									}
								} );
							}
							else {
								Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_FAILED_CREATE_PARTY ), null, false );
							}
						}
						else {
							Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_COOP_SEARCH_NOT_FOUND_LOBBY ), null, false );
						}
					}
					break;
				// Any other join error shows the same no-lobby message as an area without coop.
				default:
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_COOP_SEARCH_NOT_FOUND_LOBBY ), null, false );
					}
					break;
				}
			});
			break;

		case "Button (btn_back) Crusade":
			CloseCrusadeTOP();
			break;

		// Goes to the town scene only when the explore tutorial is pending and town is enabled for
		// it; otherwise straight to explore.
		case "Button Explore":
			if (Singleton<GlobalDataManager>.I.exploreTutorial &&
				Singleton<GlobalDataManager>.I.EnableExploreTutorialTown)
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town);
			}
			else
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Explore);
			}
			break;
		}
	}

	/// <summary>
	/// Tears down the crusade page: destroys boss and reward objects, unloads what was loaded under
	/// m_PlaceCrusade, clears the lists, destroys the background, resets the crusade flags, and
	/// returns to the map with the map character and epic boss reanimated.
	/// </summary>
	private void CloseCrusadeTOP() {
		foreach ( GameObject gObj in m_CrusadeInfo.m_BossMonsters ) {
			GameObject.DestroyImmediate( gObj );
		}
		foreach ( GameObject gObj in m_CrusadeInfo.RewardObjs ) {
			GameObject.DestroyImmediate( gObj );
		}

		if ( Singleton<ResourceManager>.IsValid() )
		{
			Singleton<ResourceManager>.I.Unload( m_PlaceCrusade ) ;
			Singleton<ResourceManager>.I.CheckRemoveAllAsset();
			Util.GCCollect();
		}
		// The lists are cleared only after their objects are destroyed; clearing first would lose
		// the references and leave the objects in the scene.
		m_CrusadeInfo.m_BossMonsters.Clear();
		m_CrusadeInfo.RewardObjs.Clear();
		if ( m_CrusadeInfo.m_BackgroundObj != null ) {
			GameObject.DestroyImmediate( m_CrusadeInfo.m_BackgroundObj.gameObject );
			m_CrusadeInfo.m_BackgroundObj = null;
		}
		// Clearing isOpenCrusade ends updateResetTime and updateEndTime on their next pass, and
		// lets OnButtonCrusade open the page again.
		isOpenCrusade = false;
		Singleton<GlobalDataManager>.I.isCrusade = false;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isCrusadeMode = false;

		ChangePlace( Place.Map );

		if ( m_MapInfo.m_EpicBoss != null ) {
			m_MapInfo.m_EpicBoss.animation.Play( m_CrusadeBossAnimationName );
		}
		// Puts the map character back into an idle animation chosen from its card motion type,
		// weapon and job style scene, storing the chosen name in currentAnimationName.
		Motion.CrossFadeIdleForInn(
			0,
			m_MapInfo.m_Character.animation, 
			(int)m_MapInfo.m_Character.unit.Card.motionType,
			m_MapInfo.m_Character.EquipWeapon.type,
			m_MapInfo.m_Character.jobStyleScene,
			ref m_MapInfo.m_Character.currentAnimationName 
		);
	}

	// 合戦トップ
	public void OnButtonCrusade() {
		// Runs only for a known crusade event; isOpenCrusade is set before the request, so
		// repeated taps while it is pending send nothing more.
		if ( Singleton<GlobalDataManager>.I.crusadeEventId > 0 && !isOpenCrusade ) {
			isOpenCrusade = true;
			RequestCrusadeEvent( () => {
				ChangePlace( Place.Crusade );
			});
		}
	}
	// パーティ編成
	public void OnButtonCrusadeParty() {
		// Same guard pattern for party editing with isOpenCrusadeParty; EditCrusadeParty runs only
		// when RequestCrusadeCards calls back, which happens only while the crusade is open and
		// the player has crusade cards.
		if ( Singleton<GlobalDataManager>.I.crusadeEventId > 0 && !isOpenCrusadeParty ) {
			isOpenCrusadeParty = true;
			RequestCrusadeCards( () => {
				EditCrusadeParty();
			});
		}
	}
	// 合戦リセット
	public void OnButtonCrusadeReset() {
		if ( Singleton<GlobalDataManager>.I.crusadeEventId > 0 ) {
			// The background collider is shown while the confirm dialog is open and hidden on
			// either answer; only Yes sends the reset.
			m_CrusadeInfo.m_ColliderBG.gameObject.SetActive( true );
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CRUSADE_RESET_START ), ( Dialog.Result sel ) => {
				m_CrusadeInfo.m_ColliderBG.gameObject.SetActive( false );
				if ( sel == Dialog.Result.Yes ) {
					RequestCrusadeReset();
				}
			}, false );
		}
	}
	// 報酬一覧
	public void OnButtonCrusadeReward() {
		// Needs a ranking id, and the null check on m_CrusadeReward keeps a second window from
		// opening; the close callback destroys it and sets it to null so the next tap can open it
		// again.
		if ( Singleton<GlobalDataManager>.I.m_CrusadeStatus.rankingId > 0 && m_CrusadeReward == null ) {
			m_CrusadeInfo.m_ColliderBG.gameObject.SetActive( true );
			m_CrusadeReward         = GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_GuildRankingReward" ) ) as GameObject;
			m_CrusadeReward.transform.parent           = this.gameObject.transform;
			m_CrusadeReward.transform.localScale       = Vector3.one;
			m_CrusadeReward.transform.localPosition    = Vector3.zero;

			UI_GuildRankingReward deckrewardWindow = m_CrusadeReward.GetComponent<UI_GuildRankingReward>();
			deckrewardWindow.m_OnClose      = () => {
				m_CrusadeInfo.m_ColliderBG.gameObject.SetActive( false );
				Destroy( m_CrusadeReward );
				m_CrusadeReward = null;
			};
			deckrewardWindow.Open( Singleton<GlobalDataManager>.I.m_CrusadeStatus.rankingId );
		}
	}
	// 合戦説明
	public void OnButtonCrusadeInfo() {
		// Opens only when both the title and the message are non empty.
		if ( !string.IsNullOrEmpty ( Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.infoMessage )
		  && !string.IsNullOrEmpty( Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.infoTitle ) )
		{
			m_CrusadeInfo.m_ColliderBG.gameObject.SetActive( true );
			Singleton<UIManager>.I.CommonUI.OpenScrollDialog(
				  Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.infoTitle
				, Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.infoMessage
				, () => {
					m_CrusadeInfo.m_ColliderBG.gameObject.SetActive( false );
				});
		}
	}

	// 合戦情報の取得
	private void RequestCrusade( System.Action onComplete = null ) {
		Singleton<NetworkManager>.I.Request<CrusadeModel>( CrusadeModel.URL, ( ret ) => {
			switch ( ret.Error ) {
				case Error.None:
					// Stores the event id that the crusade buttons compare against 0 and that
					// RequestCrusadeReset sends.
					Singleton<GlobalDataManager>.I.crusadeEventId = ret.result.eventId;
					if ( onComplete != null ) {
						onComplete();
					}
				break;
				default: {
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( Dialog.Result sel ) => {
						if ( sel == Dialog.Result.Yes ) {
							RequestCrusade( onComplete );
						}
						else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
				}
				break;
			}
		});
	}

	// 合戦情報の取得
	private void RequestCrusadeEvent( System.Action onComplete = null ) {
		Singleton<NetworkManager>.I.Request<CrusadeEventModel>( CrusadeEventModel.URL, ( ret ) => {
			switch ( ret.Error ) {
				case Error.None:
					// Status is stored before the coroutines start, since both read
					// GlobalDataManager.m_CrusadeStatus rather than this result.
					Singleton<GlobalDataManager>.I.m_CrusadeStatus = ret.result.crusadeStatus;
					// When reset is not yet allowed, the label shows and the button stays disabled
					// until updateResetTime sees CanReset and re-enables it.
					if ( !ret.result.crusadeStatus.eventInfo.CanReset ) {
						m_CrusadeInfo.m_ResetLabel.enabled = true;
						m_CrusadeInfo.m_ResetButton.isEnabled = false;
						StartCoroutine( updateResetTime() );
					} else {
						m_CrusadeInfo.m_ResetLabel.enabled = false;
						m_CrusadeInfo.m_ResetButton.isEnabled = true;
						m_CrusadeInfo.m_ResetTime.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CRUSADE_RESET_MESSAGE );
					}
					if ( ret.result.crusadeStatus.eventInfo.IsOpenCrusade ) {
						StartCoroutine( updateEndTime() );
					}
					if ( onComplete != null ) {
						onComplete();
					}
					break;
				default: {
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( Dialog.Result sel ) => {
						if ( sel == Dialog.Result.Yes ) {
							RequestCrusadeEvent( onComplete );
						}
						else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
				}
				break;
			}
		});
	}
	// リセットタイマー
	private IEnumerator updateResetTime() {
		// Exits at once if the page is closed or no status exists; otherwise it refreshes the
		// countdown text every 0.2 seconds.
		if ( !isOpenCrusade ) {
			yield break;
		}
		if ( Singleton<GlobalDataManager>.I.m_CrusadeStatus == null ) {
			yield break;
		}
		while (true) {
			if ( !isOpenCrusade ) {
				yield break;
			}
			// Once reset is allowed, the message and button are set and the loop ends; it does not
			// watch for reset becoming unavailable again.
			if ( Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.CanReset ) {
				// リセット可能
				m_CrusadeInfo.m_ResetTime.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CRUSADE_RESET_MESSAGE );
				m_CrusadeInfo.m_ResetButton.isEnabled = true;
				yield break;
			}
			TimeSpan time = Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.RemainingResetTime;
			m_CrusadeInfo.m_ResetTime.text = GetRemainingTimeString( time );

			yield return new WaitForSeconds( 0.2f );
		}
	}
	// 合戦開催終了タイマー
	private IEnumerator updateEndTime() {
		// Unlike updateResetTime, it checks isOpenCrusade only inside the loop, though that check
		// comes on the very first pass.
		if ( Singleton<GlobalDataManager>.I.m_CrusadeStatus == null ) {
			yield break;
		}
		while (true) {
			if ( !isOpenCrusade ) {
				yield break;
			}
			if ( !Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.IsOpenCrusade ) {
				// A literal text is shown here rather than a message from MessageManager.
				m_CrusadeInfo.m_EventEndTime.text = "Crusade End";
				yield break;
			}
			TimeSpan time = Singleton<GlobalDataManager>.I.m_CrusadeStatus.eventInfo.RemainingEndTime;
			m_CrusadeInfo.m_EventEndTime.text = GetRemainingTimeString( time );
			yield return new WaitForSeconds( 0.2f );
		}
	}
	// 合戦時間リセット文字列取得
	public static string GetRemainingTimeString( TimeSpan time ) {
		// Builds at most two units, from largest down, skipping units that are 0; seconds are
		// added only if fewer than two units were written. Example: 2 days 0 hours 4 minutes gives
		// days and minutes, 3 minutes 12 seconds gives minutes and seconds, and a zero span gives
		// only 0 seconds. Every unit but seconds ends with a space.
		int		counter	= 0;
		string	restStr	= string.Empty;
		if ( 0 < time.Days ) {
			restStr += time.Days.ToString() + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TIME_DAY ) + " ";
			counter++;
		}
		if ( 2 > counter && 0 < time.Hours ) {
			restStr += time.Hours.ToString() + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TIME_HOUR ) + " ";
			counter++;
		}
		if ( 2 > counter && 0 < time.Minutes ) {
			restStr += time.Minutes.ToString() + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TIME_MINUTE ) + " ";
			counter++;
		}
		if ( 2 > counter ) {
			restStr += time.Seconds.ToString("f0") + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TIME_SECOND );
		}
		return restStr;
	}

	// パーティ編成一覧の取得
	private void RequestCrusadeCards( System.Action onComplete = null ) {
		Singleton<NetworkManager>.I.Request<CrusadeCardListModel>( CrusadeCardListModel.URL, ( ret ) => {
			switch ( ret.Error ) {
				case Error.None:
					// Cards, deck and weapons are stored before the open check, so they update
					// even when editing is refused.
					Singleton<GlobalDataManager>.I.m_Player.crusadeCards	= ret.result.crusadeCards;
					Singleton<GlobalDataManager>.I.m_Player.crusadeDeck		= ret.result.deck;
					Singleton<GlobalDataManager>.I.m_Player.crusadeWeapons	= ret.result.crusadeWeapons;
					// An isOpenInGame other than 1 shows a notice and never calls onComplete; with
					// cards present the callback runs, and with none the player gets the
					// registration message instead.
					if ( ret.result.isOpenInGame != 1 ) {
						// 合戦時間外
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CRUSADE_NOT_OPEN_INGAMEP ), ( Dialog.Result sel ) => {
							// パーティ編成不可		(ok以外なし)
						}, false );
					}
					else if ( Singleton<GlobalDataManager>.I.m_Player.crusadeCards.Count > 0 ) {
						// 合戦中
						if ( onComplete != null ) {
							onComplete();
						}
					}
					else {
						// 参戦登録
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CRUSADE_NOT_GO_PARTY_EDIT ), ( Dialog.Result sel ) => {
							// パーティ編成不可		(ok以外なし)
						}, false );
					}
					break;
				default: {
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( Dialog.Result sel ) => {
						if ( sel == Dialog.Result.Yes ) {
							RequestCrusadeCards( onComplete );
						}
						else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
				}
				break;
			}
		});
	}
	private void RequestCrusadeReset() {
		CrusadeResetSendModel send = new CrusadeResetSendModel();
		send.eventId		= Singleton<GlobalDataManager>.I.crusadeEventId;
		Singleton<NetworkManager>.I.Request<CrusadeResetSendModel,CrusadeResetModel>( CrusadeResetModel.URL, send, ( CrusadeResetModel ret ) => {
			switch ( ret.Error ) {
				case Error.None:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CRUSADE_RESET_END ), ( Dialog.Result sel ) => {
					}, false );
					// Old boss and reward objects are destroyed and the lists cleared before the
					// status is fetched again, so the rebuild starts empty.
					foreach ( GameObject gObj in m_CrusadeInfo.m_BossMonsters ) {
						GameObject.DestroyImmediate( gObj );
					}
					foreach ( GameObject gObj in m_CrusadeInfo.RewardObjs ) {
						GameObject.DestroyImmediate( gObj );
					}
					m_CrusadeInfo.m_BossMonsters.Clear();
					m_CrusadeInfo.RewardObjs.Clear();
					// Rebuild order: refresh the status, fill info, reward and progress, load boss
					// data, then create each boss once loading ends.
					RequestCrusadeEvent( () => {
						m_CrusadeInfo.SetInfo();
						m_CrusadeInfo.SetReward();
						m_CrusadeInfo.SetProgress();
						// 各クエストのボスモンスター情報の読み込み
						StartCoroutine( LoadAsyncCrusadeTopData( () => {
							foreach ( CrusadeBosssInfo monsterInfo in Singleton<GlobalDataManager>.I.m_CrusadeStatus.bossMonster.infos ) {
								// 表示
								StartCoroutine( CreateCrusadeBoss( monsterInfo ) );
							}
						}));
					});
				break;
				default: {
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( Dialog.Result sel ) => {
						if ( sel == Dialog.Result.Yes ) {
							RequestCrusadeReset();
						}
						else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
				}
				break;
			}
		});
	}

	/// <summary>
	/// Loads the background prefab under m_PlaceCrusade, so the unload in CloseCrusadeTOP releases
	/// it. The instance is parented under the background root with unit scale and zero position,
	/// and CloseCrusadeTOP destroys it through m_BackgroundObj.
	/// </summary>
	private void PlayBackground() {
		var path = "Area/Crusade/UI_CrusadeBg.prefab";

		Singleton<ResourceManager>.I.LoadAsyncRequest( path, m_PlaceCrusade, ( AssetModel asset ) => {
			backgourndPrefab = asset.asset as GameObject;
			var background = GameObject.Instantiate( backgourndPrefab ) as GameObject;
			background.transform.parent		= m_CrusadeInfo.m_BackgroudRoot.transform;
			background.transform.localScale	= Vector3.one;
			background.transform.localPosition = Vector3.zero;
			m_CrusadeInfo.m_BackgroundObj = background;
		});
	}


	/// <summary>
	/// Waits half a second, then splits bosses by digits of their id. When the eighth digit from
	/// the right is 3, motions load by model id one boss at a time; when the fourth digit is 9,
	/// nothing loads here; all other ids are collected for one batched motion load. Example: id
	/// 30012345 / 10000000 = 3, so it takes the first branch. Model and animation loads follow,
	/// then onComplete.
	/// </summary>
	public IEnumerator LoadAsyncCrusadeTopData( System.Action onComplete = null ) {
		yield return new WaitForSeconds( 0.5f );
		List<int>		monsterIds	= new List<int>();
		foreach ( CrusadeBosssInfo monsterInfo in Singleton<GlobalDataManager>.I.m_CrusadeStatus.bossMonster.infos ) {
			if ( monsterInfo.id / 10000000 % 10 == 3 ) {
				yield return StartCoroutine( LoadMotionsEnemyHuman( monsterInfo.modelId ) );
			}
			else if ( monsterInfo.id / 1000 % 10 == 9 ) {
				// オーガ対応
			}
			else {
				// IndexOf keeps each id once, so bosses sharing an id share one load.
				if ( monsterIds.IndexOf( monsterInfo.id ) == -1 ) {	// 重複をまとめる
					monsterIds.Add( monsterInfo.id );
				}
			}
		}
		yield return StartCoroutine( Singleton<GlobalDataManager>.I.LoadMonsterMotions( monsterIds, null, false, this.m_PlaceCrusade ) );

		yield return StartCoroutine( LoadAsyncMonsters() );
		yield return StartCoroutine( LoadAsyncMonsterAnimations() );

		if ( onComplete != null ) {
			onComplete();
		}

	}

	public IEnumerator LoadMotionsEnemyHuman( int modelId ) {
		
		List<string>	paths	= new List<string>();
		// A temporary card with only the id, combo count and motion type set is used just to get
		// motion paths.
		CardModel.Param card = new CardModel.Param();
		card.cardId = modelId;
		card.comboNum = 1;
		// motionType is the eighth digit from the right of the model id, and weaponType below
		// takes the sixth; for example, 31200000 gives 3 and 2.
		card.motionType = card.cardId / 10000000 % 10;
		paths.AddRange( card.GetMotionPathInGame() );
		if ( modelId == 20600000 ) 
			paths.Add(card.GetMotionPathEventSitting());

		// 普通の戦闘中モーション追加
		int	weaponType = modelId / 100000 % 10;
		string animationName = Motion.GetAnimationNameByType( 0, 2, weaponType, CardModel.Param.JobStyleScene.Inn );
		string path	= "Character/Animations/Player/" + animationName + ".anim";
		paths.Add( path );

		// All paths are loaded in one request under m_PlaceCrusade, and the coroutine ends when
		// that load completes.
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( paths, m_PlaceCrusade, null ));
	}


}

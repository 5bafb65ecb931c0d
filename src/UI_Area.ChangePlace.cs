/*
 * Moves the area screen between its places (map, event select, location, helper list, deck, co-op
 * room, room search by number and crusade) with slide animations. For most targets it first builds
 * a start delegate that shows and fills the target panel and a completion delegate that refreshes
 * it and releases the SetOverAll flag. A switch on the target then picks an animation path from
 * m_CurrentPlace, which still holds the previous place until the last line. List item buttons call
 * ChangePlace again, so the method is re-entered from its own callbacks, and it reads and writes
 * shared GlobalDataManager state such as the current location, quest and helper.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area : UIController{
	/// <summary>
	/// Every setup runs inside animation callbacks that fire after this method has returned. Only
	/// the synchronous steps and the final m_CurrentPlace assignment happen during the call. The
	/// start and complete delegates are plain locals, so a delegate that is never invoked on the
	/// chosen path simply does nothing.
	/// </summary>
	private void ChangePlace(UI_Area.Place place)
	{
		// Every map shortcut button is hidden on every transition. Only the innermost map
		// completion callback turns them back on, so no other place ever shows them.
		this.DestroyFinger(true);
		this.m_MapInfo.m_ButtonWorld.gameObject.SetActive(false);
		this.m_MapInfo.m_ButtonEventExit.gameObject.SetActive(false);
		this.m_MapInfo.m_ButtonCoop.gameObject.SetActive(false);
		this.m_MapInfo.m_ButtonExplore.gameObject.SetActive(false);
		this.m_MapInfo.m_ButtonTownMission.gameObject.SetActive(false);
		// The difficulty buttons may be absent, hence the null checks. Any pending change on them
		// is cancelled before they are hidden, so a switch that is still in progress does not
		// continue while the map is hidden.
		if (this.difficultButton != null)
		{
			this.difficultButton.CancelChangeOutGame();
			this.difficultButton.gameObject.SetActive(false);
		}
		if (this.difficultBundleButton != null)
		{
			this.difficultBundleButton.CancelChangeOutGame();
			this.difficultBundleButton.gameObject.SetActive(false);
		}
		// This runs at the start of a map transition, before the outgoing animation. It leaves
		// only the map panel active and tears down the helper list, because the list is rebuilt
		// from scratch the next time the helper page opens.
		System.Action onStartToMap = delegate
		{
			this.SetOverAll(true);
			Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(true);
			this.m_CommonBG.SetActive(false);
			this.m_PlaceMap.SetActive(true);
			this.m_PlaceEventSelect.SetActive(false);
			this.m_PlaceLocation.SetActive(false);
			this.m_PlaceFriend.SetActive(false);
			this.m_PlaceDeck.SetActive(false);
			this.m_PlaceCoop.SetActive(false);
			this.m_PlaceSearchNum.SetActive(false);
			this.m_PlaceCrusade.SetActive(false);
			this.m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
			this.m_MapInfo.m_ButtonCrusade.gameObject.SetActive(false);
			foreach (UI_FriendListItem friendListItem in this.m_FriendInfo.m_FriendListItems)
			{
				// The button delegates are nulled before the object is destroyed, so the item no
				// longer holds closures that capture this controller. Unity destroys the object
				// only at the end of the frame.
				friendListItem.m_OnButton = null;
				friendListItem.m_OnButtonBG = null;
				UnityEngine.Object.Destroy(friendListItem.gameObject);
			}
			this.m_FriendInfo.m_FriendListItems.Clear();
			System.GC.Collect();
		};
		// This runs after the map has animated back in. It first drops the quest and event
		// location items and the location prefab left behind by the other pages. Then it runs a
		// chain of steps, where each step gets the next one as its continuation. The chapter
		// title, login stamp, daily bonus, mutual follow, graphics setting and talk event steps
		// therefore finish in that order before the camera intro starts.
		System.Action onCompleteToMap = delegate
		{
			this.ForceRefresh();
			foreach (UI_QuestListItem questListItem in this.m_LocationInfo.m_QuestListItems)
			{
				UnityEngine.Object.Destroy(questListItem.gameObject);
			}
			this.m_LocationInfo.m_QuestListItems.Clear();
			this.CleanUpLocationPrefab();
			foreach (UI_EventLocationListItem eventLocationListItem in this.m_EventSelectInfo.m_EventLocationListItems)
			{
				UnityEngine.Object.Destroy(eventLocationListItem.gameObject);
			}
			this.m_EventSelectInfo.m_EventLocationListItems.Clear();
			// The event banner stays disabled for the whole popup chain. It is enabled again only
			// once the location spawn step has finished.
			if (this.m_MapInfo.m_EventBanner != null)
			{
				this.m_MapInfo.m_EventBanner.SetEnable(false);
			}
			this.OccurChapterTitle(delegate
			{
				this.ShowLoginStamp(delegate
				{
					this.ShowDailyBobus(delegate
					{
						this.MutualFollow(delegate
						{
							this.ShowRecommendGraphicsSetting(delegate
							{
								this.ShowAreaTalkEvent(delegate
								{
									// The intro camera move takes 1.2 s after a 0.4 s delay on the
									// first visit for a given area and difficulty. The key
									// combines both values, so area 3 on Hard gives
									// "area_in_camera_3_hard". Once that key is recorded as read,
									// later visits use the shorter 0.72 s with a 0.2 s delay.
									float cameraTime = 1.2f;
									float cameraDelay = 0.4f;
									string difficultyKey = string.Empty;
									switch ((AreaModel.Param.Difficulty)Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue)
									{
									case AreaModel.Param.Difficulty.Normal:
										difficultyKey = "norm";
										break;
									case AreaModel.Param.Difficulty.Hard:
										difficultyKey = "hard";
										break;
									case AreaModel.Param.Difficulty.Nightmare:
										difficultyKey = "nitm";
										break;
									}
									int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
									string talkKey = string.Format("area_in_camera_{0}_{1}", areaId, difficultyKey);
									if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(talkKey))
									{
										cameraTime = 0.72f;
										cameraDelay = 0.2f;
									}
									else
									{
										// The key is stored on the first visit, so only that first
										// visit gets the slower camera.
										Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(talkKey);
									}
									this.MapInAnimationFirst(cameraTime, cameraDelay, delegate
									{
										this.ShowNotification(delegate
										{
											this.ShowRecommendUpdateVersion(delegate
											{
												this.ShowRecommendAdvancedRegister(delegate
												{
													this.AreaLocationSpawnStart(delegate
													{
														// This is the final step of the map chain. Here the
														// overlay is released and the shortcut buttons
														// hidden at the top of the method come back, each
														// one set by its own condition.
														this.SetOverAll(false);
														// Event areas show the event exit button in place of
														// the world button. Each of the two depends on the
														// tutorial allowing the world. The crusade button
														// appears only in non-event areas and only while a
														// crusade event id is set.
														if (Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent)
														{
															this.m_MapInfo.m_ButtonWorld.gameObject.SetActive(false);
															this.m_MapInfo.m_ButtonEventExit.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableWorld());
														}
														else
														{
															this.m_MapInfo.m_ButtonWorld.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableWorld());
															this.m_MapInfo.m_ButtonEventExit.gameObject.SetActive(false);
															if (Singleton<GlobalDataManager>.I.crusadeEventId > 0)
															{
																this.m_MapInfo.m_ButtonCrusade.gameObject.SetActive(true);
															}
														}
														bool isEnableCoop = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.IsEnableCoop;
														this.m_MapInfo.m_ButtonCoop.gameObject.SetActive(isEnableCoop);
														bool isExploreOpen = Singleton<GlobalDataManager>.I.isExploreOpen;
														bool isShowExploreShortCut = Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut;
														// The explore shortcut needs both the explore flag
														// on the global data and the matching config switch.
														// The town mission shortcut likewise needs both of
														// its flags.
														this.m_MapInfo.m_ButtonExplore.gameObject.SetActive(isExploreOpen && isShowExploreShortCut);
														bool isShowTownMission = Singleton<GlobalDataManager>.I.isShowTownMissionShortCut && Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut;
														this.m_MapInfo.m_ButtonTownMission.SetActive(isShowTownMission);
														// Only one of the two difficulty buttons is used.
														// IsSwitchBtnFlag selects the bundle button,
														// otherwise the single button is used. Either one
														// becomes visible only once the current area has
														// been cleared.
														if (Singleton<GlobalDataManager>.I.IsSwitchBtnFlag)
														{
															if (this.difficultBundleButton != null)
															{
																this.difficultBundleButton.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentArea.hasAreaCleard);
															}
														}
														else if (this.difficultButton != null)
														{
															this.difficultButton.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentArea.hasAreaCleard);
														}
														if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial())
														{
															this.CreateFinger(this.m_MapInfo.m_ButtonWorld.gameObject, true, true, false, 0f, 0f, string.Empty);
														}
														this.TutorialMapTalkEvent();
														this.TutorialMapFinger();
														if (this.m_MapInfo.m_EventBanner != null)
														{
															this.m_MapInfo.m_EventBanner.SetEnable(true);
														}
														// In the walk and deck tutorials the character walks
														// from the current location to the next one. At the
														// same time the map root slides so that the next
														// location lands at m_Ofs. This requires
														// m_AreaLocations to hold an entry at index
														// m_CurrentLocationNo + 1.
														int nextLocationNo = this.m_CurrentLocationNo + 1;
														if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWalkPlayer2ndQuestTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckSelectTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.IsWalkPlayer6thQuestTutorial())
														{
															this.WalkCharacter(this.m_CurrentLocationNo, nextLocationNo);
															// Unity's clipOffset is set to the negated root
															// position on every tween update and again on
															// completion. That way the clipping window stays put
															// while the map content moves under it.
															System.Action updateClip = delegate
															{
																this.m_MapInfo.m_3DRoot.clipOffset = -this.m_MapInfo.m_3DRoot.transform.localPosition;
															};
															// The target position is the negated offset of the
															// next location from m_Ofs. For example, a location
															// at (300, 100) with m_Ofs at (0, 0) moves the root
															// to (-300, -100).
															Vector3 rootPosition = (this.m_AreaLocations[nextLocationNo].transform.localPosition - this.m_Ofs) * -1f;
															iTween.MoveTo(this.m_MapInfo.m_3DRoot.gameObject, iTween.Hash(new object[]
															{
																"position",
																rootPosition,
																"islocal",
																true,
																"time",
																this.m_CameraTime,
																"delay",
																this.m_CameraDelay,
																"onupdate",
																updateClip,
																"oncomplete",
																updateClip
															}));
														}
														if (this.m_MapInfo.m_EventBanner != null)
														{
															this.m_MapInfo.m_EventBanner.SetEnable(true);
														}
														// While the guild tutorial is enabled but not
														// finished, the four guild tutorial flags are
														// cleared every time the map intro completes. The
														// guild_start flag is checked only after that
														// clearing.
														if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGuild())
														{
															Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("guild_start");
															Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("guild_join");
															Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("guild_create");
															Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("guild_quest_call");
														}
														if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGuild() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("guild_start"))
														{
															this.GuildTutorial();
														}
														// This is a one-time review dialog for area 2 once
														// the quest with id 7 there is cleared. The
														// "reviewlink" talk key is recorded before the
														// dialog opens, so later map entries skip it.
														if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId == 2)
														{
															QuestModel.Param clearedQuest = (from quest in Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests
															where quest.questId == 7 && quest.IsCleared
															select quest).FirstOrDefault<QuestModel.Param>();
															if (clearedQuest != null && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("reviewlink"))
															{
																Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk("reviewlink");
																GameObject reviewDialogObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_US/UI_ReviewDialog")) as GameObject;
																reviewDialogObject.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[6].transform;
																reviewDialogObject.transform.localScale = Vector3.one;
																reviewDialogObject.transform.localPosition = Vector3.zero;
																UI_ReviewDialog reviewDialog = reviewDialogObject.GetComponent<UI_ReviewDialog>();
																reviewDialog.Open();
															}
														}
													});
												});
											});
										});
									});
								});
							});
						});
					});
				});
			});
		};
		// The closures capture this local as a variable, not as a copy. Any delegate reads the
		// texture that was stored by the time it runs. It stays null if no preload has finished by
		// then.
		Texture preloadedEventBg = null;
		// This builds the event location list from the current event's locations. Old items are
		// destroyed first. Unless a branch that runs onStartToEventSelect reaches
		// onCompleteToEventSelect, the SetOverAll(true) set here is not lowered.
		System.Action onStartToEventSelect = delegate
		{
			this.SetOverAll(true);
			this.CleanUpLocationPrefab();
			this.m_CommonBG.SetActive(true);
			this.m_PlaceEventSelect.SetActive(true);
			this.m_PlaceLocation.SetActive(false);
			this.m_PlaceFriend.SetActive(false);
			this.m_PlaceDeck.SetActive(false);
			this.m_PlaceCoop.SetActive(false);
			this.m_PlaceSearchNum.SetActive(false);
			this.m_DropWeapon.gameObject.SetActive(false);
			Util.ClearPanelScroll(this.m_EventSelectInfo.m_EventLocationList, Vector3.zero);
			foreach (UI_EventLocationListItem eventLocationListItem in this.m_EventSelectInfo.m_EventLocationListItems)
			{
				UnityEngine.Object.Destroy(eventLocationListItem.gameObject);
			}
			this.m_EventSelectInfo.m_EventLocationListItems.Clear();
			if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count > 0)
			{
				if (Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Count > 0)
				{
					foreach (var indexedEvent in Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Select((LocationEventModel.Param v, int i) => new
					{
						v,
						i
					}))
					{
						GameObject listItemObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_EventLocationListItem")) as GameObject;
						listItemObject.transform.parent = this.m_EventSelectInfo.m_EventLocationList.transform;
						listItemObject.transform.localScale = Vector3.one;
						// Items stack downward from y = 160 in steps of 190. Index 0 sits at 160,
						// index 1 at -30 and index 2 at -220.
						listItemObject.transform.localPosition = Vector3.up * 160f + Vector3.down * 190f * (float)indexedEvent.i;
						UI_EventLocationListItem eventLocationListItem = listItemObject.GetComponent<UI_EventLocationListItem>();
						// Locked events get no callback. Area-change events switch the whole scene
						// to their area, but only when the area id is positive. Every other event
						// sets the current location, copies the event quest list into the location
						// page and moves to the Location place.
						if (indexedEvent.v.IsLockedEvent)
						{
							eventLocationListItem.Open(indexedEvent.v, null);
						}
						else if (indexedEvent.v.IsAreaChange)
						{
							eventLocationListItem.Open(indexedEvent.v, delegate(LocationEventModel.Param ret)
							{
								if (ret.GetAreaId > 0)
								{
									Singleton<GlobalDataManager>.I.m_ChangeAreaId = ret.GetAreaId;
									Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
								}
							});
						}
						else
						{
							eventLocationListItem.Open(indexedEvent.v, delegate(LocationEventModel.Param ret)
							{
								Singleton<GlobalDataManager>.I.m_CurrentLocation = ret;
								this.m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests;
								this.ChangePlace(UI_Area.Place.Location);
							});
						}
						this.m_EventSelectInfo.m_EventLocationListItems.Add(eventLocationListItem);
						// Only the first event supplies the page background. It is either an image
						// texture, which uses the preloaded texture if one is ready, or a location
						// prefab.
						if (indexedEvent.i == 0)
						{
							if (indexedEvent.v.IsEventBgImage())
							{
								this.LoadLocationImageTexture(this.m_EventSelectInfo, preloadedEventBg, indexedEvent.v, null);
							}
							else
							{
								this.LoadLocationPrefab(this.m_EventSelectInfo, indexedEvent.v);
							}
						}
					}
				}
			}
			else
			{
				// With no events, the page shows the advertise-not-found image instead of a list.
				this.LoadLocationImageTexture(this.m_EventSelectInfo, preloadedEventBg, null, LocationEventModel.Param.GetAdvertiseNotFoundImgPath());
			}
			// Each item's status comes only from the event quests whose locationId matches the
			// item's location.
			using (List<UI_EventLocationListItem>.Enumerator enumerator = this.m_EventSelectInfo.m_EventLocationListItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UI_EventLocationListItem item = enumerator.Current;
					bool isCompleted = false;
					QuestModel.Param.Status status = QuestModel.Param.Status.Normal;
					List<QuestModel.Param> questList = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests.FindAll((QuestModel.Param q) => q.locationId == item.EventLocation.locationId);
					List<QuestModel.Param> newQuests = questList.FindAll((QuestModel.Param q) => q.QuestStatus == QuestModel.Param.Status.New);
					List<QuestModel.Param> clearedQuests = questList.FindAll((QuestModel.Param q) => q.IsCleared);
					List<QuestModel.Param> halfwayQuests = questList.FindAll((QuestModel.Param q) => q.QuestStatus == QuestModel.Param.Status.ClearedHalfway);
					List<QuestModel.Param> incompleteQuests = questList.FindAll((QuestModel.Param q) => !q.IsComplete);
					// The checks run in this order. No quests gives Lock. Any new quest gives New.
					// Any quest that is uncleared or incomplete gives Normal. Otherwise any quest
					// cleared halfway gives ClearedHalfway, else ClearedComplete. For example,
					// three cleared and complete quests with one halfway give ClearedHalfway.
					if (questList.Count <= 0)
					{
						status = QuestModel.Param.Status.Lock;
					}
					else if (newQuests.Count > 0)
					{
						status = QuestModel.Param.Status.New;
					}
					else if (clearedQuests.Count < questList.Count || incompleteQuests.Count > 0)
					{
						status = QuestModel.Param.Status.Normal;
					}
					else if (halfwayQuests.Count > 0)
					{
						status = QuestModel.Param.Status.ClearedHalfway;
					}
					else
					{
						status = QuestModel.Param.Status.ClearedComplete;
					}
					// This flag is true only when every quest's sub missions are complete. With
					// zero quests the counts are 0 and 0, so a locked item still reports true.
					isCompleted = (questList.FindAll((QuestModel.Param q) => q.IsSubMissionComplete).Count == questList.Count);
					item.SetQuestStatus(status, isCompleted);
				}
			}
			this.m_EventSelectInfo.m_LabelNotFound.gameObject.SetActive(this.m_EventSelectInfo.m_EventLocationListItems.Count <= 0);
		};
		System.Action onCompleteToEventSelect = delegate
		{
			this.ForceRefresh();
			this.SetOverAll(false);
		};
		// This prepares the quest list page for the current location and records its id as
		// lastLocationId in the common save data. Epic locations show the drop weapon panel and
		// hide the location name. The previous prefab, texture and shader are cleared before the
		// new background is loaded.
		System.Action onStartToLocation = delegate
		{
			this.SetOverAll(true);
			this.m_CommonBG.SetActive(true);
			this.m_PlaceEventSelect.SetActive(false);
			this.m_PlaceLocation.SetActive(true);
			this.m_PlaceFriend.SetActive(false);
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			this.m_LocationInfo.SetLocationName(Singleton<GlobalDataManager>.I.m_CurrentLocation.name);
			this.m_DeckInfo.m_LocationNameLabel.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
			this.m_DropWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEpic());
			this.m_LocationInfo.m_LocationName.SetActive(!Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEpic());
			this.CleanUpLocationPrefab();
			this.m_LocationInfo.m_TextureImage.mainTexture = null;
			this.m_LocationInfo.m_TextureImage.shader = null;
			if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEpic())
			{
				string weaponAssetPath = AssetModel.EpicMonster.GetWeaponAssetPath(Singleton<GlobalDataManager>.I.m_CurrentLocation.epic.weapon.weaponId);
				// The weapon model is created only if its asset already sits in
				// m_Resources.results. Otherwise the drop weapon panel stays active with no weapon
				// opened in it.
				if (this.m_Resources.results.ContainsKey(weaponAssetPath))
				{
					GameObject prefab = this.m_Resources.results[weaponAssetPath].asset as GameObject;
					GameObject weaponObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
					this.m_DropWeapon.Open(Singleton<GlobalDataManager>.I.m_CurrentLocation.epic.weapon, weaponObject);
				}
			}
			if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
			{
				this.LoadLocationImageTexture(this.m_LocationInfo, preloadedEventBg, Singleton<GlobalDataManager>.I.m_CurrentLocation, null);
			}
			else
			{
				this.LoadLocationPrefab(this.m_LocationInfo, Singleton<GlobalDataManager>.I.m_CurrentLocation);
			}
			this.UpdateQuestList();
			// The view mode index returned for mode 0 is stored as the page's current parameter
			// index.
			this.m_LocationInfo.m_ShowParamIndex = this.ChangeQuestViewMode(0);
			foreach (UI_FriendListItem friendListItem in this.m_FriendInfo.m_FriendListItems)
			{
				friendListItem.m_OnButton = null;
				friendListItem.m_OnButtonBG = null;
				UnityEngine.Object.Destroy(friendListItem.gameObject);
			}
			this.m_FriendInfo.m_FriendListItems.Clear();
			System.GC.Collect();
		};
		System.Action onCompleteToLocation = delegate
		{
			this.ForceRefresh();
			this.TutorialLocationTalkEvent();
			this.TutorialLocationFinger();
			this.SetOverAll(false);
		};
		// This rebuilds the helper list for the current quest. The quest's NPC list is used when
		// it has entries, otherwise the friend helpers are used. Either way the chosen list object
		// is reordered in place, not copied.
		System.Action onStartToFriend = delegate
		{
			this.SetOverAll(true);
			this.m_CommonBG.SetActive(true);
			this.m_PlaceLocation.SetActive(false);
			this.m_PlaceFriend.SetActive(true);
			this.m_PlaceDeck.SetActive(false);
			this.m_PlaceCoop.SetActive(false);
			this.m_PlaceSearchNum.SetActive(false);
			foreach (UI_FriendListItem friendListItem in this.m_FriendInfo.m_FriendListItems)
			{
				friendListItem.m_OnButton = null;
				friendListItem.m_OnButtonBG = null;
				UnityEngine.Object.Destroy(friendListItem.gameObject);
			}
			this.m_FriendInfo.m_FriendListItems.Clear();
			System.GC.Collect();
			Util.ClearPanelScroll(this.m_FriendInfo.m_FriendList, Vector3.zero);
			if (this.m_FingerObjFriend != null)
			{
				UnityEngine.Object.Destroy(this.m_FingerObjFriend);
				this.m_FingerObjFriend = null;
			}
			List<HelperInfo> npcList = Singleton<GlobalDataManager>.I.m_CurrentQuest.npc;
			List<HelperInfo> helperList = (npcList.Count <= 0) ? this.m_FriendInfo.m_HelperInfos : npcList;
			// Config decides where the first entry with nobodyState 1 goes: first under
			// NoHelperLocation.Up, last otherwise. The loop breaks right after moving it, because
			// changing a List<T> while enumerating it makes the next MoveNext throw.
			if (Singleton<GlobalDataManager>.I.m_Config.noHelperLocation == ConfigModel.Param.NoHelperLocation.Up)
			{
				foreach (HelperInfo helperInfo in helperList)
				{
					if (helperInfo.nobodyState == 1)
					{
						helperList.Remove(helperInfo);
						helperList.Insert(0, helperInfo);
						break;
					}
				}
			}
			else
			{
				foreach (HelperInfo helperInfo in helperList)
				{
					if (helperInfo.nobodyState == 1)
					{
						helperList.Remove(helperInfo);
						helperList.Add(helperInfo);
						break;
					}
				}
			}
			// For co-op quests a new HelperInfo carrying the quest's multiFlag as coopType is put
			// first. The result is a new list, so the reorder above still stands in the source
			// list.
			if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsShowCoop)
			{
				List<HelperInfo> coopList = new List<HelperInfo>();
				HelperInfo helperInfo = new HelperInfo();
				helperInfo.coopType = Singleton<GlobalDataManager>.I.m_CurrentQuest.multiFlag;
				coopList.Add(helperInfo);
				coopList.AddRange(helperList);
				helperList = coopList;
			}
			// "Nobody" entries are skipped when the quest does not allow playing without a helper.
			// Later items then move up to close the gap.
			int skippedCount = 0;
			foreach (var indexedHelper in helperList.Select((HelperInfo v, int i) => new
			{
				v,
				i
			}))
			{
				UI_FriendListItem friendListItem;
				FriendInfo friendInfo = indexedHelper.v;
				if (friendInfo.IsNobody && !Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper)
				{
					skippedCount++;
				}
				else
				{
					GameObject listItemObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_FriendListItemQuest")) as GameObject;
					listItemObject.transform.parent = this.m_FriendInfo.m_FriendList.transform;
					listItemObject.transform.localScale = Vector3.one;
					// The y position is 255 - 160 × (index - skipped). Entry 3 after one skipped
					// entry gets 255 - 320 = -65.
					listItemObject.transform.localPosition = Vector3.up * 255f + Vector3.down * 160f * (float)(indexedHelper.i - skippedCount);
					friendListItem = listItemObject.GetComponent<UI_FriendListItem>();
					if (indexedHelper.v.IsCoop)
					{
						UI_FriendListItem.DispType type = UI_FriendListItem.DispType.COOP;
						// A coopType of 2 shows a disabled co-op row, and tapping it only opens
						// the deny dialog. Any other co-op row stores the helper and creates a
						// room. It sets IsCoop and moves to the Coop place only when the network
						// result is OK, otherwise it shows the party-creation failure dialog.
						if (indexedHelper.v.coopType == 2)
						{
							type = UI_FriendListItem.DispType.DISABLE_COOP;
						}
						friendListItem.CreateItem(null, type);
						if (indexedHelper.v.coopType == 2)
						{
							friendListItem.m_OnButton = delegate(UI_FriendListItem Item)
							{
								Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_DENY_BODY), null, false);
							};
						}
						else
						{
							friendListItem.m_OnButton = delegate(UI_FriendListItem item)
							{
								Singleton<GlobalDataManager>.I.m_HelperInfo = (item.m_FriendInfo as HelperInfo);
								this.m_CoopInfo.CreateRoom(delegate(App.Network.Error ret)
								{
									if (ret == App.Network.Error.OK)
									{
										Singleton<CoopManager>.I.IsCoop = true;
										this.ChangePlace(UI_Area.Place.Coop);
									}
									else
									{
										Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_CREATE_PARTY), null, false);
									}
								});
							};
						}
					}
					else if (!friendInfo.IsNobody)
					{
						// A helper counts as an NPC whenever the NPC list was used. Such helpers
						// get the four-star voting display when the quest enables it, otherwise
						// the NPC display.
						friendInfo.Unit.isNpc = (npcList.Count > 0);
						UI_FriendListItem.DispType dispType = UI_FriendListItem.DispType.SELECT;
						if (npcList.Count > 0)
						{
							if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableToVoteFourStarProject())
							{
								dispType = UI_FriendListItem.DispType.SELECT_FOURSTAR;
							}
							else
							{
								dispType = UI_FriendListItem.DispType.SELECT_NPC;
							}
						}
						friendListItem.CreateItem(friendInfo, dispType);
						friendListItem.m_OnButton = delegate(UI_FriendListItem item)
						{
							// When the quest's eventCode is 1, the helper card's event voice loads
							// in a coroutine and plays once it arrives. The move to the deck page
							// does not wait for it.
							int eventCode = Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode;
							if (eventCode == 1)
							{
								SoundManager.VoiceType voiceType = SoundManager.VoiceType.EventVoice;
								base.StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(friendInfo.card.cardId, voiceType, delegate(AssetModel a)
								{
									Singleton<SoundManager>.I.PlayVoice(friendInfo.card.cardId, voiceType);
								}));
							}
							Singleton<GlobalDataManager>.I.m_HelperInfo = (item.m_FriendInfo as HelperInfo);
							this.ChangePlace(UI_Area.Place.Deck);
						};
					}
					else if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper)
					{
						UI_FriendListItem.DispType dispType = UI_FriendListItem.DispType.NOBODY;
						friendListItem.CreateItem(null, dispType);
						friendListItem.m_OnButton = delegate(UI_FriendListItem item)
						{
							Singleton<GlobalDataManager>.I.m_HelperInfo = null;
							this.ChangePlace(UI_Area.Place.Deck);
						};
					}
					// The background tap shares the main button's handler. The icon closure
					// captures the loop-body local, so each icon opens the details of its own row.
					friendListItem.m_OnButtonBG = friendListItem.m_OnButton;
					if (friendListItem.Icon != null)
					{
						friendListItem.Icon.m_OnClick = delegate(UI_UnitListItem icon)
						{
							friendListItem.OnShowDetail(icon);
						};
					}
					this.m_FriendInfo.m_FriendListItems.Add(friendListItem);
				}
			}
		};
		// Quest items are destroyed only after the helper page has animated in, so the location
		// page still shows them during the slide.
		System.Action onCompleteToFriend = delegate
		{
			foreach (UI_QuestListItem questListItem in this.m_LocationInfo.m_QuestListItems)
			{
				UnityEngine.Object.Destroy(questListItem.gameObject);
			}
			this.m_LocationInfo.m_QuestListItems.Clear();
			this.TutorialFriendTalkEvent();
			this.TutorialFriendFinger();
			this.GuildTutorialFriendFinger();
			this.SetOverAll(false);
			this.ForceRefresh();
		};
		// Deck items are reused by index, and a new one is created only when the index goes past
		// the existing ones. This delegate only adds items and never removes them. Items sit 720
		// apart on x relative to the active deck, so with deckNo 2, deck 0 is at -1440 and deck 2
		// at 0.
		System.Action onStartToDeck = delegate
		{
			this.SetOverAll(true);
			this.m_CommonBG.SetActive(true);
			this.m_PlaceFriend.SetActive(false);
			this.m_PlaceDeck.SetActive(true);
			this.m_DeckInfo.ShowQuestInfo();
			this.m_DeckInfo.SetQuestInfo(this.m_CurrentQuestCode);
			// The deck list's scroll view is disabled during a tutorial. This delegate never
			// enables it again.
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
			{
				this.m_DeckInfo.m_DeckList.gameObject.GetComponent<UIScrollView>().enabled = false;
			}
			foreach (var indexedDeck in Singleton<GlobalDataManager>.I.m_Player.decks.Select((DeckModel.Param v, int i) => new
			{
				v,
				i
			}))
			{
				UI_DeckListItem deckListItem = null;
				if (indexedDeck.i >= this.m_DeckInfo.m_DeckListItems.Count)
				{
					UnityEngine.GameObject listItemObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_DeckListItem")) as UnityEngine.GameObject;
					listItemObject.name = "UI_DeckListItem" + indexedDeck.i;
					listItemObject.transform.parent = this.m_DeckInfo.m_DeckList.transform;
					listItemObject.transform.localScale = UnityEngine.Vector3.one;
					listItemObject.transform.localPosition = UnityEngine.Vector3.right * 720f * (float)(indexedDeck.i - Singleton<GlobalDataManager>.I.m_Player.status.deckNo);
					deckListItem = listItemObject.GetComponent<UI_DeckListItem>();
					this.m_DeckInfo.m_DeckListItems.Add(deckListItem);
				}
				else
				{
					deckListItem = this.m_DeckInfo.m_DeckListItems[indexedDeck.i];
				}
				deckListItem.Open(indexedDeck.v, Singleton<GlobalDataManager>.I.m_HelperInfo, this.m_PlaceDeck);
				// The list is centred on the player's active deck.
				if (indexedDeck.i == Singleton<GlobalDataManager>.I.m_Player.status.deckNo)
				{
					this.OnCenterOfChild(deckListItem.gameObject);
				}
			}
		};
		System.Action onCompleteToDeck = delegate
		{
			this.TutorialDeckTalkEvent();
			this.TutorialDeckFinger();
			this.GuildTutorialDeckFinger();
			this.SetOverAll(false);
			this.ForceRefresh();
		};
		System.Action onStartToCoop = delegate
		{
			this.SetOverAll(true);
			this.m_CommonBG.SetActive(true);
			this.m_PlaceEventSelect.SetActive(false);
			this.m_PlaceFriend.SetActive(false);
			this.m_PlaceSearchNum.SetActive(false);
			this.m_PlaceCoop.SetActive(true);
			this.m_CoopInfo.ShowQuestInfo();
			this.m_CoopInfo.SetQuestInfo(this.m_CurrentQuestCode);
			// Leaving the co-op room always goes back to the map. This handler is reassigned on
			// every co-op entry.
			this.m_CoopInfo.OnLeaveRoom = delegate
			{
				this.ChangePlace(UI_Area.Place.Map);
			};
		};
		System.Action onCompleteToCoop = delegate
		{
			this.SetOverAll(false);
			this.ForceRefresh();
			this.m_CoopInfo.Open();
		};
		// This opens the room code entry. The co-op manager is cleared and set to Single2p before
		// the entry opens. On join, the room's location and quest become the current ones and the
		// page moves to Coop. On back, it returns to the map.
		System.Action onStartToSearchNum = delegate
		{
			if (null != this.m_MapInfo.m_EventBanner)
			{
				this.m_MapInfo.m_EventBanner.SetEnable(false);
			}
			this.m_PlaceSearchNum.SetActive(true);
			Singleton<CoopManager>.I.Clear();
			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_APPLY);
			string coopCode = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_QUESTCODE);
			this.m_SearchNumInfo.m_SearchNum.Owner = null;
			this.m_SearchNumInfo.m_SearchNum.Open(5, -1, message, delegate
			{
				this.m_SearchNumInfo.OnJoin();
				this.m_CurrentQuestCode = coopCode;
				this.SetCoopLocation(Singleton<CoopManager>.I.RoomInfo.locationInfo);
				Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
				Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
				this.ChangePlace(UI_Area.Place.Coop);
			}, delegate
			{
				this.m_SearchNumInfo.OnBack();
				this.ChangePlace(UI_Area.Place.Map);
			});
			this.SetOverAll(true);
		};
		System.Action onCompleteToSearchNum = delegate
		{
			this.SetOverAll(false);
			this.ForceRefresh();
			this.m_PlaceLocation.SetActive(false);
		};
		// The crusade page turns off the environment screen effect and every other place panel.
		// The boss objects are created one coroutine each, but only after the top data has loaded
		// asynchronously and the background has started.
		System.Action onStartToCrusade = delegate
		{
			this.SetOverAll(true);
			this.CleanUpLocationPrefab();
			Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive(false);
			this.m_PlaceEventSelect.SetActive(false);
			this.m_PlaceLocation.SetActive(false);
			this.m_PlaceFriend.SetActive(false);
			this.m_PlaceDeck.SetActive(false);
			this.m_PlaceCoop.SetActive(false);
			this.m_PlaceMap.SetActive(false);
			this.m_PlaceSearchNum.SetActive(false);
			this.m_DropWeapon.gameObject.SetActive(false);
			this.m_PlaceCrusade.gameObject.SetActive(true);
			this.m_CrusadeInfo.SetLocationName("Crusade");
			this.m_CrusadeInfo.SetInfo();
			this.m_CrusadeInfo.SetReward();
			this.m_CrusadeInfo.SetProgress();
			base.StartCoroutine(this.LoadAsyncCrusadeTopData(delegate
			{
				this.PlayBackground();
				foreach (CrusadeBosssInfo bossInfo in Singleton<GlobalDataManager>.I.m_CrusadeStatus.bossMonster.infos)
				{
					base.StartCoroutine(this.CreateCrusadeBoss(bossInfo));
				}
			}));
		};
		System.Action onCompleteToCrusade = delegate
		{
			this.ForceRefresh();
			this.SetOverAll(false);
		};
		// The switch runs on the target place, and each branch inside it reads m_CurrentPlace as
		// the place being left. The Map target is the only case that subscribes OnPinch, and every
		// other case unsubscribes it.
		switch (place)
		{
		case UI_Area.Place.Map:
			onStartToMap();
			// Each known origin is shown again so that it can animate out. The map then animates
			// in, the location tutorial fingers are re-enabled, and the map completion chain runs.
			// Any other origin skips the animations and runs the chain directly.
			if (this.m_CurrentPlace == UI_Area.Place.Location)
			{
				this.m_CommonBG.SetActive(true);
				this.m_PlaceLocation.SetActive(true);
				this.m_LocationInfo.AnimateToBackward(delegate
				{
					this.m_PlaceLocation.SetActive(false);
					this.m_CommonBG.SetActive(false);
					this.m_MapInfo.AnimateFromForWard(delegate
					{
						this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(true);
						});
						onCompleteToMap.Invoke();
					});
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.EventSelect)
			{
				this.m_CommonBG.SetActive(true);
				// Coming from event select or crusade, the shared background is re-initialised
				// with its mode off and an empty link before the map returns.
				UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Init();
				commonBG.SetCommonBGMode(false);
				commonBG.LinkUrl = string.Empty;
				this.m_PlaceEventSelect.SetActive(true);
				this.m_EventSelectInfo.AnimateToBackward(delegate
				{
					this.m_PlaceEventSelect.SetActive(false);
					this.m_CommonBG.SetActive(false);
					this.m_MapInfo.AnimateFromForWard(delegate
					{
						this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(true);
						});
						onCompleteToMap.Invoke();
					});
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.SearchNum)
			{
				this.m_PlaceSearchNum.SetActive(true);
				this.m_SearchNumInfo.AnimateToForward(delegate
				{
					this.m_PlaceSearchNum.SetActive(false);
					this.m_MapInfo.AnimateFromForWard(delegate
					{
						this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(true);
						});
						onCompleteToMap.Invoke();
					});
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.Coop)
			{
				this.m_PlaceCoop.SetActive(true);
				this.m_CoopInfo.AnimateToBackward(delegate
				{
					this.m_CoopInfo.Close();
					this.m_PlaceCoop.SetActive(false);
					this.m_CommonBG.SetActive(false);
					this.m_MapInfo.AnimateFromForWard(delegate
					{
						this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(true);
						});
						onCompleteToMap.Invoke();
					});
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.Crusade)
			{
				this.m_CommonBG.SetActive(true);
				UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Init();
				commonBG.SetCommonBGMode(false);
				commonBG.LinkUrl = string.Empty;
				this.m_CrusadeInfo.AnimateToBackward(delegate
				{
					this.m_CommonBG.SetActive(false);
					this.m_MapInfo.AnimateFromForWard(delegate
					{
						this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
						{
							x.SetTutorialFingerEnable(true);
						});
						onCompleteToMap.Invoke();
					});
				});
			}
			else
			{
				onCompleteToMap.Invoke();
			}
			Gesture.onPinchE += new Gesture.PinchHandler(this.OnPinch);
			break;
		case UI_Area.Place.EventSelect:
		{
			// The first event's background image starts loading here when it is image based. Its
			// callback fills preloadedEventBg later. The page setup that follows does not wait for
			// it.
			LocationEventModel.Param firstEvent = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.FirstOrDefault<LocationEventModel.Param>();
			if (firstEvent != null && firstEvent.IsEventBgImage())
			{
				Singleton<ResourceManager>.I.LoadAsyncRequest(firstEvent.GetImageAssetPath(), this, delegate(AssetModel asset)
				{
					preloadedEventBg = (asset.asset as Texture);
				}, true, false, true);
			}
			if (this.m_CurrentPlace == UI_Area.Place.Map)
			{
				if (this.m_MapInfo.m_EventBanner != null)
				{
					this.m_MapInfo.m_EventBanner.SetEnable(false);
				}
				this.SetOverAll(true);
				this.m_PlaceEventSelect.SetActive(false);
				this.m_CommonBG.SetActive(false);
				this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
				{
					x.SetTutorialFingerEnable(false);
				});
				// From the map, the map slides forward first. The background and window image are
				// turned on, and then the event list is built and slides in from behind.
				this.m_MapInfo.AnimateToForWard(delegate
				{
					this.m_CommonBG.SetActive(true);
					UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init();
					commonBG.SetCommonBGMode(false);
					this.m_LocationInfo.m_WindowImage.SetActive(true);
					onStartToEventSelect();
					this.m_EventSelectInfo.AnimateFromBackWard(delegate
					{
						onCompleteToEventSelect();
						this.SetOverAll(false);
					});
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.Location)
			{
				onStartToEventSelect();
				this.m_LocationInfo.AnimateToBackward(delegate
				{
					// After the location page has slid back, one frame passes before the
					// background is re-initialised and the event list slides in.
					base.StartCoroutine(this.WaitOneFrame(delegate
					{
						UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Init();
						this.m_EventSelectInfo.AnimateFromForward(delegate
						{
							// The back button goes back to its saved position, and the name and
							// items are set back to x 0. These put the layout back in place after
							// the slide-in.
							this.m_EventSelectInfo.m_BtnBack.transform.localPosition = this.m_EventSelectInfo.m_BtnBackPos;
							Vector3 localPosition = this.m_EventSelectInfo.m_LocationName.transform.localPosition;
							localPosition.x = 0f;
							this.m_EventSelectInfo.m_LocationName.transform.localPosition = localPosition;
							foreach (UI_EventLocationListItem eventLocationListItem in this.m_EventSelectInfo.m_EventLocationListItems)
							{
								Vector3 itemPosition = eventLocationListItem.transform.localPosition;
								itemPosition.x = 0f;
								eventLocationListItem.transform.localPosition = itemPosition;
							}
							onCompleteToEventSelect();
						});
					}));
				});
			}
			else
			{
				onStartToEventSelect();
				onCompleteToEventSelect();
			}
			Gesture.onPinchE -= new Gesture.PinchHandler(this.OnPinch);
			break;
		}
		case UI_Area.Place.Location:
			// From the map, the location page stays hidden until WaitLocationTextureLoad
			// completes, so it never appears without its background. A true argument goes with
			// this slide-in, while the event-select path passes false.
			if (this.m_CurrentPlace == UI_Area.Place.Map)
			{
				if (this.m_MapInfo.m_EventBanner != null)
				{
					this.m_MapInfo.m_EventBanner.SetEnable(false);
				}
				this.SetOverAll(true);
				this.m_PlaceLocation.SetActive(false);
				this.m_CommonBG.SetActive(false);
				this.m_LocationInfo.m_WindowImage.SetActive(false);
				this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
				{
					x.SetTutorialFingerEnable(false);
				});
				if (null != this.m_FingerObjLocation)
				{
					UnityEngine.Object.Destroy(this.m_FingerObjLocation);
					this.m_FingerObjLocation = null;
				}
				this.m_MapInfo.AnimateToForWard(delegate
				{
					onStartToLocation();
					this.m_PlaceLocation.SetActive(false);
					base.StartCoroutine(this.WaitLocationTextureLoad(delegate
					{
						this.m_PlaceLocation.SetActive(true);
						this.m_CommonBG.SetActive(true);
						this.m_LocationInfo.m_WindowImage.SetActive(true);
						UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Init();
						commonBG.Height = 0f;
						this.m_LocationInfo.AnimateFromBackWard(delegate
						{
							onCompleteToLocation();
						}, true);
					}));
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.EventSelect)
			{
				// When the location uses an image background, this transition starts only from the
				// texture load callback. By then preloadedEventBg holds the texture that
				// onStartToLocation passes on.
				System.Action onCompletePreloadEventBg = delegate
				{
					this.m_PlaceLocation.SetActive(false);
					this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
					{
						x.SetTutorialFingerEnable(false);
					});
					this.m_EventSelectInfo.AnimateToForward(delegate
					{
						base.StartCoroutine(this.WaitOneFrame(delegate
						{
							UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
							commonBG.Init();
							commonBG.SetCommonBGMode(false);
							onStartToLocation();
							base.StartCoroutine(this.WaitLocationTextureLoad(delegate
							{
								this.m_PlaceLocation.SetActive(true);
								this.m_CommonBG.SetActive(true);
								this.m_LocationInfo.m_WindowImage.SetActive(true);
								this.m_LocationInfo.AnimateFromBackWard(delegate
								{
									onCompleteToLocation();
								}, false);
							}));
						}));
					});
				};
				this.SetOverAll(true);
				if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventBgImage())
				{
					Singleton<ResourceManager>.I.LoadAsyncRequest(Singleton<GlobalDataManager>.I.m_CurrentLocation.GetImageAssetPath(), this, delegate(AssetModel asset)
					{
						preloadedEventBg = (asset.asset as Texture);
						onCompletePreloadEventBg();
					}, true, false, true);
				}
				else
				{
					onCompletePreloadEventBg();
				}
			}
			else if (this.m_CurrentPlace == UI_Area.Place.Friend)
			{
				// Going back from the helper or deck page, the location page is rebuilt first
				// while hidden. Then the outgoing page slides back and the location page slides
				// in. The button positions, item x values and background heights are restored
				// afterwards.
				onStartToLocation();
				this.m_PlaceFriend.SetActive(true);
				this.m_PlaceLocation.SetActive(false);
				this.m_FriendInfo.AnimateToBackward(delegate
				{
					this.m_PlaceFriend.SetActive(false);
					this.m_PlaceLocation.SetActive(true);
					this.m_LocationInfo.AnimateFromForward(delegate
					{
						this.m_LocationInfo.m_BtnBack.transform.localPosition = this.m_LocationInfo.m_BtnBackPos;
						this.m_LocationInfo.m_BtnDetail.transform.localPosition = this.m_LocationInfo.m_BtnDetailPos;
						Vector3 localPosition = this.m_LocationInfo.m_LocationName.transform.localPosition;
						localPosition.x = 0f;
						this.m_LocationInfo.m_LocationName.transform.localPosition = localPosition;
						foreach (UI_QuestListItem questListItem in this.m_LocationInfo.m_QuestListItems)
						{
							Vector3 itemPosition = questListItem.transform.localPosition;
							itemPosition.x = 0f;
							questListItem.transform.localPosition = itemPosition;
						}
						UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Height = this.m_LocationInfo.CommonBGHeight;
						commonBG.HeightLocationImg = this.m_LocationInfo.CommonBGHeight;
						onCompleteToLocation();
					});
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.Deck)
			{
				onStartToLocation();
				this.m_PlaceDeck.SetActive(true);
				this.m_PlaceLocation.SetActive(false);
				this.m_DeckInfo.AnimateToBackward(delegate
				{
					this.m_PlaceDeck.SetActive(false);
					this.m_PlaceLocation.SetActive(true);
					this.m_LocationInfo.AnimateFromForward(delegate
					{
						this.m_LocationInfo.m_BtnBack.transform.localPosition = this.m_LocationInfo.m_BtnBackPos;
						this.m_LocationInfo.m_BtnDetail.transform.localPosition = this.m_LocationInfo.m_BtnDetailPos;
						Vector3 localPosition = this.m_LocationInfo.m_LocationName.transform.localPosition;
						localPosition.x = 0f;
						this.m_LocationInfo.m_LocationName.transform.localPosition = localPosition;
						foreach (UI_QuestListItem questListItem in this.m_LocationInfo.m_QuestListItems)
						{
							Vector3 itemPosition = questListItem.transform.localPosition;
							itemPosition.x = 0f;
							questListItem.transform.localPosition = itemPosition;
						}
						UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Height = this.m_LocationInfo.CommonBGHeight;
						commonBG.HeightLocationImg = this.m_LocationInfo.CommonBGHeight;
						onCompleteToLocation();
					});
				});
			}
			else
			{
				// Any other origin re-initialises the background and builds the location page
				// without an animation.
				UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
				commonBG.Init();
				onStartToLocation();
				onCompleteToLocation();
			}
			Gesture.onPinchE -= new Gesture.PinchHandler(this.OnPinch);
			break;
		case UI_Area.Place.Friend:
			onStartToFriend();
			if (this.m_CurrentPlace == UI_Area.Place.Location)
			{
				this.m_PlaceLocation.SetActive(true);
				this.m_PlaceFriend.SetActive(false);
				// The helper finger left over from an earlier visit is destroyed before the new
				// helper page slides in.
				if (null != this.m_FingerObjFriend)
				{
					UnityEngine.Object.Destroy(this.m_FingerObjFriend);
					this.m_FingerObjFriend = null;
				}
				this.m_LocationInfo.AnimateToForward(delegate
				{
					this.m_PlaceFriend.SetActive(true);
					this.m_PlaceLocation.SetActive(false);
					this.m_FriendInfo.AnimateFromBackWard(delegate
					{
						onCompleteToFriend();
					});
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.Deck)
			{
				this.m_PlaceDeck.SetActive(true);
				this.m_PlaceFriend.SetActive(false);
				this.m_DeckInfo.AnimateToBackward(delegate
				{
					// The deck page's quest drops are cleared only on the way back to the helper
					// list.
					this.m_DeckInfo.clearQuestDrops();
					this.m_PlaceDeck.SetActive(false);
					this.m_PlaceFriend.SetActive(true);
					this.m_FriendInfo.AnimateFromForward(delegate
					{
						this.m_FriendInfo.m_BtnBack.transform.localPosition = this.m_FriendInfo.m_BtnBackPos;
						Vector3 localPosition = this.m_FriendInfo.m_LocationName.transform.localPosition;
						localPosition.x = 0f;
						this.m_FriendInfo.m_LocationName.transform.localPosition = localPosition;
						foreach (UI_FriendListItem friendListItem in this.m_FriendInfo.m_FriendListItems)
						{
							Vector3 itemPosition = friendListItem.transform.localPosition;
							itemPosition.x = 0f;
							friendListItem.transform.localPosition = itemPosition;
						}
						UI_CommonBG commonBG = this.m_FriendInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Height = this.m_FriendInfo.CommonBGHeight;
						commonBG.HeightLocationImg = this.m_FriendInfo.CommonBGHeight;
						onCompleteToFriend();
					});
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.Coop)
			{
				this.m_PlaceCoop.SetActive(true);
				this.m_PlaceFriend.SetActive(false);
				this.m_CoopInfo.AnimateToBackward(delegate
				{
					this.m_CoopInfo.Close();
					this.m_PlaceCoop.SetActive(false);
					this.m_PlaceFriend.SetActive(true);
					this.m_FriendInfo.AnimateFromForward(delegate
					{
						this.m_FriendInfo.m_BtnBack.transform.localPosition = this.m_FriendInfo.m_BtnBackPos;
						Vector3 localPosition = this.m_FriendInfo.m_LocationName.transform.localPosition;
						localPosition.x = 0f;
						this.m_FriendInfo.m_LocationName.transform.localPosition = localPosition;
						foreach (UI_FriendListItem friendListItem in this.m_FriendInfo.m_FriendListItems)
						{
							Vector3 itemPosition = friendListItem.transform.localPosition;
							itemPosition.x = 0f;
							friendListItem.transform.localPosition = itemPosition;
						}
						UI_CommonBG commonBG = this.m_FriendInfo.CommonBG.GetComponent<UI_CommonBG>();
						commonBG.Height = this.m_FriendInfo.CommonBGHeight;
						commonBG.HeightLocationImg = this.m_FriendInfo.CommonBGHeight;
						onCompleteToFriend();
					});
				});
			}
			else
			{
				onCompleteToFriend();
			}
			Gesture.onPinchE -= new Gesture.PinchHandler(this.OnPinch);
			break;
		case UI_Area.Place.Deck:
			onStartToDeck();
			if (this.m_CurrentPlace == UI_Area.Place.Location)
			{
				this.m_PlaceLocation.SetActive(true);
				this.m_PlaceDeck.SetActive(false);
				if (null != this.m_FingerObjFriend)
				{
					UnityEngine.Object.Destroy(this.m_FingerObjFriend);
					this.m_FingerObjFriend = null;
				}
				this.m_LocationInfo.AnimateToForward(delegate
				{
					this.m_PlaceDeck.SetActive(true);
					this.m_PlaceLocation.SetActive(false);
					this.m_DeckInfo.AnimateFromBackWard(delegate
					{
						onCompleteToDeck();
					});
				});
			}
			else if (this.m_CurrentPlace == UI_Area.Place.Friend)
			{
				this.m_PlaceFriend.SetActive(true);
				this.m_PlaceDeck.SetActive(false);
				this.m_FriendInfo.AnimateToForward(delegate
				{
					this.m_PlaceFriend.SetActive(false);
					this.m_PlaceDeck.SetActive(true);
					this.m_DeckInfo.AnimateFromBackWard(delegate
					{
						onCompleteToDeck();
					});
				});
			}
			else
			{
				onCompleteToDeck();
			}
			Gesture.onPinchE -= new Gesture.PinchHandler(this.OnPinch);
			break;
		case UI_Area.Place.Coop:
			// From the map, the map slides away without a completion step, and the co-op room
			// opens at once through the else branch below. m_isOpenMapCoop records this origin,
			// and the Friend and SearchNum origins reset it.
			if (this.m_CurrentPlace == UI_Area.Place.Map)
			{
				if (this.m_MapInfo.m_EventBanner != null)
				{
					this.m_MapInfo.m_EventBanner.SetEnable(false);
				}
				this.SetOverAll(true);
				this.m_PlaceLocation.SetActive(false);
				this.m_CommonBG.SetActive(false);
				this.m_LocationInfo.m_WindowImage.SetActive(false);
				this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
				{
					x.SetTutorialFingerEnable(false);
				});
				if (null != this.m_FingerObjLocation)
				{
					UnityEngine.Object.Destroy(this.m_FingerObjLocation);
					this.m_FingerObjLocation = null;
				}
				this.m_MapInfo.AnimateToForWard(delegate
				{
				});
				this.m_isBackToMapFromCoopRoom = false;
				this.m_isOpenMapCoop = true;
			}
			if (this.m_CurrentPlace == UI_Area.Place.Friend)
			{
				// The room's event flag and difficulty come from the save data when the room is
				// opened from the helper list. They come from the joined lobby when it is opened
				// from the code search.
				this.m_CoopInfo.isEventQuests = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode;
				this.m_CoopInfo.questDifficultyValue = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
				this.m_isOpenMapCoop = false;
			}
			else if (this.m_CurrentPlace == UI_Area.Place.SearchNum)
			{
				this.m_CoopInfo.isEventQuests = Singleton<CoopManager>.I.RoomInfo.userLobby.isEvent;
				this.m_CoopInfo.questDifficultyValue = Singleton<CoopManager>.I.RoomInfo.userLobby.hard;
				this.m_isOpenMapCoop = false;
			}
			onStartToCoop();
			if (this.m_CurrentPlace == UI_Area.Place.Friend)
			{
				this.m_PlaceFriend.SetActive(true);
				this.m_PlaceCoop.SetActive(false);
				this.m_FriendInfo.AnimateToForward(delegate
				{
					this.m_PlaceFriend.SetActive(false);
					this.m_PlaceCoop.SetActive(true);
					this.m_CoopInfo.AnimateFromBackWard(delegate
					{
						onCompleteToCoop();
					});
				});
			}
			else
			{
				onCompleteToCoop();
			}
			Gesture.onPinchE -= new Gesture.PinchHandler(this.OnPinch);
			break;
		// The room search always slides the map forward first. Its page is set up inside that
		// callback, and the overlay is released once its own animation ends.
		case UI_Area.Place.SearchNum:
			this.m_PlaceEventSelect.SetActive(false);
			this.m_CommonBG.SetActive(false);
			this.m_MapInfo.AnimateToForWard(delegate
			{
				onStartToSearchNum();
				this.m_SearchNumInfo.AnimateToBackWard(delegate
				{
					onCompleteToSearchNum();
				});
			});
			Gesture.onPinchE -= new Gesture.PinchHandler(this.OnPinch);
			break;
		case UI_Area.Place.Crusade:
			// Crusade is reached only from the map. From any other place only the pinch handler is
			// removed and m_CurrentPlace is updated. The slide-in reuses the event select panel's
			// animation, and isCrusade is set only after it finishes.
			if (this.m_CurrentPlace == UI_Area.Place.Map)
			{
				this.SetOverAll(true);
				this.m_PlaceCrusade.SetActive(false);
				this.m_CommonBG.SetActive(false);
				this.m_AreaLocations.ForEach(delegate(UI_AreaLocation x)
				{
					x.SetTutorialFingerEnable(false);
				});
				this.m_MapInfo.AnimateToForWard(delegate
				{
					UI_CommonBG commonBG = this.m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
					commonBG.Init();
					commonBG.SetCommonBGMode(false);
					this.m_LocationInfo.m_WindowImage.SetActive(true);
					onStartToCrusade();
					this.m_EventSelectInfo.AnimateFromBackWard(delegate
					{
						onCompleteToCrusade();
						this.SetOverAll(false);
						Singleton<GlobalDataManager>.I.isCrusade = true;
					});
				});
			}
			Gesture.onPinchE -= new Gesture.PinchHandler(this.OnPinch);
			break;
		}
		// This assignment happens before any animation callback runs. Callbacks that call
		// ChangePlace again therefore see the new place as their origin.
		this.m_CurrentPlace = place;
	}
}

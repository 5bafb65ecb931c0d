/*
 * Runs the inn's weapon evolution screen. The owned-weapon list opens, and choosing a weapon
 * builds a UI_WeaponDetail in Evolve mode. Confirming, after a YesNo dialog that lists any
 * material weapons, sends the evolve request. On success, the player's items, weapons and gold are
 * replaced from the response, and compose-data cache entries for the old and new uwId are dropped.
 * An animation action is then stored in owner.m_WeaponCreateExecAction and the state changes to
 * WeaponEvolutionExec; when the animation ends, this state reopens. Closing the list without a
 * weapon returns to WeaponTop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Inn
{
	public class State_WeaponEvolution : State_Base
	{
		UI_WeaponDetail m_WeaponDetail;

		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponCreate.SetActive(true);

			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_In);

			// 使ってる武器mId
			System.Collections.Generic.List<UnitModel.Param> equipments = new System.Collections.Generic.List<UnitModel.Param>();
			Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck => {
				var list = deck.units.Where(u => u.UwId != "0");
				equipments.AddRange(list);
			});

			owner.m_WeaponEvolutionList.gameObject.SetActive(true);
			owner.m_WeaponEvolutionList.UpdateMoney(0);
			owner.m_WeaponEvolutionList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, Vector3.zero, equipments);
			owner.m_WeaponEvolutionList.m_OnClose = (weapon) =>
			{
				if (weapon != null)
				{
					// Destroys the previous detail panel so that only one exists under the list.
					if (m_WeaponDetail != null)
					{
						Destroy(m_WeaponDetail.gameObject); m_WeaponDetail = null;
					}
					// 詳細ウィンドウ生成
					GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEvolutionDetail")) as GameObject;
					obj.transform.parent = owner.m_WeaponEvolutionList.transform;
					obj.transform.localScale = Vector3.one;
					obj.transform.position = Vector3.zero;
					m_WeaponDetail = obj.GetComponent<UI_WeaponDetail>();

					m_WeaponDetail.m_Type = UI_WeaponDetail.Type.Evolve;
					m_WeaponDetail.m_Weapon = weapon;
					m_WeaponDetail.m_OnButton = (d, bDecide) =>
					{
						if (bDecide)
						{
							// Evolving needs both enough cost and an available evolution;
							// otherwise the warning branch runs.
							if (m_WeaponDetail.mEnoughCost && m_WeaponDetail.mHasEvolution)
							{
								string message = string.Empty;
								List<WeaponModel.Param> list = WeaponModel.GetEvolveMaterialsForWeapon(m_WeaponDetail.m_Weapon);
								// With no material weapons, the plain confirm text is used.
								// Otherwise a blank line follows the header, then one line per
								// material; a material named X at level 3 adds the line "X  Lv.
								// 3".
								if(list.Count() <= 0 ){
									message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_CONFIRM), weapon.name);
								}else{
									message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVO_CONFIRM_WEAPON), weapon.name);
									message += "\n";
									foreach(var w in list){
										message += "\n";
										message += w.name+ "  Lv. " +w.level;
									}
								}
								Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel =>
								{
									// いいえ
									if (sel == Dialog.Result.No)
									{
										// そのまま閉じる
									}
									// はい
									else
									{
										DeckEvolveWeaponSendParam param = new DeckEvolveWeaponSendParam();
										param.uwId = weapon.uwId;
										RequestWeaponEvolve(param, (bSuccess, weaponOld, weaponNew) =>
										{
											if (bSuccess)
											{
												// 進化成功したら、合成データ取得用のキャッシュをリセット
												if (owner.m_CacheLeveledUpData != null)
												{
													// Dropping both the old and the new uwId makes
													// PullWeaponCompoData fetch fresh data whether or
													// not the evolve kept the uwId.
													Dictionary<string, DeckGetCompoWeaponDataListModel.Param> cache = owner.m_CacheLeveledUpData;
													if (cache.ContainsKey(weaponOld.uwId))
													{
														cache.Remove(weaponOld.uwId);
													}
													if (cache.ContainsKey(weaponNew.uwId))
													{
														cache.Remove(weaponNew.uwId);
													}
												}

												// The action is set before the state change below,
												// because WeaponEvolutionExec runs it in its Open.
												owner.m_WeaponCreateExecAction = () =>
												{
													owner.m_WeaponShop.PlayEvolution(weaponOld, weaponNew, () =>
													{
														// ウィンドウのリフレッシュ
														owner.m_StateContext.ChangeState(UI_Inn.State.WeaponEvolution);
													});
												};

												owner.m_StateContext.ChangeState(UI_Inn.State.WeaponEvolutionExec);

												if (m_WeaponDetail != null)
												{
													Destroy(m_WeaponDetail.gameObject); m_WeaponDetail = null;
												}

												// Runs after the state change and panel removal,
												// with the evolved weapon's param.
												owner.LoadCharacterWeapon(weaponNew);

											}
											else
											{
												if (m_WeaponDetail != null)
												{
													Destroy(m_WeaponDetail.gameObject); m_WeaponDetail = null;
												}
											}
										});
									}
								});
							}
							else
							{
								string message = string.Empty;
								// Only the first false flag is reported, in the order evolution,
								// level, gold, material. If all are true, the message is empty.
								if (!m_WeaponDetail.mHasEvolution)
								{
									message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LIMIT);
								}
								else if (!m_WeaponDetail.mEnoughLevel)
								{
									message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_LV);
								}
								else if (!m_WeaponDetail.mEnoughGold)
								{
									message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
								}
								else if (!m_WeaponDetail.mEnoughMaterial)
								{
									message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_RUNE);
								}
								Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
							}
						}
						else
						{
							// そのまま閉じる
							if (m_WeaponDetail != null)
							{
								Destroy(m_WeaponDetail.gameObject); m_WeaponDetail = null;
							}
							// Going back reopens the list inside this state, using the equipment
							// list from Open time; m_OnClose stays as set.
							owner.m_WeaponEvolutionList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, Vector3.zero, equipments);
						}
					};
					m_WeaponDetail.Open();
				}
				else
				{
					owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
				}
			};

			// This replaces the scene-change hook on each Open. While the evolution list is shown,
			// the continuation goes through menuButtonWeaponUpdate.
			Singleton<OutGameManager>.I.m_OnChangeScene = oncomplete =>
			{
				if (owner.m_WeaponEvolutionList.isActiveAndEnabled)
				{
					owner.m_WeaponEvolutionList.menuButtonWeaponUpdate(oncomplete);
				}
				else
				{
					oncomplete();
				}
			};
		}

		//============================================================================================================
		/*
		合成リクエスト
		*/
		//============================================================================================================
		void RequestWeaponEvolve(DeckEvolveWeaponSendParam sendParam, System.Action<bool, WeaponModel.Param, WeaponModel.Param> onComplete)
		{
			// FrontalCollider is cleared only on success; on error it stays set while the retry
			// dialog is open.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.Request<DeckEvolveWeaponSendParam, DeckEvolveWeaponModel>(
				DeckEvolveWeaponModel.URL,
				sendParam,
				(ret) => {
					if (ret.Error == App.Network.Error.NONE)
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						// 変換取得
						WeaponModel.Param oldWeaponParam = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find(w => w.uwId == sendParam.uwId);
						WeaponModel.Param newWeaponParam = ret.result.weapon;

						// 新しい方で置き換える
						Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
						// Items and weapons are both replaced wholesale from the response rather
						// than by swapping a single entry.
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;

						//保有している武器の情報を更新したので、デッキにいるキャラについてるのも更新
						Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

						// 手持ち更新
						Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

						// コールバックに値を渡して開放
						onComplete(true, oldWeaponParam, newWeaponParam);
						
						// Achievements are unlocked after onComplete, so this runs after the
						// callback has already requested the state change.
						NetworkNative.unlockAchievements(ret.result.achievements);

					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
						{
							if (s == Dialog.Result.Yes)
							{
								// Yes resends the same parameters and No moves to the Fatal scene,
								// so onComplete never receives false from here.
								RequestWeaponEvolve(sendParam, onComplete);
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

		public override void Close(State nextState, System.Action onComplete)
		{
			if (m_WeaponDetail != null)
			{
				Destroy(m_WeaponDetail.gameObject); m_WeaponDetail = null;
			}

			owner.m_WeaponEvolutionList.ClearList();
			owner.m_WeaponEvolutionList.gameObject.SetActive(false);

			base.Close(nextState, onComplete);
		}
	}
}

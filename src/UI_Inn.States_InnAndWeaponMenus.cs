/*
 * Drives the inn screen and the weapon shop entry through nested state objects, each opened and
 * closed by the owner's state context. The inn top state compares the deck's hand with the last
 * loaded hand ueIds, reloads and walks the characters when they differ, and points the unit bar at
 * whoever stands in placement 0. The card edit and weapon edit states fade a blur component in on
 * the background camera before opening their editor, then fade it out and destroy it on close
 * before calling base.Close. Card edit sends a deck update only when the chosen hand or deck
 * number changed. Weapon enter plays the shop's In animation and then switches to weapon top.
 */
using App.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Inn : UIController
{
	public partial class State_InnTop : State_Base
	{
		/// <summary>
		/// Refreshes the top view in three steps: reload the characters if the hand changed,
		/// renumber the placements, then bind the unit bar and its handlers to the unit in
		/// placement 0.
		/// </summary>
		private void UpdateInnTopView()
		{
			List<UnitModel.Param> handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

			// The per-index comparison below only runs when the counts match, which keeps
			// handUnits[indexedUeId.i] in range.
			bool isDifferentHand = owner.m_LastHandUnitUeIds.Count != handUnits.Count;

			if (!isDifferentHand)
			{
				// Any one mismatch makes the flag true, and |= keeps it true. For example, last
				// [a,b,c] against current [a,c,b] differs at index 1.
				foreach (var indexedUeId in owner.m_LastHandUnitUeIds.Select((string v, int i) => new WithIndex<string, int>(v, i)))
				{
					isDifferentHand |= (handUnits[indexedUeId.i].ueId != indexedUeId.v);
				}
			}

			if (isDifferentHand)
			{
				// 差し替えがあったのでキャラクターをロードし直す
				owner.LoadAsyncCharacter(handUnits, delegate()
				{
					// 配置が済んだら配置にウォークする
					foreach (UI_Inn.CharacterInfo info in owner.m_InnCharacterInfos)
					{
						if (info.m_Character != null)
						{
							owner.WalkCharacter(info, UI_Inn.CharacterInfo.CharaStandPosTable[info.m_PlacementIndex], 1f);
						}
					}
				});
				// This is called once LoadAsyncCharacter returns, not inside its callback, so it
				// renumbers whatever infos the list holds at that moment.
				FillCharacterPlacementIndex();
			}

			// Placement 0 is the front slot. If its unit is null, the bar and its handlers are
			// left as they were.
			UnitModel.Param unit = owner.GetCharacterInfoByPlacementIndex(0).m_Unit;
			if (unit != null)
			{
				// 先頭にいる人物
				owner.m_InnCurrentUnitUeId = unit.ueId;
				owner.m_InnUnitBar.Open(unit);

				// Plain assignment replaces the handlers from the previous refresh, so repeated
				// refreshes never stack callbacks.
				owner.m_InnUnitBar.m_OnClickWeaponChange = delegate(UI_UnitBar item)
				{
					owner.m_StateContext.ChangeState(UI_Inn.State.InnWeaponEdit);
				};

				owner.m_InnUnitBar.m_OnClickShowEnhanceTree = delegate(UI_UnitBar item)
				{
					owner.ShowEnhanceTree(owner.GetCharacterInfoByPlacementIndex(0).m_Character, item.m_Unit, delegate()
					{
						// Once the enhance tutorial is no longer active, its pointer finger is
						// removed when the tree closes.
						if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial() && m_TutorialFinger != null)
						{
							GameObject.Destroy(m_TutorialFinger);
							m_TutorialFinger = null;
						}
					});
				};
			}

			// setup buttons
			owner.MenuInnTop.ButtonDeckEdit.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnDeckEdit());
			// Each button is shown only while its tutorial gate allows it.
			owner.MenuInnTop.ButtonWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponShop());
		}

		/// <summary>
		/// Swaps the placement indices of two characters and walks both to their new stand
		/// positions. For example, start at 0 and end at 2 become 2 and 0. These walks pass 0f,
		/// whereas the walk after a load passes 1f.
		/// </summary>
		private void ReplaceCharacterPlacement(UI_Inn.CharacterInfo startInfo, UI_Inn.CharacterInfo endInfo)
		{
			if (startInfo == null || endInfo == null) return;
			// A null argument or the same slot leaves everything untouched.
			if (startInfo.m_PlacementIndex == endInfo.m_PlacementIndex) return;

			// スワッブ
			int startPlacementIndex = startInfo.m_PlacementIndex;
			startInfo.m_PlacementIndex = endInfo.m_PlacementIndex;
			endInfo.m_PlacementIndex = startPlacementIndex;

			owner.WalkCharacter(startInfo, UI_Inn.CharacterInfo.CharaStandPosTable[startInfo.m_PlacementIndex], 0f);
			owner.WalkCharacter(endInfo, UI_Inn.CharacterInfo.CharaStandPosTable[endInfo.m_PlacementIndex], 0f);

			// The refresh rebinds the unit bar in case the swap changed who stands in placement 0.
			UpdateInnTopView();
		}

		private void FillCharacterPlacementIndex()
		{
			// Invalid infos sort with key Count, which puts them after every valid one. OrderBy is
			// stable, so ties keep list order. For example, valid infos at 3 and 1 plus one
			// invalid info (Count 3) order as 1, 3, invalid and are renumbered 0, 1, 2.
			var orderedInfos = from w in owner.m_InnCharacterInfos orderby (!w.IsValid() ? owner.m_InnCharacterInfos.Count : w.m_PlacementIndex) select w;
			foreach (var indexedInfo in orderedInfos.Select((UI_Inn.CharacterInfo v, int i) => new WithIndex<UI_Inn.CharacterInfo, int>(v, i)))
			{
				indexedInfo.v.m_PlacementIndex = indexedInfo.i;
			}
		}

		/// <summary>
		/// Each valid character moves to the first occupied slot in its direction's order, which
		/// ends with its own slot. Left cycles 0→1→3→2→0 and right cycles 0→2→3→1→0, skipping empty
		/// slots. For example, going left with slots 0, 1 and 3 occupied, 0 goes to 1, 1 goes to 3,
		/// and 3 skips empty 2 and goes to 0.
		/// </summary>
		private void RotationCharacterPlacement(bool isLeft)
		{
			List<int> targetIndices = new List<int>();
			List<UI_Inn.CharacterInfo> validInfos = owner.m_InnCharacterInfos.FindAll((UI_Inn.CharacterInfo u) => u.IsValid());

			foreach (var indexedInfo in validInfos.Select((UI_Inn.CharacterInfo v, int i) => new WithIndex<UI_Inn.CharacterInfo, int>(v, i)))
			{
				List<int> candidateIndices = new List<int>();

				if (isLeft)
				{
					switch (indexedInfo.v.m_PlacementIndex)
					{
					case 0:
						candidateIndices.Add(1);
						candidateIndices.Add(3);
						candidateIndices.Add(2);
						candidateIndices.Add(indexedInfo.v.m_PlacementIndex);
						break;
					case 1:
						candidateIndices.Add(3);
						candidateIndices.Add(2);
						candidateIndices.Add(0);
						candidateIndices.Add(indexedInfo.v.m_PlacementIndex);
						break;
					case 2:
						candidateIndices.Add(0);
						candidateIndices.Add(1);
						candidateIndices.Add(3);
						candidateIndices.Add(indexedInfo.v.m_PlacementIndex);
						break;
					case 3:
						candidateIndices.Add(2);
						candidateIndices.Add(0);
						candidateIndices.Add(1);
						candidateIndices.Add(indexedInfo.v.m_PlacementIndex);
						break;
					default:
						break;
					}
				}
				else
				{
					switch (indexedInfo.v.m_PlacementIndex)
					{
					case 0:
						candidateIndices.Add(2);
						candidateIndices.Add(3);
						candidateIndices.Add(1);
						candidateIndices.Add(indexedInfo.v.m_PlacementIndex);
						break;
					case 1:
						candidateIndices.Add(0);
						candidateIndices.Add(2);
						candidateIndices.Add(3);
						candidateIndices.Add(indexedInfo.v.m_PlacementIndex);
						break;
					case 2:
						candidateIndices.Add(3);
						candidateIndices.Add(1);
						candidateIndices.Add(0);
						candidateIndices.Add(indexedInfo.v.m_PlacementIndex);
						break;
					case 3:
						candidateIndices.Add(1);
						candidateIndices.Add(0);
						candidateIndices.Add(2);
						candidateIndices.Add(indexedInfo.v.m_PlacementIndex);
						break;
					default:
						break;
					}
				}

				foreach (int candidateIndex in candidateIndices)
				{
					UI_Inn.CharacterInfo candidateInfo = owner.GetCharacterInfoByPlacementIndex(candidateIndex);
					// Only slots that hold a valid character are targets, so the moves form a
					// permutation of the occupied slots.
					if (!candidateInfo.IsValid())
					{
						continue;
					}
					targetIndices.Add(candidateIndex);

					break;
				}
			}

			// Positions change only when every valid character found a target. A placement outside
			// 0 to 3 yields no candidates, so none of the moves are applied.
			if (targetIndices.Count == validInfos.Count)
			{
				foreach (var indexedInfo in validInfos.Select((UI_Inn.CharacterInfo v, int i) => new WithIndex<UI_Inn.CharacterInfo, int>(v, i)))
				{
					if (indexedInfo.v.m_PlacementIndex == targetIndices[indexedInfo.i])
					{
						continue;
					}
					indexedInfo.v.m_PlacementIndex = targetIndices[indexedInfo.i];
					owner.WalkCharacter(indexedInfo.v, UI_Inn.CharacterInfo.CharaStandPosTable[indexedInfo.v.m_PlacementIndex], 0f);
				}
			}
			// The refresh runs even when nothing moved.
			UpdateInnTopView();
		}
	}

	public class State_InnCardEdit : State_Base
	{
		private UI_SimpleTalk m_SimpleTalk;
		/// <summary>
		/// Set by the scene-change hook in OpenImp. When it is non-null, it is called in place of
		/// the transition back to InnTop after editing ends.
		/// </summary>
		private Action m_ForceAction;
		private List<GameObject> m_TutorialFingers = new List<GameObject>();
		/// <summary>
		/// Durations in seconds of the blur fade in and fade out. Each coroutine also waits the
		/// same time.
		/// </summary>
		private float m_BlurInTime = 0.5f;
		private float m_BlurOutTime = 0.3f;

		/// <summary>
		/// SetOverAll(true) is turned back off at the end of OpenImp, once the blur and the editor
		/// are ready.
		/// </summary>
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive(true);
			owner.m_PlaceInnCardEdit.SetActive(true);

			owner.m_InnPlayerCamera.gameObject.SetActive(false);
			owner.SetOverAll(true);

			owner.StartCoroutine(OpenImp());
		}

		/// <summary>
		/// Blur spread and the background sprite's alpha follow one tween value from 0 to 1. For
		/// example, at v = 0.5 the alpha is half of m_InnSpriteBGAlpha. The wait matches the tween
		/// time, so the editor opens at full blur.
		/// </summary>
		private IEnumerator OpenImp()
		{
			BlurEffect blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
			blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
			blur.blurSpread = 0f;
			blur.iterations = 2;
			owner.m_InnSpriteBG.alpha = 0f;
			iTween.ValueTo(blur.gameObject, iTween.Hash(new object[]
			{
				"from",
				0,
				"to",
				1,
				"time",
				m_BlurInTime,
				"onupdate",
				new Action<float>(delegate(float v)
				{
					owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
					blur.blurSpread = v;
				})
			}));
			yield return new WaitForSeconds(m_BlurInTime);

			// The deck number is captured before editing so the result can detect a deck switch,
			// and can restore it when no request is sent.
			int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;

			Action<UnitModel.Param, Action> openSoulTree = delegate(UnitModel.Param unit, Action onclose)
			{
				Action forceCloseAction = delegate()
				{
					onclose();
				};
				owner.ShowEnhanceTree(unit, forceCloseAction);
			};

			// Shows the weapon edit place and the player camera for the editor. The close action
			// undoes both and lowers the frontal collider. If the accessory list was showing, it
			// first hands the model parent back to the weapon edit list.
			Action<UnitModel.Param, Action> openWeaponEdit = delegate(UnitModel.Param unit, Action onclose)
			{
				Action forceCloseAction = delegate()
				{
					if (owner.m_AccessoryEquipList.gameObject.activeSelf)
					{
						owner.m_InnWeaponEditList.gameObject.SetActive(true);
						owner.m_InnWeaponEditList.ReadyToEaseInUI();
						owner.m_InnWeaponEditList.SetModelParent(owner.m_AccessoryEquipList.Player, Vector3.zero);
						owner.m_AccessoryEquipList.gameObject.SetActive(false);
					}

					owner.m_PlaceInnWeaponEdit.SetActive(false);
					owner.m_InnPlayerCamera.gameObject.SetActive(false);

					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					onclose();
				};

				owner.m_PlaceInnWeaponEdit.SetActive(true);
				owner.m_InnPlayerCamera.gameObject.SetActive(true);
				owner.ShowWeaponEdit(unit, forceCloseAction);
			};

			owner.m_InnUnitEditList.m_OpenSoulTree = openSoulTree;
			owner.m_InnUnitEditList.m_OpenWeaponEdit = openWeaponEdit;

			owner.m_InnUnitEditList.gameObject.SetActive(true);
			owner.m_InnUnitEditList.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, delegate(UnitModel.Param based, UnitModel.Param[] units)
			{
				// 終わったので状態遷移
				// ただし差分がないのであればリクエストはしない
				List<UnitModel.Param> handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

				// A request is sent only for 1 to 4 units when the count differs, any position
				// holds a different param, or the deck number changed. The || short-circuit runs
				// the per-index check only at equal counts, which keeps units[u.i] in range. For
				// example, hand [A,B] against units [A,C] sends one.
				if ( units != null && units.Length <= 4 && units.Length > 0 &&
					(handUnits.Count != units.Length || handUnits.Select((UnitModel.Param v, int i) => new WithIndex<UnitModel.Param, int>(v, i)).Where((WithIndex<UnitModel.Param, int> u) => u.v != units[u.i]).Count() > 0 || deckNo != Singleton<GlobalDataManager>.I.m_Player.status.deckNo)
				)
				{
					// フレンドデッキが更新されている可能性があるのでリクエストする
					Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
					
					RequestDeckUpdate( units, delegate ( bool ret )
					{
						// The collider is lowered whatever the result. On false the state stays
						// open.
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						if(ret){
							if( m_ForceAction == null ){
								owner.m_StateContext.ChangeState(State.InnTop);
							}else{
								m_ForceAction();
							}
						}
					});
				}
				else
				{
					//deckNoを元に戻す
					Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;

					if( m_ForceAction == null ){
						owner.m_StateContext.ChangeState(State.InnTop);
					}else{
						m_ForceAction();
					}
				}
			});

			// Stores the scene change's completion and cancels the editor, so that the editor's
			// result callback calls oncomplete instead of going to InnTop.
			Singleton<OutGameManager>.I.m_OnChangeScene = delegate(Action oncomplete)
			{
				m_ForceAction = oncomplete;
				owner.m_InnUnitEditList.OnCancelEvent();
			};

			owner.SetOverAll(false);

			TutorialDeckEditDescription();
		}

		/// <summary>
		/// Sends the current deckNo and the chosen units. On success, cards, decks and status are
		/// replaced from the reply. The equipment error shows an OK dialog and reports false. Any
		/// other error offers a retry with the same units; declining goes to the Fatal scene
		/// without calling onComplete.
		/// </summary>
		private void RequestDeckUpdate( UnitModel.Param[] units, Action<bool> onComplete )
		{
			// デッキの更新リクエストを送る
			DeckUpdateDeckSendParam param = new DeckUpdateDeckSendParam();
			param.dn = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
			param.SetUeids(units);

			Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>( DeckUpdateDeck.URL, param, ( DeckUpdateDeck ret ) =>{
				switch (ret.Error) {
				case Error.None:
					Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
					// The status carries the tutorial's step, which the deck edit moves on.
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

					if( onComplete != null ){
						onComplete(true);
					}
					break;
				case Error.ERR_DECK_NO_SET_EQUIPMENT:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result s)
					{
						if( onComplete != null ){
							onComplete(false);
						}
					});
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
					{
						if( s == Dialog.Result.Yes ){
							RequestDeckUpdate(units, onComplete);
						}else{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}, string.Empty );
		}

		public override void Close(UI_Inn.State nextState, Action onComplete)
		{
			// Clears the hook set in OpenImp so a later scene change no longer reaches this
			// state's m_ForceAction.
			Singleton<OutGameManager>.I.m_OnChangeScene = null;

			owner.StartCoroutine(CloseImp(nextState, onComplete));
		}

		/// <summary>
		/// Removes tutorial objects and the edit list. The blur fades out only when there is a next
		/// state; with None it is destroyed at once. The player camera and the loaded characters
		/// are then shown again.
		/// </summary>
		private IEnumerator CloseImp(UI_Inn.State nextState, Action onComplete)
		{
			owner.SetOverAll(true);

			foreach (GameObject obj in m_TutorialFingers)
			{
				GameObject.Destroy(obj);
			}
			m_TutorialFingers.Clear();

			if (m_SimpleTalk != null)
			{
				GameObject.Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
			}

			owner.m_InnUnitEditList.Clear();
			owner.m_InnUnitEditList.gameObject.SetActive(false);
			BlurEffect blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
			if (nextState != UI_Inn.State.None)
			{
				blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
				blur.blurSpread = 1f;
				blur.iterations = 2;
				owner.m_InnSpriteBG.alpha = owner.m_InnSpriteBGAlpha;
				iTween.ValueTo(blur.gameObject, iTween.Hash(new object[]
				{
					"from",
					1,
					"to",
					0,
					"time",
					m_BlurOutTime,
					"onupdate",
					new Action<float>(delegate(float v)
					{
						owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
						blur.blurSpread = v;
					})
				}));
				yield return new WaitForSeconds(m_BlurOutTime);
			}
			// Destroyed on both paths, so the next Open adds a fresh BlurEffect instead of
			// stacking a second one.
			GameObject.Destroy(blur);

			owner.SetOverAll(false);
			owner.m_InnPlayerCamera.gameObject.SetActive(true);
			owner.m_InnCharacterInfos.ForEach(delegate(UI_Inn.CharacterInfo info)
			{
				if (info.m_Character != null)
				{
					info.m_Character.gameObject.SetActive(true);
				}
			});

			base.Close(nextState, onComplete);
		}

		/// <summary>
		/// Runs the same hand-diff reload and unit bar binding as UpdateInnTopView, but without
		/// renumbering placements and with no callback after the enhance tree.
		/// </summary>
		private void UpdateChara()
		{
			// 差分を適用するために現在のデッキと比較する
			List<UnitModel.Param> handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

			bool isDifferentHand = owner.m_LastHandUnitUeIds.Count != handUnits.Count;

			if (!isDifferentHand)
			{
				foreach (var indexedUeId in owner.m_LastHandUnitUeIds.Select((string v, int i) => new WithIndex<string, int>(v, i)))
				{
					isDifferentHand |= (handUnits[indexedUeId.i].ueId != indexedUeId.v);
				}
			}

			if (isDifferentHand)
			{
				// 差し替えがあったのでキャラクターをロードし直す
				owner.LoadAsyncCharacter(handUnits, delegate()
				{
					// 配置が済んだら配置にウォークする
					foreach (UI_Inn.CharacterInfo info in owner.m_InnCharacterInfos)
					{
						if (info.m_Character != null)
						{
							owner.WalkCharacter(info, UI_Inn.CharacterInfo.CharaStandPosTable[info.m_PlacementIndex], 1f);
						}
					}
				});
			}

			UnitModel.Param unit = owner.GetCharacterInfoByPlacementIndex(0).m_Unit;
			if (unit != null)
			{
				// 先頭にいる人物
				owner.m_InnCurrentUnitUeId = unit.ueId;
				owner.m_InnUnitBar.Open(unit);

				owner.m_InnUnitBar.m_OnClickWeaponChange = delegate(UI_UnitBar item)
				{
					owner.m_StateContext.ChangeState(UI_Inn.State.InnWeaponEdit);
				};

				owner.m_InnUnitBar.m_OnClickShowEnhanceTree = delegate(UI_UnitBar item)
				{
					owner.ShowEnhanceTree(owner.GetCharacterInfoByPlacementIndex(0).m_Character, item.m_Unit, null);
				};
			}
		}

		private void TutorialDeckEditDescription()
		{
			// The local flag is set only when the server call succeeds, so a failed call is tried
			// again on the next open. Errors are otherwise ignored.
			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("card_edit"))
			{
				string nextUrl = "ajax/deck/updateeditdeckstep";
				Singleton<NetworkManager>.I.Request<BaseModel>(nextUrl, delegate(BaseModel ret)
				{
					switch (ret.Error)
					{
					case Error.None:
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("card_edit");
						break;
					}
				}, string.Empty);
			}
		}
	}

	public class State_InnSoulTree : State_Base
	{
		public override void Open()
		{
		}

		public override void Close(UI_Inn.State nextState, Action onComplete)
		{
		}
	}

	public class State_InnWeaponEdit : State_Base
	{
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive(true);
			owner.m_PlaceInnWeaponEdit.SetActive(true);

			owner.SetOverAll(true);

			owner.StartCoroutine(OpenImp());
		}

		/// <summary>
		/// Uses the same blur fade as card edit with a fixed 0.5 seconds. It then moves each loaded
		/// character to the Default layer and opens the weapon editor for owner.m_InnCurrentUnit.
		/// </summary>
		private IEnumerator OpenImp()
		{
			BlurEffect blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
			blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
			blur.blurSpread = 0f;
			blur.iterations = 2;
			owner.m_InnSpriteBG.alpha = 0f;
			iTween.ValueTo(blur.gameObject, iTween.Hash(new object[]
			{
				"from",
				0,
				"to",
				1,
				"time",
				0.5f,
				"onupdate",
				new Action<float>(delegate(float v)
				{
					owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
					blur.blurSpread = v;
				})
			}));
			yield return new WaitForSeconds(0.5f);

			foreach (UI_Inn.CharacterInfo info in owner.m_InnCharacterInfos)
			{
				if (info.m_Character != null)
				{
					Util.SetLayerInChildren(info.m_Character.transform, "Default");
				}
			}

			UnitModel.Param editUnit = owner.m_InnCurrentUnit;

			// Closing the editor returns to InnTop and lowers the frontal collider.
			Action onClose = delegate()
			{
				owner.m_StateContext.ChangeState(UI_Inn.State.InnTop);
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				return;
			};

			owner.ShowWeaponEdit(editUnit, onClose);

			owner.SetOverAll(false);
		}

		public override void Close(UI_Inn.State nextState, Action onComplete)
		{
			Singleton<OutGameManager>.I.m_OnChangeScene = null;

			owner.StartCoroutine(Close_Impl(nextState, onComplete));
		}

		/// <summary>
		/// Empties and hides both the weapon list and the accessory list before the blur fades out
		/// or is removed.
		/// </summary>
		private IEnumerator Close_Impl(UI_Inn.State nextState, Action onComplete)
		{
			owner.SetOverAll(true);

			owner.m_InnWeaponEditList.ClearList();
			owner.m_InnWeaponEditList.gameObject.SetActive(false);

			owner.m_AccessoryEquipList.ClearList();
			owner.m_AccessoryEquipList.gameObject.SetActive(false);

			BlurEffect blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
			if (nextState != UI_Inn.State.None)
			{
				blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
				blur.blurSpread = 1f;
				blur.iterations = 2;
				owner.m_InnSpriteBG.alpha = owner.m_InnSpriteBGAlpha;
				iTween.ValueTo(blur.gameObject, iTween.Hash(new object[]
				{
					"from",
					1,
					"to",
					0,
					"time",
					0.5f,
					"onupdate",
					new Action<float>(delegate(float v)
					{
						owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
						blur.blurSpread = v;
					})
				}));
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				// Stops the running tween on the blur's object before the component is destroyed,
				// since its onupdate writes to that component.
				iTween.Stop(blur.gameObject);
			}
			GameObject.Destroy(blur);

			owner.SetOverAll(false);

			base.Close(nextState, onComplete);
		}
	}

	public class State_InnExit : State_Base
	{
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

			owner.m_PlaceInn.SetActive(true);

			// Leaving the inn hides both menus and requests the Area scene.
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
		}
	}

	public class State_WeaponEnter : State_Base
	{
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);

			owner.m_InnBGCamera.gameObject.SetActive(false);
			owner.m_WeaponShop.SetCameraActive(true);
			// Control moves to WeaponTop only when the In animation reports completion.
			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.In, delegate()
			{
				owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
			});
		}
	}

	public class State_WeaponTop : State_Base
	{
		private List<GameObject> m_TutorialFingers = new List<GameObject>();

		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponTop.SetActive(true);

			// Plays the exit animation of the sub-screen being left. WeaponTrade reuses
			// Evolution_Out. Any other previous state plays nothing.
			switch (owner.m_StateContext.m_OldState)
			{
			case State.WeaponEnhance:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_Out, null);
				break;
			case State.WeaponEvolution:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
				break;
			case State.WeaponSell:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Sell_Out, null);
				break;
			case State.WeaponTrade:
				owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
				break;
			}

			TutorialWeaponTopDescription();
			TutorialFinger();

			if (owner.MenuWeaponTop != null)
			{
				owner.MenuWeaponTop.Setup();
			}
		}

		public override void Close(UI_Inn.State nextState, Action onComplete)
		{
			// Fingers created by TutorialFinger are destroyed here, so re-entering the state does
			// not duplicate them.
			foreach (GameObject obj in m_TutorialFingers)
			{
				GameObject.Destroy(obj);
			}
			m_TutorialFingers.Clear();

			base.Close(nextState, onComplete);
		}

		private void TutorialWeaponTopDescription()
		{
		}

		private void TutorialFinger()
		{
			Func<GameObject, GameObject> createFinger = delegate(GameObject parent)
			{
				// Parented first, then scale and position are reset, so the finger sits at the
				// button's origin at unit scale.
				GameObject finger = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
				finger.transform.parent = parent.transform;
				finger.transform.localScale = Vector3.one;
				finger.transform.localPosition = Vector3.zero;
				return finger;
			};

			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
			{
				// A finger is placed on the enhance button only while the weapon enhance tutorial
				// is active.
				m_TutorialFingers.Add(createFinger(owner.MenuWeaponTop.ButtonEnhance.gameObject));
			}
		}
	}

	public partial class State_WeaponEnhance : State_Base
	{
		private UI_WeaponEnhanceDetail m_WeaponEnhanceDetail;
		private UI_SimpleTalk m_SimpleTalk;
	}
}

/*
 * Runs the inn screen's card-trade and weapon-trade flows as states of UI_Inn's state machine, and
 * holds the placement data for each character slot. A card trade splits the chosen materials into
 * units and items and sends them to the server. On success it replaces the player's stock lists
 * and decks with the server's copies, stores the traded card in owner.m_TradeUnit, and switches to
 * CardTradeExec to show it. A weapon trade fetches the prizes, lets the user pick one and then
 * material weapons, confirms in a detail panel, sends the request, and hands an animation closure
 * to WeaponTradeExec through owner.m_WeaponCreateExecAction. Each request sets
 * CommonUI.FrontalCollider true before it is sent and false on success. Unexpected errors open a
 * Yes/No dialog whose No branch goes to the Fatal scene.
 */
#region using

using App;
using App.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

public partial class UI_Inn : UIController
{
	// share
	[System.Serializable]
	public class CharacterInfo
	{
		/// <summary>
		/// Key that links this slot to a deck unit. An empty value marks the slot as unused, which
		/// is what IsValid reports.
		/// </summary>
		public string m_UeId;
		public Player m_Character;
		public GameObject m_CharacterParent;
		public string m_ModelPath = string.Empty;
		public int m_Index;
		public int m_PlacementIndex;

		public UnitModel.Param m_Unit
		{
			// Searches the current deck on every read by matching ueId. List.Find gives null when
			// the unit is no longer in that deck, so callers must check for null.
			get { return Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(u => u.ueId == this.m_UeId); }
		}

		public bool IsValid()
		{
			return !string.IsNullOrEmpty( m_UeId );
		}

		/// <summary>
		/// Stand positions indexed by slot. The last two entries sit at x = 100, well away from the
		/// first four, which lie between x = -4.4 and 3.1.
		/// </summary>
		public static Vector3[] CharaStandPosTable = new Vector3[6] {
				new Vector3(-1.2f, 0.0f, -1.8f), new Vector3(3.1f, 0.0f, -11.0f), new Vector3(-4.4f, 0.0f, -17.0f), new Vector3(0.75f, 0.0f, -27.0f),
				new Vector3( 100.0f, 0.0f, 0.0f ), new Vector3( 100.0f, 0.0f, 0.0f )
		};

		/// <summary>
		/// The slide-in start and slide-out end for the top view differ only in x (-12 to 12).
		/// Their y and z match slot 0's stand position (z = -1.8), so the movement stays on that
		/// slot's line.
		/// </summary>
		public static Vector3 PosTopCharaIn = new Vector3( -12.00f, 0.0f, -1.8f );
		public static Vector3 PosTopCharaOut = new Vector3( 12.00f, 0.0f, -1.8f );
	}
}

#region ステートマシーン

public partial class UI_Inn : UIController
{
	/// <summary>
	/// Values passed to m_StateContext.ChangeState. Each trade flow pairs a selection state with an
	/// Exec state that shows the result.
	/// </summary>
	public enum State
	{
		None,
		InnEnter,
		InnTop,
		InnCardEdit,
		InnWeaponEdit,
		InnExit,
		InnAccessoryEdit,
		CardTrade,
		CardTradeExec,
		WeaponEnter,
		WeaponTop,
		WeaponEnhance,
		WeaponEnhanceExec,
		WeaponEvolution,
		WeaponEvolutionExec,
		WeaponSell,
		WeaponExit,
		WeaponTrade,
		WeaponTradeExec,
	}

	#region カード交換

	public partial class State_CardTrade : State_Base
	{
		/// <summary>
		/// Destroys any earlier detail panel first, so only one exists at a time. The panel's
		/// button callback destroys it again. Decide runs the trade using m_SelectedPrize as read
		/// when the button fires. Cancel goes back to material selection and reopens the bottom
		/// menu that was closed here.
		/// </summary>
		public void OpenDetail(List<CardTradeMaterial> materials)
		{
			if (m_ViewDetail != null)
			{
				GameObject.Destroy(m_ViewDetail.gameObject);
				m_ViewDetail = null;
			}

			OutGameManager.I.Menu.CloseBottomMenu();

			GameObject go = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_CardTradeDetail")) as GameObject;
			// Parented under the material list, so the panel lives in that list's hierarchy.
			go.transform.parent = owner.m_CardTradeMaterialList.transform;
			go.transform.localScale = Vector3.one;
			go.transform.position = Vector3.zero;

			m_ViewDetail = go.GetComponent<UI_CardTradeDetail>();
			m_ViewDetail.m_OnButton = (detail, bDecide) =>
				{
					if (m_ViewDetail != null)
					{
						GameObject.Destroy(m_ViewDetail.gameObject);
						m_ViewDetail = null;
					}
					if (bDecide)
					{
						ExecCardTrade(m_SelectedPrize, materials);
					}
					else
					{
						ProcSelectMaterials();
	
						OutGameManager.I.Menu.OpenBottomMenu();
					}
				};
			m_ViewDetail.Open(m_SelectedPrize, materials);
		}

		/// <summary>
		/// Keeps only Card materials that have a Unit and Item materials that have an Item;
		/// materials of any other type are ignored. Example: a card with a unit, a card with a null
		/// unit and an item give one unit and one item.
		/// </summary>
		public void ExecCardTrade(CardModel.Param prize, List<CardTradeMaterial> materials)
		{
			List<ItemModel.Param> items = new List<ItemModel.Param>();
			List<UnitModel.Param> units = new List<UnitModel.Param>();

			foreach (var m in materials)
			{
				if (m.type == CardTradeMaterial.TypeIndex.Card)
				{
					if (m.Unit != null)
					{
						units.Add(m.Unit);
					}
				}
				else if (m.type == CardTradeMaterial.TypeIndex.Item)
				{
					if (m.Item != null)
					{
						items.Add(m.Item);
					}
				}
			}

			DeckTradeCardSendParam param = new DeckTradeCardSendParam();
			param.cId = prize.cId.ToString();
			param.SetupMaterialIds(units, items);
			owner.m_TradeUnit = null;

			RequestCardTrade(param);
		}

		/// <summary>
		/// On success the four player lists are cleared and refilled from the result rather than
		/// merged. The traded card is then wrapped in a new unit with no weapon.
		/// ERR_DECK_NOT_TRADE_CARD shows a message and returns to prize selection. Any other error
		/// offers Yes to retry with the same sendParam, or No to leave for the Fatal scene.
		/// </summary>
		private void RequestCardTrade(DeckTradeCardSendParam sendParam)
		{
			// Cleared up front so a result from an earlier trade is never carried into this
			// request's outcome.
			owner.m_TradeUnit = null;

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<NetworkManager>.I.Request(DeckTradeCardModel.URL, sendParam, (DeckTradeCardModel ret) =>
			{
				switch (ret.Error)
				{
					case Error.None:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						// カード結果
						Singleton<GlobalDataManager>.I.m_Player.stockCards.Clear();
						Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(ret.result.cards);
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Clear();
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(ret.result.weapons);
						Singleton<GlobalDataManager>.I.m_Player.decks.Clear();
						Singleton<GlobalDataManager>.I.m_Player.decks.AddRange(ret.result.decks);
						Singleton<GlobalDataManager>.I.m_Player.stockItems.Clear();
						Singleton<GlobalDataManager>.I.m_Player.stockItems.AddRange(ret.result.items);

						// デッキ構成なおす
						Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

						UnitModel.Param newUnit = new UnitModel.Param();
						newUnit.Card = ret.result.tradeCard;
						newUnit.Weapon = null;
						// Must be set before ChangeState, because State_CardTradeExec.Open falls
						// back to InnTop when m_TradeUnit is null.
						owner.m_TradeUnit = newUnit;

						owner.m_StateContext.ChangeState(State.CardTradeExec);
						break;
					case Error.ERR_DECK_NOT_TRADE_CARD:
						string mes = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_ERROR_TRADE);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mes,
							(sel) =>
							{
								ProcSelectPrize();
							}, false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
							(sel) =>
							{
								if (sel == Dialog.Result.Yes)
								{
									// The retry reuses the same sendParam object, so the material
									// ids are not rebuilt from the selection.
									RequestCardTrade(sendParam);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						break;
				}
			}, string.Empty);
		}
	}

	/// <summary>
	/// Shows the outcome of a card trade through the UI_CardTrade prefab, built under
	/// m_PlaceCardTradeExec, and returns to InnTop when that prefab reports it is done.
	/// </summary>
	public class State_CardTradeExec : State_Base
	{
		private bool m_bSkipChara = false;
		private bool m_bSkipCharaLast = false;
		private bool m_bEndCharaGachaEffect = false;

		private bool m_bNewChara = false;

		private GameObject m_ObjGachaBG;
		private Animation m_AnimGachaBG;

		GachaInfoModel.Param m_GachaInfo;
		GachaExeModel.Param m_GachaResult;

		private GameObject m_ObjGachaEffectCut01;
		private GameObject m_ObjGachaEffectCut02;
		private GameObject m_ObjGachaEffectCut03;
		private GameObject m_ObjRainbowRune;

		private AssetsModel m_AssetsGachaCharaImg;
		
		private AssetsModel m_AssetsGachaWeaponImg;

		private UI_CardTrade m_CardTrade = null;
		private List<Player> m_Players = new List<Player>();

		public State_CardTradeExec()
		{

		}

		/// <summary>
		/// Hides both menus, turns on the inn and exec places and turns off the inn player camera.
		/// SetOverAll(true) stays on until OpenImp has built the prefab.
		/// </summary>
		public override void Open()
		{
			OutGameManager.I.Menu.CloseTopMenu();
			OutGameManager.I.Menu.CloseBottomMenu();

			owner.m_PlaceInn.SetActive(true);
			owner.m_PlaceCardTradeExec.SetActive(true);
			owner.m_InnPlayerCamera.gameObject.SetActive(false);

			owner.SetOverAll(true);
			owner.m_InnSpriteBG.gameObject.SetActive(false);

			if (owner.m_TradeUnit == null)
			{
				owner.m_StateContext.ChangeState(State.InnTop);
			}

			owner.StartCoroutine(OpenImp());
		}

		/// <summary>
		/// Waits until the end of the frame before building the prefab. The single traded unit is
		/// wrapped in a list because UI_CardTrade.Open takes a list. Its completion callback
		/// destroys the prefab and returns to InnTop.
		/// </summary>
		IEnumerator OpenImp()
		{
			yield return new WaitForEndOfFrame();

			List<UnitModel.Param> units = new List<UnitModel.Param>();
			units.Add(owner.m_TradeUnit);

			GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/CardTrade/UI_CardTrade")) as GameObject;
			obj.transform.parent = owner.m_PlaceCardTradeExec.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			m_CardTrade = obj.GetComponent<UI_CardTrade>();
			obj.SetActive(true);

			owner.SetOverAll(false);


			m_CardTrade.Open
				(
					units,
					() =>
					{
						GameObject.Destroy(obj);

						owner.m_StateContext.ChangeState(State.InnTop);
					}
				);
		}


		/// <summary>
		/// Clears the scene-change hook and m_TradeUnit, so a later entry into this state finds no
		/// leftover result. It also turns the inn player camera back on, which Open had turned off.
		/// </summary>
		public override void Close(State nextState, Action onComplete)
		{
			OutGameManager.I.m_OnChangeScene = null;
			owner.m_TradeUnit = null;
			owner.SetOverAll(false);
			owner.m_InnSpriteBG.gameObject.SetActive(false);
			owner.m_InnPlayerCamera.gameObject.SetActive(true);

			base.Close(nextState, onComplete);
		}
	}

	#endregion

	#region 武器変換

	/// <summary>
	/// The flow runs Open → ProcSelectPrize → GeneratePrizeList (server) → OpenWeaponTradePrizeList
	/// → ProcSelectMaterials → OpenWeaponTradeMaterialList → OpenDetail → ExecWeaponTrade →
	/// RequestWeaponTrade → PlayAnimation. Both selection steps reuse the one
	/// owner.m_WeaponTradeList view, switching its mMode between them.
	/// </summary>
	public class State_WeaponTrade : State_Base
	{
		private UI_SimpleTalk m_SimpleTalk;

		private WeaponModel.Param m_SelectedPrize;
		private List<WeaponModel.Param> m_SelectedCosts;

		private List<WeaponModel.Param> m_WeaponTradePrizeList;
		private List<WeaponModel.Param> m_WeaponTradeCandidates;

		private UI_WeaponTradeDetail m_WeaponDetail;

		public State_WeaponTrade()
		{

		}

		/// <summary>
		/// Key into the save data's tutorial flags. Once it has been set, OpenTutorial returns at
		/// once.
		/// </summary>
		private static string READ_FLG_TRADE_FIRST = "weapon_trade_first";

		public override void Open()
		{
			OutGameManager.I.Menu.CloseTopMenu();
			OutGameManager.I.Menu.OpenBottomMenu();

			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);
			owner.m_PlaceWeaponTrade.SetActive(true);
			owner.m_WeaponShop.Play( UI_WeaponShop.Anim.Evolution_In, null );

			// 交換物の取得
			ProcSelectPrize();

			// 属性変換も変換検知に入る
			OutGameManager.I.m_OnChangeScene = (oncomplete) =>
			{
				// Hook run on scene change. When the list is active it passes oncomplete to
				// menuButtonWeaponUpdate; otherwise it completes at once.
				if(owner.m_WeaponTradeList.isActiveAndEnabled)
				{
					owner.m_WeaponTradeList.menuButtonWeaponUpdate(oncomplete);
				}
				else
				{
					oncomplete();
				}
			};
		}

		private void ProcSelectPrize()
		{
			InitTradePrizeList();
			GeneratePrizeList();
		}

		private void ProcSelectMaterials()
		{
			InitTradeMaterialCandidate();
			GenerateMaterialCandidate();

			OpenWeaponTradeMaterialList();
		}

		private void OpenDescription()
		{
		}

		/// <summary>
		/// Removes any existing talk panel first, so m_SimpleTalk refers to only one panel.
		/// </summary>
		private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
		{
			DestroySimpleTalk();

			GameObject objTalkPanel = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
			objTalkPanel.transform.parent = parent.transform;
			objTalkPanel.transform.localScale = Vector3.one;

			m_SimpleTalk = objTalkPanel.GetComponent<UI_SimpleTalk>();

			return m_SimpleTalk;
		}

		private void DestroySimpleTalk()
		{
			if (m_SimpleTalk != null)
			{
				GameObject.Destroy(m_SimpleTalk.gameObject);
				m_SimpleTalk = null;
			}
		}

		/// <summary>
		/// Builds three message pages that share one character id. The flag is set only in the
		/// close callback, so the tutorial shows again if it is not finished.
		/// </summary>
		private void OpenTutorial()
		{
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_TRADE_FIRST))
			{
				return;
			}

			UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

			UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
			{
				// Black at 70% opacity.
				info.m_ColorBG = new Color(0.0f, 0.0f, 0.0f, 0.7f);

				// page1
				{
					UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
					pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_TUT_01);
					pageInfo.SetCharacter(20600000);

					info.m_PageInfos.Add(pageInfo);
				}


				// page2
				{
					UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
					pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_TUT_02);
					pageInfo.SetCharacter(20600000);

					info.m_PageInfos.Add(pageInfo);
				}

				// page3
				{
					UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
					pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_TUT_03);
					pageInfo.SetCharacter(20600000);

					info.m_PageInfos.Add(pageInfo);
				}
			}

			simpleTalk.Open
			(
				info,
				() =>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_TRADE_FIRST);
					DestroySimpleTalk();

					OpenDescription();
				}
			);
		}

		/// <summary>
		/// Does nothing until GeneratePrizeList has created the prize list. m_OnClose with a null
		/// weapon means cancel and leads to WeaponTop. A chosen weapon becomes m_SelectedPrize, the
		/// list is cleared and hidden, and material selection starts.
		/// </summary>
		private void OpenWeaponTradePrizeList()
		{
			if (m_WeaponTradePrizeList == null)
			{
				return;
			}

			UI_WeaponEditList ListView = owner.m_WeaponTradeList;
			if (ListView == null)
			{
				return;
			}

			m_SelectedPrize = null;

			ListView.mMode = UI_WeaponEditList.MODE.TRADE_PRIZE;
			ListView.gameObject.SetActive(true);
			ListView.UpdateMoney(0);
			ListView.Open(m_WeaponTradePrizeList, Vector3.zero, null, null);
			ListView.m_OnClickDescription = () => { OpenDescription(); };
			ListView.m_OnClose = (weapon) =>
				{
					if (weapon == null)
					{
						m_SelectedPrize = null;
						owner.m_StateContext.ChangeState(State.WeaponTop);
					}
					else
					{
						m_SelectedPrize = weapon;
						CloseWeaponTradeList();

						ProcSelectMaterials();
					}
				};
		}

		/// <summary>
		/// m_SelectedCosts is emptied on every open, so coming back from the detail panel starts a
		/// fresh selection. Units from all decks whose UwId is not "0" are gathered and passed to
		/// the list's Open together with the candidates.
		/// </summary>
		private void OpenWeaponTradeMaterialList()
		{
			if (m_WeaponTradeCandidates == null)
			{
				return;
			}

			UI_WeaponEditList ListView = owner.m_WeaponTradeList;
			if (ListView == null)
			{
				return;
			}

			if (m_SelectedCosts == null)
			{
				m_SelectedCosts = new List<WeaponModel.Param>();
			}
			m_SelectedCosts.Clear();

			List<UnitModel.Param> equipments = new List<UnitModel.Param>();
			Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
			{
				var items = deck.units.Where(u => u.UwId != "0");

				equipments.AddRange(items);
			});

			ListView.mMode = UI_WeaponEditList.MODE.TRADE_MATERIAL;
			ListView.gameObject.SetActive(true);
			ListView.UpdateMoney(0);
			ListView.Open(m_WeaponTradeCandidates, Vector3.zero, equipments, null);
			ListView.m_OnClickDescription = () => { OpenDescription(); };
			ListView.m_OnClose = (weapon) =>
				{
					// Reads the list's selection when it closes. An empty selection goes back to
					// prize selection, which fetches the prizes from the server again. Because of
					// this, OpenDetail is reached only with at least one cost.
					List<WeaponModel.Param> SelectedWeapons = ListView.m_SelectWeapons;
					if (SelectedWeapons == null || SelectedWeapons.Count == 0)
					{
						// materials can not be empty.
						ProcSelectPrize();
					}
					else
					{
						m_SelectedCosts.AddRange(SelectedWeapons);
						OpenDetail();
					}
				};
		}

		private void CloseWeaponTradeList()
		{
			owner.m_WeaponTradeList.ClearList();
			owner.m_WeaponTradeList.gameObject.SetActive(false);
		}

		/// <summary>
		/// 交換所で交換可能な武器リスト初期化
		/// </summary>
		private void InitTradePrizeList()
		{
			if (m_WeaponTradePrizeList == null)
			{
				// null の場合は、空のリストを作る.
				m_WeaponTradePrizeList = new List<WeaponModel.Param>();
			}
			else
			{
				// not nullなら要素削除
				m_WeaponTradePrizeList.Clear();
			}
		}

		/// <summary>
		/// 交換所で交換可能な武器リスト取得
		/// </summary>
		private void GeneratePrizeList()
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.Request<WeaponTradeListModel>(WeaponTradeListModel.URL, (ret) =>
			{
				switch (ret.Error)
				{
					case Error.None:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						// 表示用に連番をつける
						ulong uId = 1;
						foreach (WeaponModel.Param weapon in ret.result.tradeList)
						{
							weapon.UwId = uId;
							uId++;
							if (weapon != null && !m_WeaponTradePrizeList.Contains(weapon))
							{
								m_WeaponTradePrizeList.Add(weapon);
							}
						}

						owner.m_WeaponTradeList.TRADE_SELECT_MAX = ret.result.materialCnt;

						OpenWeaponTradePrizeList();
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
							(sel) =>
							{
								if (sel == Dialog.Result.Yes)
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									owner.m_StateContext.ChangeState(State.WeaponTop);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						break;
				}
			}, string.Empty);
		}

		private void InitTradeMaterialCandidate()
		{
			if (m_WeaponTradeCandidates == null)
			{
				m_WeaponTradeCandidates = new List<WeaponModel.Param>();
			}

			m_WeaponTradeCandidates.Clear();
		}

		/// <summary>
		/// Reads the live stockWeapons list, which a successful trade replaces, and keeps only
		/// weapons whose rar is above 3. For example, rar 3 is left out and rar 4 is kept.
		/// </summary>
		private void GenerateMaterialCandidate()
		{
			List<WeaponModel.Param> stockWeapons = Singleton<GlobalDataManager>.I.m_Player.stockWeapons;		// それらしきリスト取得

			var stockWeaponsEnumerable = stockWeapons.Where(w => w.rar > 3);

			m_WeaponTradeCandidates.AddRange(stockWeaponsEnumerable);
		}

		/// <summary>
		/// Mirrors the card-trade detail panel. Decide sends the trade; cancel reopens the bottom
		/// menu and restarts material selection.
		/// </summary>
		private void OpenDetail()
		{
			if (m_SelectedPrize == null)
			{
				owner.m_StateContext.ChangeState(State.WeaponTop);
			}

			if (m_SelectedCosts == null)
			{
				owner.m_StateContext.ChangeState(State.WeaponTop);
			}

			OutGameManager.I.Menu.CloseBottomMenu();

			if (m_WeaponDetail != null)
			{
				GameObject.Destroy(m_WeaponDetail.gameObject);
				m_WeaponDetail = null;
			}

			GameObject go = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponTradeDetail_v2")) as GameObject;
			go.transform.parent = owner.m_WeaponTradeList.transform;
			go.transform.localScale = Vector3.one;
			go.transform.position = Vector3.zero;

			m_WeaponDetail = go.GetComponent<UI_WeaponTradeDetail>();
			m_WeaponDetail.m_OnButton = (detail, bDecide) =>
			{
				if (m_WeaponDetail != null)
				{
					GameObject.Destroy(m_WeaponDetail.gameObject);
					m_WeaponDetail = null;
				}
				if (bDecide)
				{
					ExecWeaponTrade();
				}
				else
				{
					OutGameManager.I.Menu.OpenBottomMenu();

					ProcSelectMaterials();
				}
			};
			m_WeaponDetail.Open(m_SelectedPrize, m_SelectedCosts);
		}

		/// <summary>
		/// Sends nothing unless both a prize and a cost list are present.
		/// </summary>
		private void ExecWeaponTrade()
		{
			if (m_SelectedPrize == null)
			{
				return;
			}

			if (m_SelectedCosts == null)
			{
				return;
			}

			RequestWeaponTrade();
		}

		/// <summary>
		/// The prize wId goes as a string and the cost weapons go through SetMaterialUwIds. A retry
		/// calls this again, so the request is rebuilt from the current fields.
		/// </summary>
		private void RequestWeaponTrade()
		{
			DeckTradeWeaponSendParam param = new DeckTradeWeaponSendParam();
			param.wId = m_SelectedPrize.wId.ToString();
			param.SetMaterialUwIds(m_SelectedCosts);

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			Singleton<NetworkManager>.I.Request(DeckTradeWeaponModel.URL, param, (DeckTradeWeaponModel ret) =>
				{
					switch (ret.Error)
					{
						case Error.None:
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

							// 結果
							WeaponModel.Param weaponNew = ret.result.tradeWeapon;

							// 費用
							WeaponModel.Param weaponOld = m_SelectedCosts[0];

							PlayAnimation(weaponOld, weaponNew);

							// 最新の状態に
							Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;

							break;
						}
						case Error.ERR_DECK_NOT_TRADE_WEAPON:
						{
							// On this error the user is sent back to prize selection, not to retry
							// the request.
							string mes = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WEAPON_TRADE_COMMON);
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, mes,
								(sel) =>
								{
									ProcSelectPrize();
								}, false);
							break;
						}

						default:
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
								(sel) =>
								{
									if (sel == Dialog.Result.Yes)
									{
										RequestWeaponTrade();
									}
									else
									{
										Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
										SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
									}
								});
							break;
					}

				}, string.Empty);
		}

		/// <summary>
		/// The closure is stored on the owner, not run here. It plays the shop's evolution from the
		/// old weapon to the new one and, when that finishes, re-enters WeaponTrade, which starts
		/// again from prize selection.
		/// </summary>
		private void PlayAnimation(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew)
		{
			owner.m_WeaponCreateExecAction = () =>
			{
				owner.m_WeaponShop.PlayEvolution(weaponOld, weaponNew, () => {

					owner.m_StateContext.ChangeState(State.WeaponTrade);

				}, null);
			};

			owner.m_StateContext.ChangeState(State.WeaponTradeExec);
		}

		/// <summary>
		/// Clears and hides the shared list, and plays Evolution_Out to pair with the Evolution_In
		/// played in Open.
		/// </summary>
		public override void Close(State nextState, Action onComplete)
		{
			CloseWeaponTradeList();
			owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
			base.Close(nextState, onComplete);
		}
	}


	/// <summary>
	/// Reuses the enhance-exec state's behaviour and then also hides the inn place after the base
	/// Open runs.
	/// </summary>
	public class State_WeaponTradeExec : State_WeaponEnhanceExec
	{
		public State_WeaponTradeExec()
		{

		}

		public override void Open()
		{
			base.Open();

			owner.m_PlaceInn.SetActive(false);
		}
	}
	#endregion
}

#endregion

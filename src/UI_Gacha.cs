using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャ画面
/// Two tabs list the character and the weapon gachas, one panel each. A panel's button draws it
/// for crystals (or offers to buy crystals when short); the result screen for one or several
/// draws opens, and "once more" draws the same gacha again.
/// </summary>
public class UI_Gacha : UIController
{
	[SerializeField]
	private UIGrid m_GridChara;
	[SerializeField]
	private UIGrid m_GridWeapon;
	[SerializeField]
	private GameObject m_PlaceChara;
	[SerializeField]
	private GameObject m_PlaceWeapon;
	[SerializeField]
	private GameObject m_PlaceResult;
	[SerializeField]
	private UI_GachaTermsRune m_TermsRune;

	private List<UI_GachaCharaCrystal> m_CharaCrystals = new List<UI_GachaCharaCrystal>();
	private List<UI_GachaWeaponCrystal> m_WeaponCrystals = new List<UI_GachaWeaponCrystal>();
	private GameObject m_Result;

	/// <summary>
	/// 最後に引いたキャラガチャ
	/// </summary>
	public GachaMaster CurrentGachaMaster { get; private set; }

	/// <summary>
	/// 最後に引いた武器ガチャ
	/// </summary>
	public GachaWeaponInfoModel.Param.Info LastWeaponGachaInfo { get; private set; }

	public GachaWeaponInfoModel.Param.Info.GACHA_INDEX LastWeaponGachaId { get { return LastWeaponGachaInfo.Id; } }

	public override void Open(Action<bool> onComplete)
	{
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		ChangeTab(true);
		RequestGachaInfo(() =>
		{
			RequestWeaponGachaInfo(() =>
			{
				// The character gacha's tutorial points at the tutorial gacha's button on the first tab.
				if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial())
				{
					m_CharaCrystals.Find(c => c.m_GachaMaster.Id == GachaMaster.GACHA_INDEX.TUTORIAL).CreateFinger();
				}
				// The weapon gacha's tutorial opens on its tab, the finger on the tutorial gacha's button.
				if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial())
				{
					ChangeTab(false);
					m_WeaponCrystals.Find(c => c.WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL).CreateFinger();
				}
				if (onComplete != null)
				{
					onComplete(true);
				}
				PullMapGacha();
			});
		});
	}

	/// <summary>
	/// The map gacha that the area's location offered (autoPullMapGacha or autoPullMapWeaponGacha, with its id in
	/// autoPullMapGachaNum) is drawn at once, through its own request; the server takes its price. Its result reads
	/// the flags, which its close clears.
	/// </summary>
	private void PullMapGacha()
	{
		var environment = Singleton<GlobalDataManager>.I.m_Environment;
		if (environment.autoPullMapGacha)
		{
			ExecuteCharaGacha(new GachaMaster { id = environment.autoPullMapGachaNum, num = 1 }, GachaExeModel.MAP_URL);
		}
		else if (environment.autoPullMapWeaponGacha)
		{
			ExecuteWeaponGacha(new GachaWeaponInfoModel.Param.Info { id = environment.autoPullMapGachaNum, num = 1 }, GachaWeaponExeModel.MAP_URL);
		}
	}

	private static void EndMapGacha()
	{
		var environment = Singleton<GlobalDataManager>.I.m_Environment;
		environment.autoPullMapGacha = false;
		environment.autoPullMapWeaponGacha = false;
	}

	public override void Close()
	{
		base.Close();
		m_CharaCrystals.ForEach(c => c.Close());
		m_WeaponCrystals.ForEach(c => c.Close());
		CloseResult();
	}

	private void ChangeTab(bool isChara)
	{
		m_PlaceChara.SetActive(isChara);
		m_PlaceWeapon.SetActive(!isChara);
	}

	//==============================
	// 一覧
	//==============================
	private void RequestGachaInfo(Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<GachaInfoModel>(GachaInfoModel.URL, (GachaInfoModel ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				OpenRetryDialog(ret.Error, () => RequestGachaInfo(onComplete));
				return;
			}
			foreach (var gm in ret.result.gachaMasterList)
			{
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaCrystal")) as GameObject;
				obj.transform.parent = m_GridChara.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
				UI_GachaCharaCrystal crystal = obj.GetComponent<UI_GachaCharaCrystal>();
				crystal.Setup(gm);
				crystal.m_OnButton = (c) => ExecuteCharaGacha(c.m_GachaMaster);
				m_CharaCrystals.Add(crystal);
			}
			m_GridChara.Reposition();
			m_TermsRune.SetTerms(ret.result.termsRune);
			onComplete();
		});
	}

	private void RequestWeaponGachaInfo(Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<GachaWeaponInfoModel>(GachaWeaponInfoModel.URL, (GachaWeaponInfoModel ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				OpenRetryDialog(ret.Error, () => RequestWeaponGachaInfo(onComplete));
				return;
			}
			foreach (var info in ret.result.gachaMasterList)
			{
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaWeaponCrystal")) as GameObject;
				obj.transform.parent = m_GridWeapon.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
				UI_GachaWeaponCrystal crystal = obj.GetComponent<UI_GachaWeaponCrystal>();
				crystal.Setup(info, ExecuteWeaponGacha);
				m_WeaponCrystals.Add(crystal);
			}
			m_GridWeapon.Reposition();
			onComplete();
		});
	}

	//==============================
	// ガチャを引く
	//==============================
	private void ExecuteCharaGacha(GachaMaster gm)
	{
		ExecuteCharaGacha(gm, GachaExeModel.URL);
	}

	private void ExecuteCharaGacha(GachaMaster gm, string url)
	{
		if (!CheckCrystal(gm.crystalNum))
		{
			return;
		}
		CurrentGachaMaster = gm;
		GachaExeSendParam param = new GachaExeSendParam();
		param.id = gm.id;
		param.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GachaExeSendParam, GachaExeModel>(url, param, (GachaExeModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				EndMapGacha();
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			var player = Singleton<GlobalDataManager>.I.m_Player;
			foreach (var card in ret.result.userCards)
			{
				if (card != null && !player.stockCards.Exists(c => c.ucId == card.ucId))
				{
					player.stockCards.Add(card);
				}
			}
			// The status carries the tutorial's step, which the tutorial draw moves on.
			player.status = ret.result.userStatus;
			UpdatePlayer(ret.result.crystal, ret.result.presentNum, ret.result.decks);

			Action<bool> onClose = (isOnceMore) =>
			{
				GameObject closed = m_Result;
				CloseResult();
				EndMapGacha();
				if (isOnceMore)
				{
					ExecuteCharaGacha(gm, url);
				}
				else if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
				{
					StartCoroutine(OpenBottomMenuAfter(closed));
				}
			};
			if (gm.num > 1)
			{
				UI_GachaCharaResultMulti result = CreateResult("UI/Prefabs/Gacha/UI_GachaCharaResultMulti").GetComponent<UI_GachaCharaResultMulti>();
				result.Owner = this;
				result.Open(ret.result, onClose);
			}
			else
			{
				UI_GachaCharaResult result = CreateResult("UI/Prefabs/Gacha/UI_GachaCharaResult").GetComponent<UI_GachaCharaResult>();
				result.Owner = this;
				result.Open(ret.result, onClose);
			}
		});
	}

	private void ExecuteWeaponGacha(GachaWeaponInfoModel.Param.Info info)
	{
		ExecuteWeaponGacha(info, GachaWeaponExeModel.URL);
	}

	private void ExecuteWeaponGacha(GachaWeaponInfoModel.Param.Info info, string url)
	{
		if (!CheckCrystal(info.crystalNum))
		{
			return;
		}
		LastWeaponGachaInfo = info;
		GachaWeaponExeSendParam param = new GachaWeaponExeSendParam();
		param.gId = info.id;
		param.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GachaWeaponExeSendParam, GachaWeaponExeModel>(url, param, (GachaWeaponExeModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				EndMapGacha();
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			// 倉庫に入らなかった武器はプレゼントボックスへ
			bool isPresent = ret.result.presentCnt > 0;
			if (!isPresent)
			{
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(ret.result.weapons);
			}
			// The status carries the tutorial's step, which the tutorial draw moves on.
			Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
			UpdatePlayer(ret.result.crystal, ret.result.presentNum, ret.result.decks);

			Action<bool> onClose = (isOnceMore) =>
			{
				GameObject closed = m_Result;
				CloseResult();
				EndMapGacha();
				if (isOnceMore)
				{
					ExecuteWeaponGacha(info, url);
				}
				else if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
				{
					StartCoroutine(OpenBottomMenuAfter(closed));
				}
			};
			if (info.num > 1)
			{
				UI_GachaWeaponResultMulti result = CreateResult("UI/Prefabs/Gacha/UI_GachaWeaponResultMulti").GetComponent<UI_GachaWeaponResultMulti>();
				result.Owner = this;
				result.Open(ret.result.weapons, onClose);
			}
			else if (ret.result.weapons.Count > 0)
			{
				UI_GachaWeaponResult result = CreateResult("UI/Prefabs/Gacha/UI_GachaWeaponResult").GetComponent<UI_GachaWeaponResult>();
				result.Owner = this;
				result.Open(ret.result.weapons[0], isPresent, true, onClose);
			}
		});
	}

	/// <summary>
	/// 引いた後: the player's crystals, presents and (when sent) decks, and the top menu.
	/// </summary>
	private static void UpdatePlayer(int crystal, int presentNum, List<DeckModel.Param> decks)
	{
		var player = Singleton<GlobalDataManager>.I.m_Player;
		player.status.crystal = crystal;
		player.status.presentNum = presentNum;
		if (decks.Count > 0)
		{
			player.decks = decks;
			player.RefreshDecks();
		}
		Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
	}

	/// <summary>
	/// The bottom menu's finger leads on to the tutorial's next step once the result, gone at a frame's end, has
	/// given the buttons back.
	/// </summary>
	private IEnumerator OpenBottomMenuAfter(GameObject result)
	{
		while (result != null)
		{
			yield return null;
		}
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
	}

	/// <summary>
	/// ジュエルが足りるか. When short, the player may go to the crystal shop.
	/// </summary>
	private bool CheckCrystal(int crystalNum)
	{
		if (crystalNum <= Singleton<GlobalDataManager>.I.m_Player.status.crystal)
		{
			return true;
		}
		OpenCrystalShortageDialog();
		return false;
	}

	private GameObject CreateResult(string path)
	{
		CloseResult();
		m_Result = Instantiate(Resources.Load(path)) as GameObject;
		m_Result.transform.parent = m_PlaceResult.transform;
		m_Result.transform.localPosition = Vector3.zero;
		m_Result.transform.localScale = Vector3.one;
		m_Result.transform.localRotation = Quaternion.identity;
		return m_Result;
	}

	private void CloseResult()
	{
		if (m_Result != null)
		{
			Destroy(m_Result);
			m_Result = null;
		}
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Tab Chara":
			ChangeTab(true);
			break;
		case "Button Tab Weapon":
			ChangeTab(false);
			break;
		}
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 街のショップメニュー
/// Category buttons open the building list of that category (or the storage). Picking a building
/// puts it on the first free place nearest the centre as the building under construction, and the
/// menu closes with true; Back closes it with false.
/// </summary>
public class ShopMenu : MonoBehaviour
{
	/// <summary>
	/// 建物のカテゴリー
	/// </summary>
	public enum Category
	{
		House,			// 家
		Training,		// 訓練所
		Decoration,		// 装飾
		Laboratory,		// 研究所
		Resource,		// 資源
		Storage,		// 倉庫
	}

	// 配置場所を探す範囲(中心からのグリッド数)
	private const int PlacementSearchRange = 20;

	[SerializeField]
	private GameObject m_CategoryObject;
	[SerializeField]
	private ShopBuildingList m_ShopBuildingList;
	// ショップのバッジ
	[SerializeField]
	private UIController.UIBadge m_BadgeStorage;

	private bool m_IsTutorial;
	private Action<bool> m_OnClose;

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(Action<bool> onClose)
	{
		m_OnClose = onClose;
		this.gameObject.SetActive(true);
		m_CategoryObject.SetActive(true);
		m_ShopBuildingList.gameObject.SetActive(false);
		UpdateDisplay();
		// The town's build tutorial points at the shop alone and then at the gold mine's row: its list opens at once.
		if (m_IsTutorial)
		{
			OpenList(Category.Resource);
		}
	}

	/// <summary>
	/// チュートリアル中か
	/// </summary>
	public void SetTutorial(bool isTutorial)
	{
		m_IsTutorial = isTutorial;
		m_ShopBuildingList.SetTutorial(isTutorial);
	}

	/// <summary>
	/// 表示の更新: the storage badge counts the buildings kept in storage.
	/// </summary>
	public void UpdateDisplay()
	{
		int keepNum = 0;
		foreach (TownModel.KeepInfo keepInfo in Singleton<GlobalDataManager>.I.m_Player.town.keepList)
		{
			keepNum += keepInfo.num;
		}
		m_BadgeStorage.SetNum(keepNum);
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Destroy()
	{
		m_ShopBuildingList.DestroyShopBuildingList();
		m_OnClose = null;
		this.gameObject.SetActive(false);
	}

	private void Close(bool result)
	{
		m_ShopBuildingList.DestroyShopBuildingList();
		m_ShopBuildingList.Close();
		this.gameObject.SetActive(false);
		if (m_OnClose != null)
		{
			var onClose = m_OnClose;
			m_OnClose = null;
			onClose(result);
		}
	}

	/// <summary>
	/// カテゴリーのリストを開く
	/// </summary>
	private void OpenList(Category category)
	{
		m_CategoryObject.SetActive(false);
		m_ShopBuildingList.CreateShopBuildingList(this.gameObject, category, Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr, OnSelectBuilding);
		m_ShopBuildingList.SetTutorial(m_IsTutorial);
		m_ShopBuildingList.Open();
	}

	/// <summary>
	/// リストの戻るボタン
	/// </summary>
	void OnShopListClose()
	{
		m_ShopBuildingList.Close();
		m_CategoryObject.SetActive(true);
	}

	/// <summary>
	/// 建物を選んだ
	/// </summary>
	private void OnSelectBuilding(GameObject itemObj)
	{
		ShopBuildingListItem item = itemObj.GetComponent<ShopBuildingListItem>();
		BuildingModel.Param data = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == item.BuildingId);
		int posX, posZ;
		if (data == null || !FindPlacement(data.gridX, data.gridZ, out posX, out posZ))
		{
			return;
		}
		int level = item.BuiltBuilding != null ? item.BuiltBuilding.bLevel : 1;
		StartCoroutine(Singleton<TownManager>.I.Build(level, data, posX, posZ, 0, (building) =>
		{
			if (item.BuiltBuilding != null)
			{
				// 倉庫から出した施設は置き場所を決めるだけ
				building.Info = item.BuiltBuilding;
				building.OnMoving(Building.MoveMode.StorageMove);
			}
			else
			{
				Singleton<TownManager>.I.SetConstructBuilding(building);
				Singleton<TownManager>.I.SelectBuilding(building);
			}
			Close(true);
		}));
	}

	/// <summary>
	/// 中心に近い空き場所を探す
	/// </summary>
	private bool FindPlacement(int sizeX, int sizeZ, out int posX, out int posZ)
	{
		for (int range = 0; range <= PlacementSearchRange; range++)
		{
			for (int x = -range; x <= range; x++)
			{
				for (int z = -range; z <= range; z++)
				{
					// この距離の輪だけ
					if (Mathf.Max(Mathf.Abs(x), Mathf.Abs(z)) != range) continue;
					if (Singleton<TownManager>.I.IsEnablePlacement(x, z, sizeX, sizeZ))
					{
						posX = x;
						posZ = z;
						return true;
					}
				}
			}
		}
		posX = posZ = 0;
		return false;
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button House": OpenList(Category.House); break;
		case "Button Training": OpenList(Category.Training); break;
		case "Button Decoration": OpenList(Category.Decoration); break;
		case "Button Laboratory": OpenList(Category.Laboratory); break;
		case "Button Resource": OpenList(Category.Resource); break;
		case "Button Storage": OpenList(Category.Storage); break;
		case "Button Back": Close(false); break;
		}
	}
}

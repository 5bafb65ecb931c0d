using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 探索画面
/// Opens its menu (the explore list, decks and requests) and holds the counter animation the menu
/// plays between its pages. Also answers the explore points of units and remaining times.
/// </summary>
public class UI_Explore : UIController
{
	[SerializeField]
	private UI_ExploreMenu m_ExploreMenu;
	[SerializeField]
	private UI_ExploreCounter m_ExploreCounter;

	public UI_ExploreCounter ExploreCounter { get { return m_ExploreCounter; } }

	public override void Open(Action<bool> onComplete)
	{
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		m_ExploreMenu.Owner = this;
		m_ExploreMenu.Open(() =>
		{
			if (onComplete != null)
			{
				onComplete(true);
			}
		});
	}

	/// <summary>
	/// 残り時間の表示 (h:mm:ss; 0:00:00 once it has passed)
	/// </summary>
	public static string GetRemainingTimeString(TimeSpan restTime)
	{
		if (restTime.Ticks < 0)
		{
			restTime = TimeSpan.Zero;
		}
		return string.Format("{0}:{1:00}:{2:00}", (int)restTime.TotalHours, restTime.Minutes, restTime.Seconds);
	}

	/// <summary>
	/// ユニット1体の探索ポイント
	/// Level and rarity weighted by the server's weights, raised by the explore's bonus percentages
	/// when the unit's weapon type or tribe matches.
	/// </summary>
	public static float GetExplorePoint(UnitModel.Param unit, ExploreModel.Param explore)
	{
		if (unit == null || unit.Card == null)
		{
			return 0f;
		}
		var card = unit.Card;
		float point = card.level * GlobalDataManager.I.weightLv + card.rarity * GlobalDataManager.I.weightRarity;
		if (explore == null)
		{
			return point;
		}
		int rate = 100;
		int weaponType = (int)card.WeaponType;
		if (explore.adWeId1 != 0 && explore.adWeId1 == weaponType) rate += explore.adWeValue1;
		if (explore.adWeId2 != 0 && explore.adWeId2 == weaponType) rate += explore.adWeValue2;
		if (explore.adTrId1 != 0 && card.IsTribe(explore.adTrId1)) rate += explore.adTrValue1;
		if (explore.adTrId2 != 0 && card.IsTribe(explore.adTrId2)) rate += explore.adTrValue2;
		if (explore.adPeId1 != 0 && explore.adPeId1 == card.personalityId) rate += explore.adPeValue1;
		if (explore.adPeId2 != 0 && explore.adPeId2 == card.personalityId) rate += explore.adPeValue2;
		return point * rate / 100f;
	}

	/// <summary>
	/// 部隊の探索ポイント
	/// </summary>
	public static float GetExplorePointSum(IEnumerable<UnitModel.Param> units, ExploreModel.Param explore)
	{
		float sum = 0f;
		foreach (var unit in units)
		{
			sum += GetExplorePoint(unit, explore);
		}
		return sum;
	}
}

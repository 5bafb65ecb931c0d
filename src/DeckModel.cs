/*
 * Holds a deck's units and derives the hand and its leader. In crusade mode it matches units by
 * user card id against the global player's crusade card and deck lists. Otherwise units with order
 * 0–3 form the hand, and order 0 is the leader.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class DeckModel : BaseModel
{
	public Param result;

	[Serializable]
	public class Param
	{
		public List<UnitModel.Param> units = new List<UnitModel.Param>();

		public List<UnitModel.Param> crusadeUnits
		{
			get
			{
				var units = new List<UnitModel.Param>();
				foreach (var vm in Singleton<GlobalDataManager>.I.m_Player.crusadeCards)
				{
					// The result follows the order of the player's crusadeCards, and any id with
					// no matching unit is skipped.
					var unit = this.units.Find(c => c.UcId == vm.UserCardId);
					if (unit != null)
					{
						units.Add(unit);
					}
				}
				return units;
			}
		}

		public List<UnitModel.Param> crusadeHandUnits
		{
			get
			{
				var units = new List<UnitModel.Param>();
				foreach (var vm in Singleton<GlobalDataManager>.I.m_Player.crusadeDeck)
				{
					// Only units that are also in crusadeUnits qualify, so a crusadeDeck entry
					// that is absent from crusadeCards is dropped.
					var unit = this.crusadeUnits.Find(c => c.UcId == vm.UserCardId);
					if (unit != null)
					{
						units.Add(unit);
					}
				}
				return units;
			}
		}

		public UnitModel.Param crusadeHandLeaderUnits
		{
			get
			{
				// The leader is the first crusadeDeck entry that resolves to a unit, and the
				// getter returns null if none does.
				foreach (var vm in Singleton<GlobalDataManager>.I.m_Player.crusadeDeck)
				{
					var unit = this.crusadeUnits.Find(c => c.UcId == vm.UserCardId);
					if (unit != null)
					{
						return unit;
					}
				}
				return null;
			}
		}

		public List<UnitModel.Param> HandUnits
		{
			get
			{
				if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsCrusade)
				{
					return this.crusadeHandUnits;
				}
				// Example: units with orders 2, 0, 5 and -1 give a hand of the order-0 unit
				// followed by the order-2 unit.
				var handUnits =
					from p in units
					where (p.order >= 0 && p.order < 4)
					orderby p.order
					select p;

				return handUnits.ToList();
			}
		}

		public UnitModel.Param HandLeaderUnit
		{
			get
			{
				if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsCrusade)
				{
					return this.crusadeHandLeaderUnits;
				}
				var handLeaderUnit =
					from p in units
					where (p.order == 0)
					select p;

				return handLeaderUnit.FirstOrDefault();
			}
		}
	}
}

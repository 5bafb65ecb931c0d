/*
 * Describes one party restriction on a quest and checks units and decks against it. mainType
 * selects the rule, subType holds its comma-separated parameters and checkVal its numeric limit.
 * Each Available method returns true at once unless the restriction is of its own type.
 * IsUnitRestricted dispatches to the matching check and negates it, and IsDeckRestricted reports
 * whether any hand unit of the deck fails.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// クエストが受けるパーティ制限
/// </summary>
public class QuestRestrict
{
	public enum RestrictMainType
	{
		NONE = 0,
		WEAPON_ONLY,
		COST,
		RARITY,
		CARD_LEVEL_ONLY,
		TRIBE_ONLY,
		WEAPON_UNIQUE_ONLY,
		WEAPON_TRIBE_ONLY,
	}

	public int id;
	public int mainType;
	public string subType = string.Empty;
	public int checkVal;
	public string text = string.Empty;

	public RestrictMainType MainType
	{
		get { return ( RestrictMainType )mainType; }
	}

	public List<Refer.WeaponType> AvailableWeaponTypes
	{
		get
		{
			List<Refer.WeaponType> weaponTypes = new List<Refer.WeaponType>();

			// Only WEAPON_ONLY yields types, and tokens that are not integers are skipped. An
			// empty subType therefore gives an empty list, and IsUnitRestricted then rejects every
			// unit.
			if ( MainType == RestrictMainType.WEAPON_ONLY ) {
				string[] types = subType.Split( ',' );
				foreach ( string type in types ) {
					int val = 0;
					if ( int.TryParse( type, out val ) ) {
						weaponTypes.Add( ( Refer.WeaponType )val );
					}
				}
			}

			return weaponTypes;
		}
	}

	/// <summary>
	/// ユニットコストが達成可能かどうか
	/// </summary>
	public bool AvailableCost( UnitModel.Param unit, DeckModel.Param deck )
	{
		if ( MainType != RestrictMainType.COST ) return true;

		int sumCost = 0;
		// In four-player coop only the given unit's cost counts. Otherwise the whole hand is
		// summed and unit is not used; for example, checkVal 50 with costs 20, 15 and 10 sums to
		// 45 and passes.
		if ( Singleton<CoopManager>.I.IsCoop4 ) {
			sumCost = unit.Card.cost;
		} else {
			foreach ( UnitModel.Param u in deck.HandUnits ) {
				sumCost += u.Card.cost;
			}
		}
		
		return ( checkVal >= sumCost ) ? true : false;
	}

	/// <summary>
	/// ユニットレアリティが達成可能かどうか
	/// </summary>
	public bool AvailableRarity( UnitModel.Param unit )
	{
		if ( MainType != RestrictMainType.RARITY ) return true;

		// Passes when the rarity is at most checkVal.
		return ( checkVal >= unit.Card.rarity ) ? true : false;
	}

	
	private class CardLevel
	{
		public int card;
		public int level;
	}
	/// <summary>
	/// ユニットレベルが達成可能かどうか
	/// </summary>
	public bool AvailableCardLevel( UnitModel.Param unit )
	{
		if ( MainType != RestrictMainType.CARD_LEVEL_ONLY ) return true;

		List<CardLevel> cardLevels = new List<CardLevel>();

		List<int> cards = new List<int>();
		List<int> levels = new List<int>();
		string[] elements = subType.Split( ',' );
		// cnt counts every token, parsed or not, so even positions are card ids and odd positions
		// are minimum levels. For example, 101,5,202,10 gives cards 101 and 202 with levels 5 and
		// 10.
		int cnt = 0;
		foreach ( string elem in elements ) {
			int val = 0;
			if ( int.TryParse( elem, out val ) ) {
				switch ( cnt % 2 ) {
				case 0:
					cards.Add( val );
					break;
				case 1:
					levels.Add( val );
					break;
				}
			}
			++cnt;
		}

		// When the counts do not match, such as a trailing card id with no level, every unit
		// passes.
		if ( cards.Count != levels.Count ) return true;

		{
			for ( var i=0; i<cards.Count; i++ ) {
				CardLevel cardLevel = new CardLevel();
				cardLevel.card = cards[i];
				cardLevel.level = levels[i];
				cardLevels.Add( cardLevel );
			}
		}

		// Passes when some pair names the unit's card id with a level at or below the unit's
		// level. For example, pair 202,10 accepts card 202 at level 12 but not at level 9.
		return ( cardLevels.Find( o => { return  o.card == unit.Card.cId && o.level <= unit.Level; } ) != null ) ? true : false;
	}

	/// <summary>
	/// ユニット種族が達成可能かどうか
	/// </summary>
	public bool AvailableTribe( UnitModel.Param unit )
	{
		if ( MainType != RestrictMainType.TRIBE_ONLY ) return true;

		List<int> tribes = new List<int>();
		{
			string[] elements = subType.Split( ',' );
			foreach ( string elem in elements ) {
				int val = 0;
				if ( int.TryParse( elem, out val ) ) {
					tribes.Add( val );
				}
			}
		}

		// If no tribes were parsed, no unit passes.
		bool available = false;
		foreach ( int tribe in tribes ) {
			if ( unit.Card.IsTribe( tribe ) ) {
				available = true;
				break;
			}
		}
		
		return available;
	}

	/// <summary>
	/// 同一武器種不可が達成可能かどうか
	/// </summary>
	public bool AvailableWeaponUnique( UnitModel.Param unit, DeckModel.Param deck )
	{
		if ( MainType != RestrictMainType.WEAPON_UNIQUE_ONLY ) return true;

		bool available = true;
		if ( Singleton<CoopManager>.I.IsCoop4 ) {
			//Coop4 should care only yourself
		} else {
			foreach ( UnitModel.Param u in deck.HandUnits ) {
				// Hand units with the unit's own card id are skipped, so the unit does not clash
				// with itself. Any other card with the same weapon type fails the check.
				if ( u.Card.cId != unit.Card.cId && u.Card.WeaponType == unit.Card.WeaponType ) {
					available = false;
				}
			}
		}
		return available;
	}

	/// <summary>
	/// 武器種かつ種族が達成可能かどうか
	/// </summary>
	public bool AvailableWeaponTribe( UnitModel.Param unit )
	{
		if ( MainType != RestrictMainType.WEAPON_TRIBE_ONLY ) return true;

		List<Refer.WeaponType> weaponTypes = new List<Refer.WeaponType>();
		List<int> tribes = new List<int>();

		bool weaponSetting = false;
		bool tribeSetting = false;
		// Keyword tokens decide where the numbers after them go; for example, weapon,1,2,tribe,3
		// gives weapon types 1 and 2 and tribe 3. Any non-numeric token clears both modes first,
		// so numbers after an unknown keyword, or before any keyword, are dropped.
		string[] elements = subType.Split( ',' );
		foreach ( string elem in elements ) {
			int val = 0;
			if ( int.TryParse( elem, out val ) ) {
				if ( weaponSetting )
					weaponTypes.Add( ( Refer.WeaponType )val );
				if ( tribeSetting )
					tribes.Add( val );
			} else {
				weaponSetting = false;
				tribeSetting = false;
				switch ( elem ) {
				case "weapon":
					weaponSetting = true;
					break;
				case "tribe":
					tribeSetting = true;
					break;
				}
			}
		}

		bool available = false;
		// The unit must match a listed weapon type and at least one listed tribe.
		if ( weaponTypes.Contains( unit.Card.WeaponType ) ) {
			foreach ( int tribe in tribes ) {
				if ( unit.Card.IsTribe( tribe ) ) {
					available = true;
					break;
				}
			}
		}

		return available;
	}

	// ユニットが外れるかどうか
	public bool IsUnitRestricted( UnitModel.Param unit, DeckModel.Param deck )
	{
		switch ( MainType ) {
		case RestrictMainType.WEAPON_ONLY: return !AvailableWeaponTypes.Contains( unit.Card.WeaponType );
		case RestrictMainType.COST: return !AvailableCost( unit, deck );
		case RestrictMainType.RARITY: return !AvailableRarity( unit );
		case RestrictMainType.CARD_LEVEL_ONLY: return !AvailableCardLevel( unit );
		case RestrictMainType.TRIBE_ONLY: return !AvailableTribe( unit );
		case RestrictMainType.WEAPON_UNIQUE_ONLY: return !AvailableWeaponUnique( unit, deck );
		case RestrictMainType.WEAPON_TRIBE_ONLY: return !AvailableWeaponTribe( unit );
		}
		// NONE and any unlisted main type never restrict.
		return false;
	}

	public bool IsDeckRestricted( DeckModel.Param deck )
	{
		// Returns on the first failing hand unit. Under COST outside four-player coop, every unit
		// sees the same deck sum, so one failure means all of them fail.
		if ( MainType > RestrictMainType.NONE ) {
			foreach ( UnitModel.Param unit in deck.HandUnits ) {
				if ( IsUnitRestricted( unit, deck ) ) return true;
			}
		}
		return false;
	}
}

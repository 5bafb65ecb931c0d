/*
 * Builds the outgoing id list from the player's stock weapons, keeping only those marked favorite.
 */
using System.Collections.Generic; 

public class WeaponUpdateFavoriteSendParam {

	public List<int> userWeaponIds = new List<int>(); 

	public WeaponUpdateFavoriteSendParam() {}
	
	public void SetupParam() {

		// Clearing first stops repeated calls from duplicating ids.
		userWeaponIds.Clear(); 
		foreach(WeaponModel.Param p in GlobalDataManager.I.m_Player.stockWeapons) {
			if(p.favorite) userWeaponIds.Add((int)p.UwId); 
		}
	}
}

using System.Collections.Generic;

public class AccessoryUpdateFavoriteSendParam {

	public List<int> userAccessoryIds = new List<int>();

	public AccessoryUpdateFavoriteSendParam() {}

	public void SetupParam() {

		// Rebuilt from the favourite stock accessories on every call.
		userAccessoryIds.Clear();
		foreach(AccessoryModel.Param p in GlobalDataManager.I.m_Player.stockAccessories) {
			if(p.favorite) userAccessoryIds.Add((int)p.UaId);
		}
	}
}

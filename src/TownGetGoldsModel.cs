/*
 * Sends several building ubIds in one request and gets back only the updated user status, with no
 * per-building amounts.
 */
using System.Collections.Generic;

public class TownGetGoldsModel : BaseModel {
	public TownGetGoldsModel.Param result = new TownGetGoldsModel.Param();
	public class Param {
		public UserStatusModel.Param userStatus;
	}

	public class RequestGetGolds {
		public static string path = "ajax/city/bulkmoneys";

		/// <summary>
		/// Starts empty, so ids can be added without allocating the list first.
		/// </summary>
		public List<int> ubIds = new List<int>();
	}
}

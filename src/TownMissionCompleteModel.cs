/*
 * Decodes the result of completing town missions: the refreshed mission page, counts, paging
 * fields, a get-all flag, user status and badge status. Every member starts allocated, so an empty
 * response still gives usable objects.
 */
using System.Collections.Generic;

public class TownMissionCompleteModel : BaseModel {
	public static string URL = "ajax/citymission/complete";

	public TownMissionCompleteModel.Param result = new TownMissionCompleteModel.Param();
	public class Param {
		/// <summary>
		/// Read-only alias that returns the same list instance as userTownMissions.
		/// </summary>
		public List<TownMissionModel.Param> townMissions
		{
			get
			{
				return this.userTownMissions;
			}
		}

		public int completeTownMissionNum;

		public int userTownMissionNum;

		public int pageNumMax;

		public int page;

		/// <summary>
		/// Int flag rather than bool, as the server sends it.
		/// </summary>
		public int isEnableGetAll;

		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<TownMissionModel.Param> userTownMissions = new List<TownMissionModel.Param>();
		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();
	}
}

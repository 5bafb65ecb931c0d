/*
 * Decodes one page of town missions along with paging, log mode, flags for missions present, new
 * and cleared, a get-all flag, a warning string, an access token, and expiry dates. The flags are
 * raw ints, and the expiry dates stay as date text with timezone fields, unparsed. Every list,
 * string and nested object starts non-null.
 */
using System.Collections.Generic;

public class TownMissionListModel : BaseModel {
	public static string URL = "ajax/citymission/list";

	public TownMissionListModel.Param result = new TownMissionListModel.Param();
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

		public int userTownMissionNum;

		public int pageNumMax;

		public bool isLog;

		/// <summary>
		/// Raw int flags; this model adds no bool wrappers for them.
		/// </summary>
		public int hasTownMission;

		public int hasTownMissionNew;

		public int hasTownMissionClear;

		public int isEnableGetAll;

		public List<TownMissionModel.Param> userTownMissions = new List<TownMissionModel.Param>();

		public string logWarn = string.Empty;

		/// <summary>
		/// Starts as an empty string rather than null when the response leaves it out.
		/// </summary>
		public string townMissionAccessToken = string.Empty;

		/// <summary>
		/// Date text plus timezone fields that are not parsed here, in the same shape as
		/// TownMasterModel's trade shop times.
		/// </summary>
		public TownMissionListModel.Param.WcatDateTime townMissionClearExpire = new TownMissionListModel.Param.WcatDateTime();

		public TownMissionListModel.Param.WcatDateTime townMissionNewExpire = new TownMissionListModel.Param.WcatDateTime();

		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();
		public class WcatDateTime
		{
			public string date;

			public int timezone_type;

			public string timezone;
		}
	}
}

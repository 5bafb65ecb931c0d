/*
 * Holds the reply to an explore shorten request sent to URL: the user's updated status and the
 * current list of user explores.
 */
using System.Collections.Generic;

public class ExploreShortenModel : BaseModel
{
	public ExploreShortenModel.Param result = new ExploreShortenModel.Param();

	public static string URL = "ajax/explore/shorten";


	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
	}
}

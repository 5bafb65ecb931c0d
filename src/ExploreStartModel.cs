/*
 * Holds the reply to an explore start request sent to URL: the cards involved and the refreshed
 * list of user explores.
 */
using System.Collections.Generic;

public class ExploreStartModel : BaseModel
{
	public ExploreStartModel.Param result = new ExploreStartModel.Param();
	public static string URL = "ajax/explore/start";
	
	
	public class Param
	{
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
	}
}

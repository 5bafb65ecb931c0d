/*
 * Response for cancelling an exploration, returning the updated cards and user exploration slots.
 */
using System.Collections.Generic;

public class ExploreRetireModel : BaseModel
{
	public static string URL = "ajax/explore/cancel";

	public Param result = new Param();

	public class Param
	{
		public List<CardModel.Param> cards = new List<CardModel.Param>();

		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
	}
}

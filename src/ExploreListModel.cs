/*
 * Response for the exploration list: weighting factors, a crystal rate, the available
 * explorations, the user explorations, cards, and a weapon edit flag that defaults to true.
 */
using System.Collections.Generic;

public class ExploreListModel : BaseModel
{
	public static string URL = "ajax/explore/list";

	public Param result = new Param();

	public class Param
	{
		public float weightLv;
		public float weightRarity;
		public int crystalPerSeconds;
		
		public List<ExploreModel.Param> explores = new List<ExploreModel.Param>();
		
		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
		
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		
		public bool isWeaponEditOpen = true;
	}
}

/*
 * Describes the result of a learn-skill request at the relative path in URL, grouping the updated
 * skill tree, items, cards, user status and one card's detail under result.
 */
using System.Collections.Generic;

public class SkillTreeLearnSkillModel : BaseModel
{
	public static string URL = "ajax/skilltree/learnskill";

	public Param result = new Param();
	
	public class Param 
	{
		public List<SkillTreeListModel.Skill> skillTree = new List<SkillTreeListModel.Skill>();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();

		/// <summary>
		/// Read-only alias that returns the same list object as skillTree, so edits through either
		/// name show in both.
		/// </summary>
		public List<SkillTreeListModel.Skill> skills { get { return skillTree; } }
	}
}

/*
 * Holds two requests keyed by card ucId, one to greet and one to end a talk event. The greet
 * response returns the card and its achievements.
 */
using System.Collections.Generic;

public class TownCitizenGreetModel : BaseModel {
	public TownCitizenGreetModel.Param result = new TownCitizenGreetModel.Param();
	public class Param {
		public CardModel.Param card;

		/// <summary>
		/// Starts empty, so a response without achievements still leaves a usable list.
		/// </summary>
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	public class RequestGreet {
		public static string path = "ajax/city/greet";

		public string ucId;
	}

	public class RequestTalkEventEnd {
		public static string path = "ajax/city/endtalkevent";

		public string ucId;
	}
}

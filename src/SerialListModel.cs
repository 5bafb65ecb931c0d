/*
 * Decodes the list of serials, each with an id, a name and an end date carried as date text plus
 * timezone fields.
 */
using System.Collections.Generic;

public class SerialListModel : BaseModel {
	public static string URL = "ajax/serial/list";

	public SerialListModel.Param result = new SerialListModel.Param();
	public class Param {
		/// <summary>
		/// Starts empty, so an empty response still gives a usable list.
		/// </summary>
		public List<SerialListModel.Serial> serials = new List<SerialListModel.Serial>();
	}

	public class Serial {
		public int id;

		public string name;

		/// <summary>
		/// The date stays as text and is not parsed here.
		/// </summary>
		public SerialListModel.EndDate endDate;
	}

	public class EndDate {
		public string date;

		public int timezone_type;

		public string timezone;
	}
}

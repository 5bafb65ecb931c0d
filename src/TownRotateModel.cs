/*
 * Sends lists of ubId and rotation values to the rotation call and reads back an integer success
 * value.
 */
using System.Collections.Generic;

public class TownRotateModel : BaseModel
{
	public Param result = new Param();

	public class Param {
		public int success;
	}

	public class Request
	{
		public List<int> ubId = new List<int>();
		public List<int> rotation = new List<int>();

		public static string path = "ajax/city/setrotation";
	}
}

/*
 * Holds the tribe master list, where each tribe has an id, a name and a short name.
 */
using System.Collections.Generic;

public class TribeMasterModel : BaseModel
{
	public class Param {
		// API固有のパスはset必須
		public static string path = string.Empty;
		public List<TribeParam> tribeArr = new List<TribeParam>();
	}

	public class TribeParam
	{
		public int	id;
		public string	name;
		public string	shortName;
	}
}

/// <summary>
/// Request and response for the city script call: an asset name is sent, and an enable flag is
/// returned.
/// </summary>
public class TownTalkAssetNameModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public int enable;
		public string assetName;
	}


	public class Request
	{
		public static string path = "ajax/city/script";
		public string assetName;
	}
}

/// <summary>
/// Response for Game Center auth registration, which adds userId and uh to the inherited deck list
/// parameters.
/// </summary>
public class RegistAuthGameCenterModel : BaseModel
{
	public static string URL = "ajax/regist/authgamecenter";

	public Param result = new Param();

	public class Param : DeckAllListModel.Param
	{
		public int userId;
		public string uh = string.Empty;
	}
}

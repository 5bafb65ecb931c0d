/// <summary>
/// Pairs an empty result with a request holding one invite code string.
/// </summary>
public class InputInviteCode : BaseModel {
    public Param result = new Param();

	public class Param
	{
	}

	public class Request
	{
		public static string URL = "ajax/user/inputinvitecode";
		public string inviteCode;
	}
}

/// <summary>
/// Pairs a target-user result with a /ajax/friend/mutualfollow request holding targetCode and
/// dryRun.
/// </summary>
public class MutualFollowModel : BaseModel
{

	public class Param {
		public int targetUserId;
		public string targetUserName;
	}

	public Param result = new Param();

	public class Request {
		public static string path = "/ajax/friend/mutualfollow";
		public string targetCode;
		public int dryRun;
	}

}

/// <summary>
/// Pairs a success result with an ajax/opinion/post request holding msg.
/// </summary>
public class OpinionPostModel : BaseModel {
    public Param result = new Param();

	public class Param 
	{
		public int success;
	}

	public class Request {
        public static string URL = "ajax/opinion/post";
		public string msg;
    }

}

/// <summary>
/// Response and request for changing the secret question; the request's static URL names the
/// endpoint and result.success holds the outcome.
/// </summary>
public class RegisterChangeQuestionModel : BaseModel
{
	public Param result = new Param();
	
	public class Param
	{
		public int success;
	}

	public class RequestChangeQuestion
	{
		public static string URL = "ajax/regist/changesecretquestion";

		public int secretQuestionType;			// 秘密の質問
		public string secretQuestionAnswer;		// 秘密の質問の答え
	}
}

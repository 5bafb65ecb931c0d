/// <summary>
/// Response for the tutorial step log call; result starts null.
/// </summary>
public class TutorialStepLogModel : BaseModel
{
	public Param result;
	public static string URL = "ajax/user/tutorialsteplog";

	public class Param
	{
	}
}

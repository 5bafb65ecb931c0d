/// <summary>
/// Uses the quest-complete result shape with one fixed relative endpoint.
/// </summary>
public class QuestSkipCompleteModel : BaseModel
{
	public QuestCompleteModel.Param result = new QuestCompleteModel.Param();

	public static string URL
	{
		get
		{
			return "ajax/quest/skipcomplete";
		}
	}
}

namespace AISystem
{
	/// <summary>
	/// AIの定義アセット (AISystem/... resources); AIRuntimeController runs a copy of it.
	/// </summary>
	[System.Serializable]
	public class AIController : Controller
	{
	}
}

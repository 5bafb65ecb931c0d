using UnityEngine;

/// <summary>
/// AIコントローラー基底. Runs an AI definition from AISystem/... through an AIRuntimeController on
/// the same object.
/// </summary>
public class AIControllerBase : ControllerBase
{
	[HideInInspector]
	public AIRuntimeController aiRuntimeController;

	/// <summary>
	/// 活動中か. An enemy becomes active once it is hurt or its group is.
	/// </summary>
	public bool IsActive = false;

	public override Identity GetIdentity()
	{
		return Identity.AI;
	}

	/// <summary>
	/// AIを作成. path names the AI resource; with no such resource the runtime has no controller.
	/// </summary>
	public void SetupAIController(string path)
	{
		if (aiRuntimeController == null)
		{
			aiRuntimeController = gameObject.GetComponent<AIRuntimeController>();
			if (aiRuntimeController == null)
			{
				aiRuntimeController = gameObject.AddComponent<AIRuntimeController>();
			}
		}
		aiRuntimeController.originalController = Resources.Load(path) as AISystem.AIController;
		aiRuntimeController.SetAIController();
	}
}

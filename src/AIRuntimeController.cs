using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AIの実行コンポーネント. Runs a copy of originalController on this GameObject while enabled, and
/// passes the character's events to it.
/// </summary>
public class AIRuntimeController : MonoBehaviour
{
	public AISystem.AIController originalController;
	[HideInInspector]
	public AISystem.AIController controller;

	/// <summary>
	/// 経過時間カウンター. Every counter grows by the frame's time while the AI runs.
	/// </summary>
	public Dictionary<string, float> timeCounters = new Dictionary<string, float>();

	void Awake()
	{
		SetAIController();
	}

	public void SetAIController()
	{
		controller = (originalController != null) ? originalController.CreateRuntime<AISystem.AIController>(gameObject) : null;
	}

	void Update()
	{
		List<string> keys = new List<string>(timeCounters.Keys);
		foreach (string key in keys)
		{
			timeCounters[key] += Time.deltaTime;
		}
		if (controller != null)
		{
			controller.Update();
		}
	}

	public AISystem.NamedParameter GetParameter(string name)
	{
		return (controller != null) ? controller.GetParameter(name) : null;
	}

	public void SetBool(string name, bool value)
	{
		AISystem.BoolParameter parameter = GetParameter(name) as AISystem.BoolParameter;
		if (parameter != null)
		{
			parameter.Value = value;
		}
	}

	public void InvokeDamage(DamageData damage)
	{
		SendEvent("OnDamage");
	}

	public void InvokeForceCharacterToIdle()
	{
		SendEvent("OnForceCharacterToIdle");
	}

	public void InvokeSetOnGround()
	{
		SendEvent("OnSetOnGround");
	}

	public void InvokeSetIntoGround()
	{
		SendEvent("OnSetIntoGround");
	}

	public void InvokeVariableSet()
	{
		SendEvent("OnVariableSet");
	}

	private void SendEvent(string eventName)
	{
		if (controller != null)
		{
			controller.SendEvent(eventName);
		}
	}
}

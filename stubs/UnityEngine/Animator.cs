// Part of the Unity engine stand-in: the Mecanim Animator; it keeps its parameters and the state last played on each layer (no controller graph runs).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private const string BaseLayerName = "Base Layer";

		private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		private readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();
		private readonly List<string> m_Triggers = new List<string>();
		private readonly Dictionary<int, string> m_States = new Dictionary<int, string>();

		public void SetBool(string name, bool value) => m_Bools[name] = value;

		public bool GetBool(string name) => m_Bools.TryGetValue(name, out bool value) && value;

		public void SetInteger(string name, int value) => m_Integers[name] = value;

		public void SetTrigger(string name)
		{
			if (!m_Triggers.Contains(name)) m_Triggers.Add(name);
		}

		// A state name may carry its layer ("Base Layer.Action").
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			m_States[layer < 0 ? 0 : layer] = stateName.Contains(".") ? stateName : BaseLayerName + "." + stateName;
		}

		public void CrossFade(string stateName, float transitionDuration, int layer = -1) => Play(stateName, layer);

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			m_States.TryGetValue(layerIndex, out string fullPath);
			return new AnimatorStateInfo(fullPath);
		}
	}

	public struct AnimatorStateInfo
	{
		private readonly string m_FullPath;

		internal AnimatorStateInfo(string fullPath)
		{
			m_FullPath = fullPath;
		}

		// True for the state's own name or its full path with the layer.
		public bool IsName(string name)
		{
			if (m_FullPath == null || name == null) return false;
			return name == m_FullPath || name == m_FullPath.Substring(m_FullPath.LastIndexOf('.') + 1);
		}
	}
}

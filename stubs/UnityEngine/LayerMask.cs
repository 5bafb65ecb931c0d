// Part of the Unity engine stand-in: layer masks and the project's layer names.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		// The engine's built-in layers, then the layers the game's scripts name, from 8 on.
		private static readonly string[] s_LayerNames =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Player", "Monster", "Friend", "Stage", "StageObject", "BreakableStageObject", "StageCharaHit", "StageAction",
			"PlayerAction", "MonsterAction", "HitStageOnly", "CharacterIgnore", "CharacterPusher", "Telepo", "StageEvent", "SystemGUI",
			"WCAT_UI", "3DEffect", "TutorialFinger", "", "", "", "", "",
		};

		private int m_Mask;

		public int value
		{
			get => m_Mask;
			set => m_Mask = value;
		}

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(s_LayerNames, layerName);
		}

		public static string LayerToName(int layer) => layer >= 0 && layer < s_LayerNames.Length ? s_LayerNames[layer] : "";
	}
}

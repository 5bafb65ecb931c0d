// Part of the Unity engine stand-in: the system clipboard, kept in memory.
namespace UnityEngine
{
	public class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}
}

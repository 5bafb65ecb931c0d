// Part of the Unity engine stand-in: a text file among the game's assets; there are none, so a loaded one is empty.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; } = "";
	}
}

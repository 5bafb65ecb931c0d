// Part of the Unity engine stand-in: a sound asset; nothing is played.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}
}

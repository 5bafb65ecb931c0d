// Part of the Unity engine stand-in: an animation clip; it keeps its length and wrap mode and moves nothing.
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode = WrapMode.Default;
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}
}

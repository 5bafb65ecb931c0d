// Part of the Unity engine stand-in: the screen's size in pixels (landscape, as the game's UI is laid out) and its sleep setting, kept.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; } = 960;
		public static int height { get; internal set; } = 640;

		// Seconds before the screen dims, or a SleepTimeout value.
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}

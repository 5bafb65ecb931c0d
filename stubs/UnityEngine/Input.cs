// Part of the Unity engine stand-in: input as the host feeds it (UnityEngine.Host.InputFeed); no touch screen is sensed.
namespace UnityEngine
{
	public static class Input
	{
		private const int ButtonCount = 3;

		private static readonly bool[] s_Held = new bool[ButtonCount];
		private static readonly int[] s_DownFrame = new int[ButtonCount];
		private static readonly int[] s_UpFrame = new int[ButtonCount];

		public static Vector3 mousePosition { get; internal set; }

		public static int touchCount => 0;

		public static LocationService location { get; } = new LocationService();

		public static bool GetMouseButton(int button) => button >= 0 && button < ButtonCount && s_Held[button];
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < ButtonCount && s_DownFrame[button] == Time.frameCount && s_DownFrame[button] != 0;
		public static bool GetMouseButtonUp(int button) => button >= 0 && button < ButtonCount && s_UpFrame[button] == Time.frameCount && s_UpFrame[button] != 0;

		// A change fed between frames shows in the next frame.
		internal static void SetButton(int button, bool held)
		{
			if (s_Held[button] == held) return;
			s_Held[button] = held;
			if (held) s_DownFrame[button] = Time.frameCount + 1;
			else s_UpFrame[button] = Time.frameCount + 1;
		}

		internal static void Reset()
		{
			for (int i = 0; i < ButtonCount; i++)
			{
				s_Held[i] = false;
				s_DownFrame[i] = 0;
				s_UpFrame[i] = 0;
			}
			mousePosition = Vector3.zero;
			location.Stop();
		}
	}

	// The device's location; there is no location device here, so a started service fails.
	public class LocationService
	{
		public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;

		public LocationInfo lastData => default(LocationInfo);

		public void Start() => status = LocationServiceStatus.Failed;

		public void Stop() => status = LocationServiceStatus.Stopped;
	}

	public struct LocationInfo
	{
		public float latitude;
		public float longitude;
	}

	public enum LocationServiceStatus
	{
		Stopped,
		Initializing,
		Running,
		Failed,
	}
}

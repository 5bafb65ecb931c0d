// Part of the Unity engine stand-in: how the host and the tests feed the pointer to Input (screen pixels, origin bottom left).
namespace UnityEngine.Host
{
	public static class InputFeed
	{
		public static void MoveMouse(Vector3 position) => Input.mousePosition = position;

		public static void PressMouse(Vector3 position, int button = 0)
		{
			Input.mousePosition = position;
			Input.SetButton(button, true);
		}

		public static void ReleaseMouse(Vector3 position, int button = 0)
		{
			Input.mousePosition = position;
			Input.SetButton(button, false);
		}
	}
}

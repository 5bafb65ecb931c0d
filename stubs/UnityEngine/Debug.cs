// Part of the Unity engine stand-in: log output goes to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);

		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

		public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
	}
}

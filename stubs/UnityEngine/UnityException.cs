// Part of the Unity engine stand-in: the exception the engine throws for its own errors.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
	}
}

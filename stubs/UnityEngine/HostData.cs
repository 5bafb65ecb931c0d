// Part of the Unity engine stand-in: a session entry of the legacy master server's host list.
namespace UnityEngine
{
	public sealed class HostData
	{
		public string gameName;
		public int connectedPlayers;
		public int playerLimit;
		public string comment;
	}
}

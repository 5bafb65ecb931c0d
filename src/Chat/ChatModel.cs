/*
 * Holds a chat list response: a Param wrapping ChatInfo entries of leader, name, message, level,
 * date and talking values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Chat
{
	public class ChatModel : BaseModel
	{
		public Param param;

		public class Param
		{
			public List<ChatInfo> chatInfo;
		}
	}

	[SerializeField]
	public class ChatInfo
	{
		public int LeaderChara;
		public string Name;
		public string Message;
		public int Level;
		public int Date;
		public int Talking;
	}
}

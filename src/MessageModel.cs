/*
 * Holds one page of messages plus pageNumMax; the message list starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageModel : BaseModel
{

	[System.Serializable]
	public class Param
	{
		public int pageNumMax;
		public List<MessageInfo> messageInfoList = new List<MessageInfo>();
	}

	public Param result = new Param();
}

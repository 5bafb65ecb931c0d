/*
 * Drop-list lookup: the request sends a quest id and a hard value, and the result's `drops` starts
 * null. `URL` is a writable static field, not a property.
 */
using System;

public class QuestDropItemModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public QuestCompleteModel.Drop drops;
	}

	public class SendParam
	{
		public int qid;

		public int hard;
	}

	public Param result = new Param();

	public static string URL = "ajax/quest/dropitemlist";
}

/*
 * Response listing events and quests together, with both lists starting empty. `URL` is a writable
 * static field rather than a computed property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestEventListModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public List<LocationEventModel.Param> events = new List<LocationEventModel.Param>();

		public List<QuestModel.Param> quests = new List<QuestModel.Param>();
	}

	public Param result = new Param();

	public static string URL = "ajax/quest/eventlist";
}

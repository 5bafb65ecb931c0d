/*
 * The state of the crusade event and of the player in it.
 */
using System;
using System.Collections.Generic;

public class CrusadeEventModel : BaseModel
{
	public static string URL = "ajax/crusade/event";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public CrusadeStatusModel crusadeStatus = new CrusadeStatusModel();
	}
}

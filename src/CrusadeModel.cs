/*
 * The crusade event currently held, if any.
 */
using System;
using System.Collections.Generic;

public class CrusadeModel : BaseModel
{
	public static string URL = "ajax/crusade/info";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int eventId;
	}
}

/*
 * Gives the refill info endpoint and a result that holds a serializable list of refill masters.
 */
using System;
using System.Collections.Generic;

public class RestBonusRefillModel : BaseModel
{
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Starts as an empty list rather than null, so callers can iterate it directly.
		/// </summary>
		public List<RestBonusRefillMaster> refillMasterList = new List<RestBonusRefillMaster>();
	}

	public static string URL = "ajax/restbonusrefill/info";

	public RestBonusRefillModel.Param result = new RestBonusRefillModel.Param();
}

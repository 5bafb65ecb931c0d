/*
 * Response of a rest bonus refill purchase, carrying the crystal count and a rest bonus status,
 * with URL naming the endpoint.
 */
using System;


public class RestBonusRefillPurchaseModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int crystal;
		public RestBonusStatus restBonusStatus = new RestBonusStatus();
	}

	public static string URL = "ajax/restbonusrefill/purchaserefill";
}

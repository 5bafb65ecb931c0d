/*
 * Purchase product details; it is not a `BaseModel`, and `details` starts null.
 */
using System.Collections.Generic;

public class PurchaseDetailModel
{
	public class Detail
	{
		public string productId;

		public double price;

		public string description;

		public string title;

		public string currencyCode;
	}

	public List<Detail> details;
}

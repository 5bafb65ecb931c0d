/*
 * Response for the elite ranking call, holding the elitePoint and eliteRank integers.
 */
using System;
using UnityEngine;

public class EliteRankingModel : BaseModel
{
	public static string URL = "ajax/user/eliteranking";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int elitePoint;

		public int eliteRank;
	}
}

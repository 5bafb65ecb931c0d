/*
 * Response to a continue request: the crystal count, a continue token and per-user tokens. The two
 * static properties pick the endpoint from the current mode each time they are read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestContinueModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int crystal;

		public string ct = string.Empty;

		public List<QuestGenerateModel.UserContinueToken> userContinueTokens = new List<QuestGenerateModel.UserContinueToken>();
	}

	public Param result = new Param();

	public static string URL_ALL
	{
		get
		{
			// Unlike `URL_ONE`, this has no crusade branch, so crusade sessions outside co-op use
			// the quest endpoint.
			if (Singleton<CoopManager>.I.IsCoop)
			{
				return "ajax/coop/continueall";
			}
			return "ajax/quest/continueall";
		}
	}

	public static string URL_ONE
	{
		get
		{
			if (Singleton<CoopManager>.I.IsCoop)
			{
				return "ajax/coop/continueone";
			}
			if (Singleton<InGameManager>.I.IsCrusade)
			{
				return "ajax/crusade/continueone";
			}
			return "ajax/quest/continueone";
		}
	}
}

/*
 * Response model for the ajax/guild/withdraw path, whose result carries an integer success value.
 */
using System;
using UnityEngine;

public class GuildWithdrawModel : BaseModel {

	[System.Serializable]
	public class Param {
		public int success;		/// <summary>ギルド脱退 結果 0:失敗 0以上:成功</summary>
	}


	public static string URL = "ajax/guild/withdraw";

	public Param result = new Param();
}

/*
 * Response of the Game Center account check. result pairs the user id and name tied to the Game
 * Center account with the user id, player id and name stored on the device, so the two can be
 * compared.
 */
using System;


public class RegistCheckGameCenterAccountModel : BaseModel
{
	public static string URL = "ajax/regist/checkgamecenteraccount";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int gameCenterUserId;	// GameCenterのアカウントと紐づいたところのカードフォンID：多分、DBのuser_id
		public int localCookieUserId;	// 端末に保存されているカードフォンID：DBのuser_id
	
		public string gameCenterUserName = string.Empty;	// GameCenterのアカウントと紐づいているところのユーザ名
		public string localCookieGameCenterId = string.Empty;	// 端末に保存されているGameCenterのプレイヤーID
		public string localCookieUserName = string.Empty;	// 端末に保存されている、GameCenterとは関係ないところのユーザ名
	}
}

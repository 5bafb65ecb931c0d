/*
 * Response of account auth registration by email and password. result carries the same members as
 * the Google auth response, plus the guild add parameters and the guild quest bonus. IsResetUser
 * and IsEnableFollowMatch are true only when their integer is exactly 1. lKeys is the only
 * collection without a default list, while userInfo, userStatus and both guild members start as
 * new instances.
 */
using System.Collections.Generic;

using System.Collections.Generic;

public class RegistAuthWcatModel : BaseModel
{
	public Param result = new Param();
	public static string URL = "ajax/regist/authwcat";

	public class Param : DeckAllListModel.Param
	{
		public int userId;

		/// <summary>アカウント引継ぎ復旧同等動作中かどうか</summary>
		public int isResetUser;

		/// <summary>Login時に使用する署名</summary>
		public string uh = string.Empty;
		
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();

		// 加算系パラメータ
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();

		/// <summary>isResetUserの判定</summary>
		public bool IsResetUser { get { return isResetUser == 1; } }

		// ギルドボーナス（加算系パラメータ）
		public UserStatusModel.GuildAddParam guildAddParam = new UserStatusModel.GuildAddParam();

		// ギルドボーナス（クエストボーナス）
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();
		
		// フォローマッチングが有効かどうかのフラグ.
		public int enableFollowMatch;
		// 迷宮調査が開放されているか.
		public bool isExploreOpen;
		// 迷宮チュートリアルを通ったか.
		public bool exploreTutorial;
		// フォローマッチングが有効かどうか.
		public bool IsEnableFollowMatch { get { return 1 == this.enableFollowMatch; } }
		// ロケーションのキー一覧
		public List<string> lKeys;
	}
}

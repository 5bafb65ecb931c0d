/*
 * Holds the reply to applying a guild skill tree choice through URL: whether a skill was learned
 * just now, the guild level, the skill tree, the items and the bonus values.
 */
using System.Collections.Generic;

/** @brief スキルツリー適用モデル
*/
public class GuildSkillTreeApplyModel : BaseModel
{
	public GuildSkillTreeApplyModel.Param result = new GuildSkillTreeApplyModel.Param();
	public static string URL = "ajax/guildskilltree/apply";

	public class Param
	{
		public bool isSkillLearn;					///< 今習得処理をしたかどうか
		public int guildLevel;						///< 現在のギルドレベル
		/// <summary>
		/// The skills property returns this same list rather than a copy, so a change made through
		/// either name shows in both.
		/// </summary>
		public List<GuildSkillTreeListModel.Skill> skillTree = new List<GuildSkillTreeListModel.Skill>();		///< ギルドスキルツリー情報
		public List<ItemModel.Param> items = new List<ItemModel.Param>();	///< アイテム情報一覧

		public UserStatusModel.GuildAddParam guildAddParam = new UserStatusModel.GuildAddParam();			// ギルドスキルツリーボーナス
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();	// ギルドクエスト達成ボーナス

		/** @brief スキル一覧 */
		public List<GuildSkillTreeListModel.Skill> skills { get { return skillTree; } }
	}
}

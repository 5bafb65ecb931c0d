/*
 * Pairs the relative path ajax/guild/join with a result object built from types reused from
 * UserStatusModel and GuildInfoModel.
 */
using System;

public class GuildJoinModel : BaseModel
{
    public GuildJoinModel.Param result = new Param();

    public static string URL = "ajax/guild/join";

    [Serializable]
    public class Param
    {
        /// <summary>
        /// Each of these three parts is created when Param is constructed, so none of them starts
        /// null.
        /// </summary>
        public UserStatusModel.GuildAddParam guildAddParam   = new UserStatusModel.GuildAddParam();

        public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus   = new UserStatusModel.GuildAddQuestBonus();

        public GuildInfoModel.Param guildInfo = new GuildInfoModel.Param();

        public Param()
        {
            return;
        }
    }

}

/* EOF */

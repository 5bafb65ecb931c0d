/// <summary>
/// An empty class whose only member is a constructor that does nothing.
/// </summary>
public class GuildRankingListSendParam
{

    public GuildRankingListSendParam()
    {
        return;
    }
}

/* EOF */

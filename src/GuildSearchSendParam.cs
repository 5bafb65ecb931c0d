/// <summary>
/// All filters except name are ints and read 0 unless set.
/// </summary>
public class GuildSearchSendParam
{
	public	string	name;
	public int	minRank;//ギルド条件
	public int	maxRank;
	public int	minLevel;//ギルドレベル
	public int	maxLevel;
	public int	isActive;//アクティブか
	public int	acceptType;//どのように参加を承認するか
	public int	country;//国情報
	public int	forJoin;
}

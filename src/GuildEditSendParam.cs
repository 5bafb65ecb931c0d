/// <summary>
/// Request fields for editing a guild's description, join rules, country and flag.
/// </summary>
public class GuildEditSendParam
{
	public int	guildId;
	public string	description;
	public int	acceptType;
	public int	needRank;
	public int	country;
	public int	flagColor;
	public int	flagDesign;
	public int	flagAccessory;
}

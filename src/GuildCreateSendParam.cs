/// <summary>
/// Request fields for creating a guild: name, description, join rules, country and flag parts, with
/// the current jewels.
/// </summary>
public class GuildCreateSendParam
{
	public int	nowCrystal;
	public string	name;
	public string	description;
	public int	acceptType;
	public int	needRank;
	public int	country;
	public int	flagColor;
	public int	flagDesign;
	public int	flagAccessory;
}

/// <summary>
/// Holds a single region number, with no logic or other fields.
/// </summary>
public class CheckRegisterParam
{
	public int region;
}

/// <summary>
/// The sound events that a gacha character's animation raises through Player.PlaySE.
/// </summary>
public class GachaCharacterEvent
{
	public enum SEType
	{
	}
}

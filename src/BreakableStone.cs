/// <summary>
/// Breakable object with no visual break effect; breaking plays the statue sound.
/// </summary>
public class BreakableStone : BreakableObjectBase
{
	public override void PlayBreakEffect()
	{
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.statue, false, 0f);
	}
}

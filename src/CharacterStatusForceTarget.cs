/// <summary>
/// Non-bad forced-target status; setup adds its owner to the hate map of each enemy that has a
/// target object, and its effect plays on the ground with buff-scaled duration.
/// </summary>
public class CharacterStatusForceTarget : CharacterStatus
{
	public override void Setup ( Character owner , AttackTable.HitData hit )
	{
		int		statusEffectId	= -1;
		// A num2 of -1 picks a fixed default effect, a positive num2 is used as is, and any other
		// value keeps -1.
		if ( hit.num2 == -1 )
		{
			statusEffectId	= 2830;
		}
		else if ( 0 < hit.num2 )
		{
			statusEffectId	= hit.num2;
		}
		base.Setup( owner , hit , statusEffectId );
		statusId	= (int)STATUS.FORCE_TARGET;

		foreach ( Character t in Singleton<CharacterManager>.I.GetEnemies() )
		{
			if ( t.targetObject != null )
			{
				if ( ! t.ContainsHateMap( owner ) )
				{
					// The entry starts at zero hate, and the contains check keeps one entry per
					// owner.
					t.HateMap.Add( new Character.HateWrapper( owner , new Hate() { Accumulation = 0f , Volatilization = 0f } ) );
				}
			}
		}
	}
	public override bool IsBad()
	{
		return	false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override float GetEffectTime()
	{
		float	time	= base.GetEffectTime();
		return	owner.GetBuffTime( time );
	}

	protected override void PlayEffect ( int id )
	{
		PlayEffectGround( id );
	}
}

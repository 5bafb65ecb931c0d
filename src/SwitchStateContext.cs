/// <summary>
/// Treats only states whose ID is 3 or 4 as sync states.
/// </summary>
public class SwitchStateContext : StateContext<SwitchBase>
{
	protected override bool isSyncState(IState state)
	{
		int iD = state.GetID();
		if (iD == 3 || iD == 4)
		{
			return true;
		}
		return false;
	}
}

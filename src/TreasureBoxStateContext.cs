/// <summary>
/// Treasure box state context that treats every state as a sync state.
/// </summary>
public class TreasureBoxStateContext : StateContext<TreasureBox>
{
	protected override bool isSyncState(IState state)
	{
		return true;
	}
}

/// <summary>
/// 状態. A state is entered and left by its context, started once before its first update, and
/// answers from Update the state that should follow it (itself to stay).
/// </summary>
public interface IState
{
	int GetID();
	void Start();
	IState Update();
	void OnEnter(IState prev_state);
	void OnExit(IState next_state);
	void OnDrawGizmos();
}

/// <summary>
/// 状態コンテキスト. Lets code that does not know the owner type read and change the current state
/// (a placed object holds the context of its own kind, DoorStateContext, SwitchStateContext, ...).
/// </summary>
public interface IStateContext
{
	IState CurrentState { get; }
	void SetState(IState state, bool isRequiredSync = true);
	void Update();
	void OnDestroy();
	void OnDrawGizmos();
}

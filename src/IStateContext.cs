/// <summary>
/// 状態コンテキスト. Lets code that does not know the owner type read the current state.
/// </summary>
public interface IStateContext
{
	IState CurrentState { get; }
}

/// <summary>
/// 個別ステートのID of the move, step and monster states; Move shares Refer.State.Move.
/// </summary>
public enum eStateID
{
	Move = Refer.State.Move,
	StepIn = 400,
	Warp,
	CautionIdle,
	ModeChange,
}

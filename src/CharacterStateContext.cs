/// <summary>
///  IStateに保持されるデータをステートコンテキスト用にまとめたもの
/// </summary>
public class CharacterStateContext<T> : StateContext<Character> where T: Character
{
	/// <summary>
	/// Jump sync packets are throttled to at most one per 0.2 seconds of 3D time; every other state
	/// id skips the switch and returns true, so it is synced on every call.
	/// </summary>
	private const float SYNC_STATE_INTERVAL = 0.2f;

	/// <summary>
	/// Starts at the full interval, so the first Jump check passes at once and resets the timer to
	/// 0.
	/// </summary>
	private float elapsedTime = SYNC_STATE_INTERVAL;

	/// 状態同期パケットを送信すべきかどうか
	protected override bool isSyncState(IState state)
	{
		bool isRet = true;
		// The timer advances on every call, whatever the state, so time spent in other states also
		// counts toward the next Jump sync.
		elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;

		switch(state.GetID())
		{
			case (int)Character.StateID.Jump:
				if(elapsedTime < SYNC_STATE_INTERVAL){
					isRet = false;
				}else{
					elapsedTime = 0f;
				}
				break;
		}
		return isRet;
	}
}

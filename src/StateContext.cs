public abstract class StateBase<T> : IState where T : UnityEngine.MonoBehaviour
{
	T _owner;
	protected StateBase(T owner)
	{
		_owner = owner;
	}

	public virtual T owner
	{
		get
		{
			return _owner;
		}
		set
		{
			_owner = value;
		}
	}

	public virtual int GetID()
	{
		return -1;
	}
	public virtual void Start()
	{
	}
	public virtual IState Update()
	{
		return this;
	}

	/// <summary>
	/// 物理演算系の関数と同期して呼ばれる
	/// </summary>
	public virtual void FixedUpdate()
	{
	}

	public virtual void OnEnter(IState prev_state)
	{
	}
	public virtual void OnExit(IState next_state)
	{
	}
	public virtual void OnDrawGizmos()
	{
	}
}

public class StateContext<T> : IStateContext where T : UnityEngine.MonoBehaviour
{
	private bool isChanged;

	public StateContext()
	{
	}

	public IState CurrentState { get; set; }
	public IState CurrentStateForOnExit { get; set; }

	/// <summary>
	/// CurrentState already points at the new state when the old state's OnExit runs.
	/// CurrentStateForOnExit holds the outgoing state during OnExit and the incoming one during
	/// OnEnter.
	/// </summary>
	public virtual void SetState(IState state, bool isRequiredSync = true)
	{
		IState cur_state = CurrentState;

		CurrentStateForOnExit = CurrentState;
		CurrentState = state;

		if (cur_state != null)
		{
			cur_state.OnExit(CurrentState);
		}

		CurrentStateForOnExit = state;
		if (CurrentState != null)
		{
			CurrentState.OnEnter(cur_state); 
		}

		// Makes the next Update call Start on the new state before its Update.
		isChanged = true;

		// Broadcast only in co-op on a stage (a character out of game, such as the lobby's unit edit, has no stage
		// object id), only for states the subclass accepts in isSyncState (the base accepts none), and only if the
		// caller did not pass isRequiredSync = false.
		if (state != null && Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && Singleton<StageManager>.IsValid() && isSyncState(state) && isRequiredSync) {
			SendState(state);
		}
	}

	public void SendState(IState state) {
		Coop_Model_StatePacket packet = Coop_Model_StatePacket.ToPacket(state);
		// ToPacket can return null; then nothing is sent.
		if (packet == null) {
			return;
		}
		Singleton<CoopManager>.I.SendInGameStatePacketBroadcast(packet, packet.GetType(), true);
	}

	public virtual void Update()
	{
		if (CurrentState == null)
		{
			return;
		}

		// Start may itself call SetState. The loop keeps calling Start on each newer state until
		// one leaves CurrentState unchanged, or sets none, which ends this Update.
		while (isChanged)
		{
			IState before_start = CurrentState;

			CurrentState.Start();
			if (CurrentState == null)
			{
				return;
			}
			if (before_start == CurrentState)
			{
				//StartでSetStateされていなければ変更を終わる
				isChanged = false;
			}
		}

		IState ret = CurrentState.Update();
		// If Update called SetState, isChanged is true and the returned state is ignored. A
		// returned state is set with sync required.
		if(!isChanged && ret != CurrentState )
		{
			SetState(ret);
		}
	}
	public virtual void OnDestroy()
	{
		if (CurrentState != null)
		{
			CurrentState.OnExit(null);
			CurrentState = null;
		}
	}
	public virtual void OnDrawGizmos()
	{
		if (CurrentState != null)
		{
			CurrentState.OnDrawGizmos();
		}
	}

	protected virtual bool isSyncState(IState state) {
		return false;
	}
}

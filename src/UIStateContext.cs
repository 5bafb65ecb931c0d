/// <summary>
/// 状態コンテキスト for screens and the out-game flow. Setting CurrentState changes the state: the
/// old state's OnExit and then the new state's OnEnter run, and the new state is already current
/// while they do, so an OnEnter may itself change the state again. Update runs the current state
/// and moves to the state it answers.
/// </summary>
public class UIStateContext<T> : IStateContext where T : class, IState
{
	private T m_CurrentState;

	public T CurrentState
	{
		get
		{
			return m_CurrentState;
		}
		set
		{
			SetState(value);
		}
	}

	IState IStateContext.CurrentState
	{
		get
		{
			return m_CurrentState;
		}
	}

	public void SetState(IState state)
	{
		T prevState = m_CurrentState;
		m_CurrentState = state as T;

		if (prevState != null)
		{
			prevState.OnExit(m_CurrentState);
		}
		if (m_CurrentState != null)
		{
			m_CurrentState.OnEnter(prevState);
		}
	}

	void IStateContext.SetState(IState state, bool isRequiredSync)
	{
		SetState(state);
	}

	void IStateContext.OnDestroy()
	{
	}

	void IStateContext.OnDrawGizmos()
	{
	}

	public void Update()
	{
		if (m_CurrentState == null)
		{
			return;
		}

		// A state that changed the state itself during Update keeps that change.
		T state = m_CurrentState;
		IState nextState = state.Update();
		if (m_CurrentState == state && nextState != state)
		{
			SetState(nextState);
		}
	}
}

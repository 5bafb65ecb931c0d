using System.Collections.Generic;
using UnityEngine;

namespace AISystem
{
	/// <summary>
	/// AIのステートマシン. Holds the named parameters and the states; the current state's actions run
	/// in order, and a transition is taken when its event is raised (the event "Finished" is raised
	/// once every action of the state has finished and the character is idle again) and its bool
	/// parameter, if any, is true.
	/// </summary>
	[System.Serializable]
	public class Controller : UnityEngine.Object
	{
		public const string FinishedEvent = "Finished";

		[System.Serializable]
		public class Transition
		{
			public string eventName;
			public string condition;
			public string toState;
		}

		[System.Serializable]
		public class State
		{
			public string name;
			public List<BaseAction> actions = new List<BaseAction>();
			public List<Transition> transitions = new List<Transition>();
		}

		public List<NamedParameter> parameters = new List<NamedParameter>();
		public List<State> states = new List<State>();
		public string startState;

		[System.NonSerialized]
		public GameObject gameObject;
		private State currentState;
		private int actionIndex;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public State CurrentState
		{
			get { return currentState; }
		}

		public NamedParameter GetParameter(string name)
		{
			return parameters.Find(p => p.name == name);
		}

		/// <summary>
		/// 実行用の複製. Parameters and actions are copied so that each character keeps its own.
		/// </summary>
		public T CreateRuntime<T>(GameObject owner) where T : Controller, new()
		{
			T runtime = new T();
			runtime.name = name;
			foreach (State state in states)
			{
				State copyState = new State();
				copyState.name = state.name;
				copyState.transitions = state.transitions;
				foreach (BaseAction action in state.actions)
				{
					copyState.actions.Add(action.Copy());
				}
				runtime.states.Add(copyState);
			}
			runtime.startState = startState;
			runtime.gameObject = owner;
			foreach (NamedParameter parameter in parameters)
			{
				NamedParameter copy = (NamedParameter)System.Activator.CreateInstance(parameter.GetType());
				foreach (var field in parameter.GetType().GetFields())
				{
					field.SetValue(copy, field.GetValue(parameter));
				}
				copy.name = parameter.name;
				runtime.parameters.Add(copy);
			}
			return runtime;
		}

		public void Update()
		{
			if (currentState == null)
			{
				ChangeState(startState != null ? states.Find(s => s.name == startState) : (states.Count > 0 ? states[0] : null));
				if (currentState == null)
				{
					return;
				}
			}

			// Actions run one after another; each starts once the previous one has finished.
			while (actionIndex < currentState.actions.Count)
			{
				BaseAction action = currentState.actions[actionIndex];
				if (action.IsFinished == false)
				{
					action.OnUpdate();
					if (action.IsFinished == false)
					{
						return;
					}
				}
				action.OnExit();
				++actionIndex;
				if (actionIndex < currentState.actions.Count)
				{
					currentState.actions[actionIndex].Enter(this);
				}
			}
			// The move or action skill that the state's actions started plays to its end first.
			Character character = gameObject.GetComponent<Character>();
			if (character != null && character.StateContext.CurrentState != null && !(character.StateContext.CurrentState is CharacterStateIdle))
			{
				return;
			}
			SendEvent(FinishedEvent);
		}

		public void SendEvent(string eventName)
		{
			if (currentState == null)
			{
				return;
			}
			foreach (Transition transition in currentState.transitions)
			{
				if (transition.eventName != eventName)
				{
					continue;
				}
				if (string.IsNullOrEmpty(transition.condition) == false)
				{
					BoolParameter condition = GetParameter(transition.condition) as BoolParameter;
					if (condition == null || condition.Value == false)
					{
						continue;
					}
				}
				ChangeState(states.Find(s => s.name == transition.toState));
				return;
			}
		}

		public void ChangeState(State state)
		{
			if (currentState != null && actionIndex < currentState.actions.Count)
			{
				currentState.actions[actionIndex].OnExit();
			}
			currentState = state;
			actionIndex = 0;
			if (currentState != null && currentState.actions.Count > 0)
			{
				currentState.actions[0].Enter(this);
			}
		}
	}
}

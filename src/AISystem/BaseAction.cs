namespace AISystem
{
	/// <summary>
	/// AIステートの中で実行されるアクションの基底. The owning state enters it once, updates it every
	/// frame until it calls Finish, and exits it when the state is left.
	/// </summary>
	[System.Serializable]
	public abstract class BaseAction
	{
		public Controller owner;

		public bool IsFinished { get; private set; }

		public void Enter(Controller controller)
		{
			owner = controller;
			IsFinished = false;
			OnEnter();
		}

		/// <summary>
		/// Each runtime gets actions of its own, so that owner and the action's state are not shared.
		/// </summary>
		public BaseAction Copy()
		{
			return (BaseAction)MemberwiseClone();
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnExit()
		{
		}

		protected void Finish()
		{
			IsFinished = true;
		}
	}
}

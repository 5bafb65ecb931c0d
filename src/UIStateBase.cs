/// <summary>
/// UI基盤 - ステート. A screen's states are created without arguments (by their type) and given their
/// owner afterwards.
/// </summary>
public abstract class UIStateBase<T> : StateBase<T> where T : UnityEngine.MonoBehaviour
{
	protected UIStateBase() : base(null)
	{
	}
}

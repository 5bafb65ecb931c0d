// Part of the NGUI stand-in: while the object is dragged, calls the named method on the target with this
// component, whose Direction holds the last move.
using UnityEngine;

public class UIButtonDragMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	public Vector2 Direction { get; private set; }

	void OnDrag(Vector2 delta)
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		Direction = delta;
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
	}
}

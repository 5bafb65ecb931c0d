// Part of the NGUI stand-in: on a tap, calls the named method on the target with this component.
using UnityEngine;

public class UIButtonShortTapMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
	}
}

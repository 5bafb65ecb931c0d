// Part of the NGUI stand-in: the camera that sends touch events to the interface objects under it. Nothing
// senses the screen here; the host and the tests raise a touch on an object with Click, which goes the way of
// a touch: the object becomes lastHit and hoveredObject, then gets OnPress(true), OnPress(false) and OnClick,
// each sent by Notify.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;
	public static RaycastHit lastHit;

	public LayerMask eventReceiverMask = -1;
	// Raycasts reach this far; 0 or less means up to the camera's far clip plane.
	public float rangeDistance = -1f;

	public new Camera camera
	{
		get { return GetComponent<Camera>(); }
	}

	// Sends the event to the object's behaviours, as the touch that caused it would.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// Taps the object: false when a touch could not reach it (it is inactive, its collider is off, or it is a
	// button that is not enabled).
	public static bool Click(GameObject go)
	{
		return Click(go, go != null ? go.transform.position : Vector3.zero);
	}

	// Taps the object at a world point on it (a slider's bar takes its value from where the touch lands).
	public static bool Click(GameObject go, Vector3 point)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider collider = go.GetComponent<Collider>();
		if (collider != null && !collider.enabled) return false;
		foreach (UIButtonColor button in go.GetComponents<UIButtonColor>())
		{
			if (!button.isEnabled) return false;
		}
		hoveredObject = go;
		lastHit = new RaycastHit { collider = collider, point = point };
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		// A finger that has lifted hovers over nothing, and its hit does not outlive the touch.
		hoveredObject = null;
		lastHit = new RaycastHit();
		return true;
	}
}

using UnityEngine;

public class LogoTrigger : MonoBehaviour
{
	public System.Action onComplete;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Completes on the first frame with no clip playing, even the very first.
		if (!animation.isPlaying) {
			if (onComplete != null) {
				onComplete();
			}
			Destroy( gameObject );

		}
	}
}

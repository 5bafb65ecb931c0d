using UnityEngine;

/// <summary>
/// 押し込むスイッチ. A character's pusher or a pushed block entering it turns it on, and it stays on
/// until Reset.
/// </summary>
public class PressSwitch : SwitchBase
{
	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
		bool isChara = listener != null && listener.parentChara != null && !listener.parentChara.IsDead();
		if (isChara || collider.gameObject.GetComponent<MoveObject>() != null)
		{
			Validate();
		}
	}

	public void Reset()
	{
		Invalidate();
	}
}

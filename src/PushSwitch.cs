using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 踏むスイッチ. Valid while a character stands on it: the characters whose pusher collider is in
/// its trigger are counted, and the switch turns off when the last one has left or died.
/// </summary>
public class PushSwitch : SwitchBase
{
	protected List<Character> pushingCharas = new List<Character>();

	protected int pushingCount
	{
		get { return pushingCharas.Count; }
	}

	protected override void Update()
	{
		base.Update();
		if (pushingCharas.RemoveAll(c => c == null || c.IsDead()) > 0 && pushingCount == 0)
		{
			Invalidate();
		}
	}

	protected virtual void OnTriggerStay(Collider collider)
	{
		AddCharaFromCollider(collider);
	}

	protected virtual void OnTriggerExit(Collider collider)
	{
		Character chara = GetPushingChara(collider);
		if (chara == null || !pushingCharas.Remove(chara))
		{
			return;
		}
		if (pushingCount == 0)
		{
			Invalidate();
		}
	}

	/// <summary>
	/// A live character whose pusher collider is in the trigger pushes the switch.
	/// </summary>
	protected void AddCharaFromCollider(Collider collider)
	{
		Character chara = GetPushingChara(collider);
		if (chara == null || chara.IsDead() || pushingCharas.Contains(chara))
		{
			return;
		}
		pushingCharas.Add(chara);
		Validate();
	}

	private static Character GetPushingChara(Collider collider)
	{
		if (collider.gameObject.layer != LayerMask.NameToLayer("CharacterPusher"))
		{
			return null;
		}
		CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
		return listener != null ? listener.parentChara : null;
	}
}

/*
 * Drives characters from received packets instead of thinking: Thinking returns false, and Update
 * applies each state packet while the stage allows user control. It then erases the used packets.
 */
using UnityEngine;

/// <summary>
/// ネットワークコントローラー.
/// </summary>
public class NetworkController : ControllerBase
{
	public override Identity GetIdentity()
	{
		return Identity.Network;
	}

	public override bool Thinking()
	{
		return false;
	}

	public void Update()
	{
		if (Singleton<StageManager>.IsValid () == false || Singleton<StageManager>.I.IsUserControlable() == false) 
		{
			return;
		}

		foreach(var packet in owner.PacketReceiver.packets)
		{
			var flagpaket = packet as Coop_Model_StatePacket;
			if(flagpaket != null)
			{
				var state = flagpaket.ToState();
				if(state != null)
				{
					// A dead Monster ignores state packets. Every state packet is queued for
					// deletion, even when ToState returns null.
					if (!(owner is Monster) || !owner.IsDead()) {
						owner.StateContext.SetState (state);
					}
				}
				owner.PacketReceiver.AddDeleteQueue (packet);
			}
		}
		// 消し込みを行う.
		owner.PacketReceiver.EraseUsedPacket();
	}
}

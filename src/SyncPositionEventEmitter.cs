using UnityEngine;

/// <summary>
/// In co-op, sends the position and facing of the character it is on every EmissionInterval
/// seconds, so that the other clients' copies stay where it is.
/// </summary>
public class SyncPositionEventEmitter : SyncEventEmitter
{
	private StageObject m_Owner;

	private void Awake()
	{
		m_Owner = GetComponent<StageObject>();
	}

	protected override void Emit()
	{
		Coop_Model_Position packet = new Coop_Model_Position();
		packet.position = transform.position;
		packet.direction = transform.rotation.eulerAngles.y;
		packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(m_Owner);
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet, false, null);
	}
}

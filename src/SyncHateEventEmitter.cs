using UnityEngine;

/// <summary>
/// In co-op, sends the threat values of the character it is on every EmissionInterval seconds, so
/// that the other clients' copies go after the same targets.
/// </summary>
public class SyncHateEventEmitter : SyncEventEmitter
{
	private Character m_Owner;

	public SyncHateEventEmitter()
	{
		EmissionInterval = 10f;
	}

	private void Awake()
	{
		m_Owner = GetComponent<Character>();
	}

	protected override void Emit()
	{
		Coop_Model_Hate packet = new Coop_Model_Hate();
		packet.HateMap = m_Owner.HateMap;
		packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(m_Owner);
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet, false, null);
	}
}

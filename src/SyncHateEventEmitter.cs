using UnityEngine;

/// <summary>
/// In co-op, sends the threat values of the character it is on every EmissionInterval seconds, so
/// that the other clients' copies go after the same targets.
/// </summary>
public class SyncHateEventEmitter : MonoBehaviour
{
	public float EmissionInterval = 10f;

	private float m_Timer;

	private Character m_Owner;

	private void Awake()
	{
		m_Owner = GetComponent<Character>();
	}

	private void Update()
	{
		m_Timer += Singleton<TimeManager>.I.DeltaTime3D;
		if (m_Timer < EmissionInterval)
		{
			return;
		}
		m_Timer = 0f;
		if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop || !Singleton<StageManager>.IsValid())
		{
			return;
		}
		Coop_Model_Hate packet = new Coop_Model_Hate();
		packet.HateMap = m_Owner.HateMap;
		packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(m_Owner);
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet, false, null);
	}
}

using UnityEngine;

/// <summary>
/// In co-op, sends the position and facing of the character it is on every EmissionInterval
/// seconds, so that the other clients' copies stay where it is.
/// </summary>
public class SyncPositionEventEmitter : MonoBehaviour
{
	public float EmissionInterval = 3f;

	private float m_Timer;

	private StageObject m_Owner;

	private void Awake()
	{
		m_Owner = GetComponent<StageObject>();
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
		Coop_Model_Position packet = new Coop_Model_Position();
		packet.position = transform.position;
		packet.direction = transform.rotation.eulerAngles.y;
		packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(m_Owner);
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet, false, null);
	}
}

using UnityEngine;

/// <summary>
/// In co-op, sends a packet about the object it is on every EmissionInterval seconds, so that the
/// other clients' copies keep up with it (基本クラス). Subclasses build and send the packet.
/// </summary>
public abstract class SyncEventEmitter : MonoBehaviour
{
	public float EmissionInterval = 3f;

	private float m_Timer;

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
		Emit();
	}

	protected abstract void Emit();
}

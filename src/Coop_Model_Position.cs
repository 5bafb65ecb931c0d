using UnityEngine;

/// <summary>
/// 位置の同期; direction is the yaw in degrees.
/// </summary>
public class Coop_Model_Position : Coop_Model_Base
{
	public Vector3 position;
	public float direction;

	public Coop_Model_Position()
	{
		packet_type = PACKET_TYPE.POSITION;
	}
}

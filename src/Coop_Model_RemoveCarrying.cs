using UnityEngine;

/// <summary>
/// 運搬をやめる; the object is put down at CarryableObjectPos.
/// </summary>
public class Coop_Model_RemoveCarrying : Coop_Model_Base
{
	public Vector3 CarryableObjectPos;

	public Coop_Model_RemoveCarrying()
	{
		packet_type = PACKET_TYPE.REMOVE_CARRYING;
	}
}

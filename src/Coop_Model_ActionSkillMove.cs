/*
 * Packs an acting character's move rotation and speed into a packet addressed by the character's
 * stage object id.
 */
using UnityEngine;

/// <summary>
/// アクション中の移動; the acting character's move rotation and speed.
/// </summary>
public class Coop_Model_ActionSkillMove : Coop_Model_Base
{
	public Quaternion moveRotation;
	public float moveSpeed;

	public Coop_Model_ActionSkillMove()
	{
		packet_type = PACKET_TYPE.ACTION_SKILL_MOVE;
	}

	/// <summary>
	/// Chains to this() so packet_type is always set.
	/// </summary>
	public Coop_Model_ActionSkillMove(Character owner, Quaternion moveRotation, float moveSpeed) : this()
	{
		dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
		this.moveRotation = moveRotation;
		this.moveSpeed = moveSpeed;
	}
}

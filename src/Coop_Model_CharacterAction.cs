/*
 * Converts between a character's action state and a packet. ToPacket copies the skill id,
 * position, yaw and look flag out of the state. ToState finds the owner by stage object id, builds
 * a fresh state and copies those values back before setting up the skill. The static helpers take
 * the base packet type, so derived packets can reuse them.
 */
using UnityEngine;

/// <summary>
/// アクション. The skill, where the action started and which way the actor faced; packets of the
/// actions of particular characters derive from this one and share its fields.
/// </summary>
[StatePacket(typeof(CharacterStateAction), typeof(Coop_Model_CharacterAction.Converter))]
public class Coop_Model_CharacterAction : Coop_Model_StatePacket
{
	public int skillId;
	public Vector3 initialPosition;
	public float initialRotation;
	public bool isLookTarget;

	public Coop_Model_CharacterAction()
	{
		packet_type = PACKET_TYPE.CHARACTER_ACTION;
	}

	public static void SetStateParamsToPacket(Coop_Model_CharacterAction packet, CharacterStateAction state)
	{
		packet.skillId = state.SkillId;
		packet.initialPosition = state.owner.transform.position;
		// Only the yaw in degrees is sent; for example, a facing of (0, 90, 0) travels as 90.
		packet.initialRotation = state.owner.transform.eulerAngles.y;
		packet.isLookTarget = state.isLookTarget;
		packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(state.owner);
	}

	public static void SetPacketParamsToState(CharacterStateAction state, Coop_Model_CharacterAction packet)
	{
		state.initialPosition = packet.initialPosition;
		state.initialRotation = packet.initialRotation;
		state.isLookTarget = packet.isLookTarget;
		// Setup runs last, after the copied fields are already on the state.
		state.Setup(packet.skillId);
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			CharacterStateAction state = new CharacterStateAction(owner);
			SetPacketParamsToState(state, (Coop_Model_CharacterAction)packet);
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			Coop_Model_CharacterAction packet = new Coop_Model_CharacterAction();
			SetStateParamsToPacket(packet, (CharacterStateAction)state);
			return packet;
		}
	}
}

/*
 * ToPacket reads the owner's stage object id, speed, direction, start position and skill-waiting
 * flag off a PlayerStateMove. ToState resolves that id to a Player and passes the four values to
 * Setup, copying each one unchanged.
 */
using UnityEngine;

/// <summary>
/// プレイヤー移動: the speed and direction of the move and where it started.
/// </summary>
[StatePacket(typeof(PlayerStateMove), typeof(Coop_Model_PlayerMove.Converter))]
public class Coop_Model_PlayerMove : Coop_Model_StatePacket
{
	public float speed;
	public Vector3 direction;
	public Vector3 position;
	public bool isSkillWaiting;

	public Coop_Model_PlayerMove()
	{
		packet_type = PACKET_TYPE.PLAYER_MOVE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_PlayerMove move = (Coop_Model_PlayerMove)packet;
			Player owner = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			PlayerStateMove state = new PlayerStateMove(owner);
			// Setup takes speed, direction, position, then the flag; direction and position are
			// both Vector3, so swapping them would still compile.
			state.Setup(move.speed, move.direction, move.position, move.isSkillWaiting);
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlayerStateMove st = (PlayerStateMove)state;
			Coop_Model_PlayerMove packet = new Coop_Model_PlayerMove();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			packet.speed = st.Speed;
			packet.direction = st.Direction;
			packet.position = st.PlayerPosition;
			packet.isSkillWaiting = st.IsSkillWaiting;
			return packet;
		}
	}
}

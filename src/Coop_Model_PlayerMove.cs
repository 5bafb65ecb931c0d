/// <summary>
/// プレイヤー移動
/// </summary>
[StatePacket(typeof(PlayerStateMove), typeof(Coop_Model_PlayerMove.Converter))]
public class Coop_Model_PlayerMove : Coop_Model_StatePacket
{
	public Coop_Model_PlayerMove()
	{
		packet_type = PACKET_TYPE.PLAYER_MOVE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Player owner = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new PlayerStateMove(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlayerStateMove st = (PlayerStateMove)state;
			Coop_Model_PlayerMove packet = new Coop_Model_PlayerMove();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

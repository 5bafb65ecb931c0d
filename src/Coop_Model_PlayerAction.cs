/// <summary>
/// プレイヤーアクション
/// </summary>
[StatePacket(typeof(PlayerStateAction), typeof(Coop_Model_PlayerAction.Converter))]
public class Coop_Model_PlayerAction : Coop_Model_StatePacket
{
	public Coop_Model_PlayerAction()
	{
		packet_type = PACKET_TYPE.PLAYER_ACTION;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Player owner = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new PlayerStateAction(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlayerStateAction st = (PlayerStateAction)state;
			Coop_Model_PlayerAction packet = new Coop_Model_PlayerAction();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

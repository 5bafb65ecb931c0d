/// <summary>
/// 扉を閉じる
/// </summary>
[StatePacket(typeof(Door.DoorStateClose), typeof(Coop_Model_DoorClose.Converter))]
public class Coop_Model_DoorClose : Coop_Model_StatePacket
{
	public Coop_Model_DoorClose()
	{
		packet_type = PACKET_TYPE.DOOR_CLOSE;
	}

	/// <summary>
	/// Maps a door close state to and from a packet holding the door's stage object id alone.
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The id must name a Door; any other stage object makes the cast throw.
			Door owner = (Door)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new Door.DoorStateClose(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			Door.DoorStateClose st = (Door.DoorStateClose)state;
			Coop_Model_DoorClose packet = new Coop_Model_DoorClose();
			// Only the door's id is packed.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

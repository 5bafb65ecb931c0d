/// <summary>
/// 扉を開く
/// </summary>
[StatePacket(typeof(Door.DoorStateOpen), typeof(Coop_Model_DoorOpen.Converter))]
public class Coop_Model_DoorOpen : Coop_Model_StatePacket
{
	/// <summary>
	/// Sets only the type tag; the door itself is named through dest_object_id.
	/// </summary>
	public Coop_Model_DoorOpen()
	{
		packet_type = PACKET_TYPE.DOOR_OPEN;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Looks up the object at dest_object_id; if it is not a Door, the cast throws.
			Door owner = (Door)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new Door.DoorStateOpen(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			// The owner's stage object id is the only data sent.
			Door.DoorStateOpen st = (Door.DoorStateOpen)state;
			Coop_Model_DoorOpen packet = new Coop_Model_DoorOpen();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

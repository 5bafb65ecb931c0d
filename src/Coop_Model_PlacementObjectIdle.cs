/// <summary>
/// 配置物の待機
/// </summary>
[StatePacket(typeof(PlacementObject.PlacementObjectStateIdle), typeof(Coop_Model_PlacementObjectIdle.Converter))]
public class Coop_Model_PlacementObjectIdle : Coop_Model_StatePacket
{
	public Coop_Model_PlacementObjectIdle()
	{
		// Sets only the type tag; the idle state needs nothing but its owner.
		packet_type = PACKET_TYPE.PLACEMENTOBJECT_IDLE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Resolves the id to a PlacementObject, where another type makes the cast throw, and
			// builds a new idle state for it.
			PlacementObject owner = (PlacementObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new PlacementObject.PlacementObjectStateIdle(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlacementObject.PlacementObjectStateIdle st = (PlacementObject.PlacementObjectStateIdle)state;
			Coop_Model_PlacementObjectIdle packet = new Coop_Model_PlacementObjectIdle();
			// The owner's stage object id is the only data written.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// 配置物の破壊
/// </summary>
[StatePacket(typeof(PlacementObject.PlacementObjectStateCrush), typeof(Coop_Model_PlacementObjectCrush.Converter))]
public class Coop_Model_PlacementObjectCrush : Coop_Model_StatePacket
{
	public Coop_Model_PlacementObjectCrush()
	{
		// Sets only the type tag; the placed object is named through dest_object_id.
		packet_type = PACKET_TYPE.PLACEMENTOBJECT_CRUSH;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The object at dest_object_id must be a PlacementObject, or the cast throws; it is
			// the only input to the crush state.
			PlacementObject owner = (PlacementObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new PlacementObject.PlacementObjectStateCrush(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlacementObject.PlacementObjectStateCrush st = (PlacementObject.PlacementObjectStateCrush)state;
			Coop_Model_PlacementObjectCrush packet = new Coop_Model_PlacementObjectCrush();
			// Only the owner's id is sent, so both sides must map it to the same placed object.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

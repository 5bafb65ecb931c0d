/// <summary>
/// 動く床のリセット
/// </summary>
[StatePacket(typeof(MoveObject.MoveObjectStateReset), typeof(Coop_Model_MoveObjectReset.Converter))]
public class Coop_Model_MoveObjectReset : Coop_Model_StatePacket
{
	public Coop_Model_MoveObjectReset()
	{
		// Sets only the type tag; the reset state is rebuilt from its owner alone.
		packet_type = PACKET_TYPE.MOVEOBJECT_RESET;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The object at dest_object_id must be a MoveObject, or the cast throws; no other
			// packet data reaches the state.
			MoveObject owner = (MoveObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MoveObject.MoveObjectStateReset(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MoveObject.MoveObjectStateReset st = (MoveObject.MoveObjectStateReset)state;
			Coop_Model_MoveObjectReset packet = new Coop_Model_MoveObjectReset();
			// Only the owner's id is sent.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

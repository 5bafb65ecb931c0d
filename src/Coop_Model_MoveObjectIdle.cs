/// <summary>
/// 動く床の待機
/// </summary>
[StatePacket(typeof(MoveObject.MoveObjectStateIdle), typeof(Coop_Model_MoveObjectIdle.Converter))]
public class Coop_Model_MoveObjectIdle : Coop_Model_StatePacket
{
	public Coop_Model_MoveObjectIdle()
	{
		// Sets only the type tag; the idle state carries nothing but its owner.
		packet_type = PACKET_TYPE.MOVEOBJECT_IDLE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The object at dest_object_id must be a MoveObject, or the cast throws; it becomes
			// the idle state's owner.
			MoveObject owner = (MoveObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MoveObject.MoveObjectStateIdle(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MoveObject.MoveObjectStateIdle st = (MoveObject.MoveObjectStateIdle)state;
			Coop_Model_MoveObjectIdle packet = new Coop_Model_MoveObjectIdle();
			// Only the owner's stage object id is written.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

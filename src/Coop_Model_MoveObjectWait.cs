/// <summary>
/// 動く床の停止
/// </summary>
[StatePacket(typeof(MoveObject.MoveObjectStateWait), typeof(Coop_Model_MoveObjectWait.Converter))]
public class Coop_Model_MoveObjectWait : Coop_Model_StatePacket
{
	public Coop_Model_MoveObjectWait()
	{
		// Sets only the type tag; dest_object_id carries the owner.
		packet_type = PACKET_TYPE.MOVEOBJECT_WAIT;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Resolves the id to a MoveObject, where another type makes the cast throw, and wraps
			// it in a new wait state.
			MoveObject owner = (MoveObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MoveObject.MoveObjectStateWait(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MoveObject.MoveObjectStateWait st = (MoveObject.MoveObjectStateWait)state;
			Coop_Model_MoveObjectWait packet = new Coop_Model_MoveObjectWait();
			// Writes just the owner's stage object id, mirroring ToState.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

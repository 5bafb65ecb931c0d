/// <summary>
/// 動く床の移動
/// </summary>
[StatePacket(typeof(MoveObject.MoveObjectStateMove), typeof(Coop_Model_MoveObjectMove.Converter))]
public class Coop_Model_MoveObjectMove : Coop_Model_StatePacket
{
	public Coop_Model_MoveObjectMove()
	{
		// Sets only the type tag; the moving object is named through dest_object_id.
		packet_type = PACKET_TYPE.MOVEOBJECT_MOVE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Resolves the id to a MoveObject, where another type makes the cast throw, and builds
			// a new move state for it.
			MoveObject owner = (MoveObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MoveObject.MoveObjectStateMove(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MoveObject.MoveObjectStateMove st = (MoveObject.MoveObjectStateMove)state;
			Coop_Model_MoveObjectMove packet = new Coop_Model_MoveObjectMove();
			// Sends just the owner's id, the only value ToState needs.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// モンスター移動
/// </summary>
[StatePacket(typeof(MonsterStateMove), typeof(Coop_Model_MonsterMove.Converter))]
public class Coop_Model_MonsterMove : Coop_Model_StatePacket
{
	public Coop_Model_MonsterMove()
	{
		// Sets only the type tag; the move state is rebuilt from its owner.
		packet_type = PACKET_TYPE.MONSTER_MOVE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The object at dest_object_id must be a Monster, or the cast throws; it is the only
			// input to the new move state.
			Monster owner = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MonsterStateMove(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonsterStateMove st = (MonsterStateMove)state;
			Coop_Model_MonsterMove packet = new Coop_Model_MonsterMove();
			// Only the owner's id is sent, so ToState can resolve it again.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// 怒り表現
/// </summary>
[StatePacket(typeof(MonsterStateAngryExpression), typeof(Coop_Model_MonsterStateAngryExpression.Converter))]
public class Coop_Model_MonsterStateAngryExpression : Coop_Model_StatePacket
{
	public Coop_Model_MonsterStateAngryExpression()
	{
		// Sets only the type tag; dest_object_id is the only other data.
		packet_type = PACKET_TYPE.MONSTER_ANGRYEXPRESSION;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The cast is to Character rather than Monster, so any character at that id gets an
			// angry-expression state.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MonsterStateAngryExpression(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonsterStateAngryExpression st = (MonsterStateAngryExpression)state;
			Coop_Model_MonsterStateAngryExpression packet = new Coop_Model_MonsterStateAngryExpression();
			// Sends only the owner's stage object id, the single value ToState reads back.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// ワープ
/// </summary>
[StatePacket(typeof(MonsterStateWarp), typeof(Coop_Model_MonsterStateWarp.Converter))]
public class Coop_Model_MonsterStateWarp : Coop_Model_StatePacket
{
	public Coop_Model_MonsterStateWarp()
	{
		// Sets only the type tag; dest_object_id names the warping monster.
		packet_type = PACKET_TYPE.MONSTER_WARP;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Resolves the id to a Monster, where another type makes the cast throw, and wraps it
			// in a fresh warp state.
			Monster owner = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MonsterStateWarp(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonsterStateWarp st = (MonsterStateWarp)state;
			Coop_Model_MonsterStateWarp packet = new Coop_Model_MonsterStateWarp();
			// This is the inverse of ToState; no other warp data is sent.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

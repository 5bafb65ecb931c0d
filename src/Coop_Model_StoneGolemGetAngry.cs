/// <summary>
/// 怒り
/// </summary>
[StatePacket(typeof(StoneGolemStateGetAngry), typeof(Coop_Model_StoneGolemGetAngry.Converter))]
public class Coop_Model_StoneGolemGetAngry : Coop_Model_StatePacket
{
	public Coop_Model_StoneGolemGetAngry()
	{
		packet_type = PACKET_TYPE.STONEGOLEM_GET_ANGRY;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Resolves the owner from dest_object_id on the receiving side; the cast assumes that
			// id names a Character.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new StoneGolemStateGetAngry(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			StoneGolemStateGetAngry st = (StoneGolemStateGetAngry)state;
			Coop_Model_StoneGolemGetAngry packet = new Coop_Model_StoneGolemGetAngry();
			// Stores the owner's stage object id, the reverse of the lookup in ToState, so both
			// sides must agree on object ids.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// 怒り
/// </summary>
[StatePacket(typeof(KingCrabStateAngry), typeof(Coop_Model_KingCrabStateAngry.Converter))]
public class Coop_Model_KingCrabStateAngry : Coop_Model_StatePacket
{
	public Coop_Model_KingCrabStateAngry()
	{
		// Sets only the type tag; the angry state is rebuilt from its owner alone.
		packet_type = PACKET_TYPE.KINGCRAB_ANGRY;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Any Character at dest_object_id passes this cast; an object that is not a Character
			// makes it throw.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new KingCrabStateAngry(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			KingCrabStateAngry st = (KingCrabStateAngry)state;
			Coop_Model_KingCrabStateAngry packet = new Coop_Model_KingCrabStateAngry();
			// The owner's id is the only data, matching what ToState reads.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

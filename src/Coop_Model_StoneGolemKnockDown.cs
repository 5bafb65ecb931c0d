/// <summary>
/// ノックダウン
/// </summary>
[StatePacket(typeof(StoneGolemStateKnockDown), typeof(Coop_Model_StoneGolemKnockDown.Converter))]
public class Coop_Model_StoneGolemKnockDown : Coop_Model_StatePacket
{
	public Coop_Model_StoneGolemKnockDown()
	{
		packet_type = PACKET_TYPE.STONEGOLEM_KNOCK_DOWN;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Looks up the local stage object by the packet's destination id and casts it to
			// Character to own the new state.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new StoneGolemStateKnockDown(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			StoneGolemStateKnockDown st = (StoneGolemStateKnockDown)state;
			Coop_Model_StoneGolemKnockDown packet = new Coop_Model_StoneGolemKnockDown();
			// Sends the owner as its stage object id, which the receiver's GetStageObject turns
			// back into the matching character.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

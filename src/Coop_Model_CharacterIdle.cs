/// <summary>
/// 待機
/// </summary>
[StatePacket(typeof(CharacterStateIdle), typeof(Coop_Model_CharacterIdle.Converter))]
public class Coop_Model_CharacterIdle : Coop_Model_StatePacket
{
	public Coop_Model_CharacterIdle()
	{
		// The packet adds no fields; the converter sets its target id.
		packet_type = PACKET_TYPE.CHARACTER_IDLE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The owner is fetched by the packet's target id, and a fresh idle state is built for
			// it.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateIdle(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateIdle st = (CharacterStateIdle)state;
			Coop_Model_CharacterIdle packet = new Coop_Model_CharacterIdle();
			// Packs just the owner's stage object id, which ToState resolves back.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

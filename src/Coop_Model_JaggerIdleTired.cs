/// <summary>
/// 疲労待機
/// </summary>
[StatePacket(typeof(JaggerStateIdleTired), typeof(Coop_Model_JaggerIdleTired.Converter))]
public class Coop_Model_JaggerIdleTired : Coop_Model_StatePacket
{
	public Coop_Model_JaggerIdleTired()
	{
		// Sets only the type tag; the state needs nothing but its owner.
		packet_type = PACKET_TYPE.JAGGER_IDLE_TIRED;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The owner is cast only to Character, so any character at that id is accepted and
			// wrapped in a new tired-idle state.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new JaggerStateIdleTired(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			JaggerStateIdleTired st = (JaggerStateIdleTired)state;
			Coop_Model_JaggerIdleTired packet = new Coop_Model_JaggerIdleTired();
			// Only the owner's id is sent, mirroring ToState.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

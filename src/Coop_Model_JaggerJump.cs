/// <summary>
/// ジャンプ
/// </summary>
[StatePacket(typeof(JaggerStateJump), typeof(Coop_Model_JaggerJump.Converter))]
public class Coop_Model_JaggerJump : Coop_Model_StatePacket
{
	public Coop_Model_JaggerJump()
	{
		// Sets only the type tag; the jump state needs nothing but its owner.
		packet_type = PACKET_TYPE.JAGGER_JUMP;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The owner is cast to Character, not a narrower type, and is the only value given to
			// the new jump state.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new JaggerStateJump(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			JaggerStateJump st = (JaggerStateJump)state;
			Coop_Model_JaggerJump packet = new Coop_Model_JaggerJump();
			// Sends only the owner's stage object id.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

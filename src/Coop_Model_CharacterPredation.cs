/// <summary>
/// 捕食
/// </summary>
[StatePacket(typeof(CharacterStatePredation), typeof(Coop_Model_CharacterPredation.Converter))]
public class Coop_Model_CharacterPredation : Coop_Model_StatePacket
{
	public Coop_Model_CharacterPredation()
	{
		packet_type = PACKET_TYPE.CHARACTER_PREDATION;
	}

	/// <summary>
	/// Round-trips a predation state through the owner's stage object id; nothing else is packed.
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The cast throws when the id names a stage object that is not a Character.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStatePredation(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStatePredation st = (CharacterStatePredation)state;
			// The fresh packet holds only the owner's id.
			Coop_Model_CharacterPredation packet = new Coop_Model_CharacterPredation();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

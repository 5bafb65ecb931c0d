/// <summary>
/// 死亡
/// </summary>
[StatePacket(typeof(CharacterStateDead), typeof(Coop_Model_CharacterDead.Converter))]
public class Coop_Model_CharacterDead : Coop_Model_StatePacket
{
	public Coop_Model_CharacterDead()
	{
		packet_type = PACKET_TYPE.CHARACTER_DEAD;
	}

	/// <summary>
	/// ToState and ToPacket round-trip through the owner's stage object id and carry no other state
	/// data.
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// A stage object id that resolves to a non-Character object makes this cast throw.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateDead(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateDead st = (CharacterStateDead)state;
			// The new packet gets only the owner's id.
			Coop_Model_CharacterDead packet = new Coop_Model_CharacterDead();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// ダメージ
/// </summary>
[StatePacket(typeof(CharacterStateDamage), typeof(Coop_Model_CharacterDamage.Converter))]
public class Coop_Model_CharacterDamage : Coop_Model_StatePacket
{
	/// <summary>
	/// Sets only the packet type; the converter fills dest_object_id.
	/// </summary>
	public Coop_Model_CharacterDamage()
	{
		packet_type = PACKET_TYPE.CHARACTER_DAMAGE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Resolves the damaged character from its stage object id; a non-Character object
			// makes the cast throw.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateDamage(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateDamage st = (CharacterStateDamage)state;
			Coop_Model_CharacterDamage packet = new Coop_Model_CharacterDamage();
			// Only the owner's id is sent, so nothing else of the state reaches the packet.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

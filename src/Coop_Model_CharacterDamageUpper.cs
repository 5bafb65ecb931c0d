/// <summary>
/// 打ち上げダメージ
/// </summary>
[StatePacket(typeof(CharacterStateDamageUpper), typeof(Coop_Model_CharacterDamageUpper.Converter))]
public class Coop_Model_CharacterDamageUpper : Coop_Model_StatePacket
{
	/// <summary>
	/// Only the packet type is set; the converter supplies the target id.
	/// </summary>
	public Coop_Model_CharacterDamageUpper()
	{
		packet_type = PACKET_TYPE.CHARACTER_DAMAGE_UPPER;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Looks up the owner by dest_object_id and builds a fresh state for it; nothing else
			// is read from the packet.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateDamageUpper(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			// Expects a CharacterStateDamageUpper; other state types make the cast throw.
			CharacterStateDamageUpper st = (CharacterStateDamageUpper)state;
			Coop_Model_CharacterDamageUpper packet = new Coop_Model_CharacterDamageUpper();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

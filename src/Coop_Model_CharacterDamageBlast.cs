/// <summary>
/// 吹き飛びダメージ
/// </summary>
[StatePacket(typeof(CharacterStateDamageBlast), typeof(Coop_Model_CharacterDamageBlast.Converter))]
public class Coop_Model_CharacterDamageBlast : Coop_Model_StatePacket
{
	public Coop_Model_CharacterDamageBlast()
	{
		packet_type = PACKET_TYPE.CHARACTER_DAMAGE_BLAST;
	}

	/// <summary>
	/// Maps a blast damage state to and from a packet that holds nothing but the owner's stage
	/// object id.
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The cast throws if the id names a stage object that is not a Character.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateDamageBlast(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			// The cast throws for any state of another type.
			CharacterStateDamageBlast st = (CharacterStateDamageBlast)state;
			Coop_Model_CharacterDamageBlast packet = new Coop_Model_CharacterDamageBlast();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

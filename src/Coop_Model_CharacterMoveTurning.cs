/// <summary>
/// 旋回移動
/// </summary>
[StatePacket(typeof(CharacterStateMoveTurning), typeof(Coop_Model_CharacterMoveTurning.Converter))]
public class Coop_Model_CharacterMoveTurning : Coop_Model_StatePacket
{
	/// <summary>
	/// Sets only the packet type; the converter fills the target id.
	/// </summary>
	public Coop_Model_CharacterMoveTurning()
	{
		packet_type = PACKET_TYPE.CHARACTER_MOVE_TURNING;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The owner comes from the packet's stage object id; a non-Character object makes the
			// cast throw.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateMoveTurning(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			// The cast throws for other state types; only the owner's id is packed.
			CharacterStateMoveTurning st = (CharacterStateMoveTurning)state;
			Coop_Model_CharacterMoveTurning packet = new Coop_Model_CharacterMoveTurning();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

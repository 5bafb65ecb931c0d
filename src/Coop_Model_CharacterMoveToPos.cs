/// <summary>
/// 位置への移動
/// </summary>
[StatePacket(typeof(CharacterStateMoveToPos), typeof(Coop_Model_CharacterMoveToPos.Converter))]
public class Coop_Model_CharacterMoveToPos : Coop_Model_StatePacket
{
	public Coop_Model_CharacterMoveToPos()
	{
		packet_type = PACKET_TYPE.CHARACTER_MOVE_TO_POS;
	}

	/// <summary>
	/// Carries only the owner's stage object id, so no destination position travels in this packet.
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// An id that names a non-Character object makes the cast throw; a null lookup gives a
			// null owner.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateMoveToPos(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			// Any other state type makes this cast throw.
			CharacterStateMoveToPos st = (CharacterStateMoveToPos)state;
			Coop_Model_CharacterMoveToPos packet = new Coop_Model_CharacterMoveToPos();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// 経路でのターゲットへの移動
/// </summary>
[StatePacket(typeof(CharacterStateMoveToTargetPaths), typeof(Coop_Model_CharacterMoveToTargetPaths.Converter))]
public class Coop_Model_CharacterMoveToTargetPaths : Coop_Model_StatePacket
{
	public Coop_Model_CharacterMoveToTargetPaths()
	{
		packet_type = PACKET_TYPE.CHARACTER_MOVE_TO_TARGET_PATHS;
	}

	/// <summary>
	/// Converts by the owner's stage object id only; this class declares no fields for paths or a
	/// target.
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Looks up the owner by id and builds a new paths state; a non-Character object makes
			// the cast throw.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateMoveToTargetPaths(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateMoveToTargetPaths st = (CharacterStateMoveToTargetPaths)state;
			// Only the owner's id is copied in.
			Coop_Model_CharacterMoveToTargetPaths packet = new Coop_Model_CharacterMoveToTargetPaths();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

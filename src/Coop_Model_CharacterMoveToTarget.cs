/// <summary>
/// ターゲットへの移動
/// </summary>
[StatePacket(typeof(CharacterStateMoveToTarget), typeof(Coop_Model_CharacterMoveToTarget.Converter))]
public class Coop_Model_CharacterMoveToTarget : Coop_Model_StatePacket
{
	public Coop_Model_CharacterMoveToTarget()
	{
		packet_type = PACKET_TYPE.CHARACTER_MOVE_TO_TARGET;
	}

	/// <summary>
	/// Packs and rebuilds the state from the owner's stage object id alone; no target is carried in
	/// the packet.
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The cast throws if the id resolves to a stage object that is not a Character.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateMoveToTarget(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CharacterStateMoveToTarget st = (CharacterStateMoveToTarget)state;
			Coop_Model_CharacterMoveToTarget packet = new Coop_Model_CharacterMoveToTarget();
			// Only the owner id is written into the new packet.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// 回転
/// </summary>
[StatePacket(typeof(CharacterStateRotate), typeof(Coop_Model_CharacterRotate.Converter))]
public class Coop_Model_CharacterRotate : Coop_Model_StatePacket
{
	/// <summary>
	/// Sets only the packet type; the converter supplies the target id.
	/// </summary>
	public Coop_Model_CharacterRotate()
	{
		packet_type = PACKET_TYPE.CHARACTER_ROTATE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// No angle is read: the state is rebuilt from the owner alone, found by stage object
			// id.
			Character owner = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new CharacterStateRotate(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			// Other state types make this cast throw; only the owner id is kept.
			CharacterStateRotate st = (CharacterStateRotate)state;
			Coop_Model_CharacterRotate packet = new Coop_Model_CharacterRotate();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

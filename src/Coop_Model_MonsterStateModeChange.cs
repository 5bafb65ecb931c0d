/// <summary>
/// モードチェンジ
/// </summary>
[StatePacket(typeof(MonsterStateModeChange), typeof(Coop_Model_MonsterStateModeChange.Converter))]
public class Coop_Model_MonsterStateModeChange : Coop_Model_StatePacket
{
	public Coop_Model_MonsterStateModeChange()
	{
		// Sets only the type tag; the mode-change state needs just its owner.
		packet_type = PACKET_TYPE.MONSTER_MODECHANGE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The owner must be a Monster, or the cast throws; the new state gets no other value
			// from the packet.
			Monster owner = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MonsterStateModeChange(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonsterStateModeChange st = (MonsterStateModeChange)state;
			Coop_Model_MonsterStateModeChange packet = new Coop_Model_MonsterStateModeChange();
			// Only the owner's id crosses the network.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

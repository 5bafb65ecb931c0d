/// <summary>
/// ステージクリア; the rest time and the cleared floor that guests take from the owner.
/// </summary>
[StatePacket(typeof(StageManagerStateStageClear), typeof(Coop_Model_StageManagerStageClear.Converter))]
public class Coop_Model_StageManagerStageClear : Coop_Model_StatePacket
{
	/// <summary>
	/// Copied unchanged in both directions by the converter, so the receiving state gets the
	/// sender's exact rest time.
	/// </summary>
	public float questGameRestTime;
	public int questGameClearFloor;

	public Coop_Model_StageManagerStageClear()
	{
		packet_type = PACKET_TYPE.STAGEMANAGER_CLEAR;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The cast relies on SetupConverters keying this converter by the attributed packet
			// class, so only this packet type reaches it.
			Coop_Model_StageManagerStageClear pkt = (Coop_Model_StageManagerStageClear)packet;
			// The state always binds to the local StageManager singleton, because the packet
			// carries no owner of its own.
			StageManagerStateStageClear state = new StageManagerStateStageClear(Singleton<StageManager>.I);
			state.questGameRestTime = pkt.questGameRestTime;
			state.questGameClearFloor = pkt.questGameClearFloor;
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			StageManagerStateStageClear st = (StageManagerStateStageClear)state;
			Coop_Model_StageManagerStageClear packet = new Coop_Model_StageManagerStageClear();
			// Addressed to the fixed stage manager id, since the state has no stage object owner
			// to look up.
			packet.dest_object_id = (int)DEST_OBJECT_ID.STAGE_MANAGER_ID;
			packet.questGameRestTime = st.questGameRestTime;
			packet.questGameClearFloor = st.questGameClearFloor;
			return packet;
		}
	}
}

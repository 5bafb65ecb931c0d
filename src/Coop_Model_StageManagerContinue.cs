/// <summary>
/// コンティニュー
/// </summary>
[StatePacket(typeof(StageManagerStateContinue), typeof(Coop_Model_StageManagerContinue.Converter))]
public class Coop_Model_StageManagerContinue : Coop_Model_StatePacket
{
	public Coop_Model_StageManagerContinue()
	{
		packet_type = PACKET_TYPE.STAGEMANAGER_CONTINUE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The packet is ignored; the state is always bound to the StageManager singleton.
			return new StageManagerStateContinue(Singleton<StageManager>.I);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			// The state argument is unused, so the packet holds only the fixed destination.
			Coop_Model_StageManagerContinue packet = new Coop_Model_StageManagerContinue();
			// A fixed id stands in for a lookup; ToState never reads it.
			packet.dest_object_id = (int)DEST_OBJECT_ID.STAGE_MANAGER_ID;
			return packet;
		}
	}
}

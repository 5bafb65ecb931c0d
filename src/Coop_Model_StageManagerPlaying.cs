/// <summary>
/// プレイ中
/// </summary>
[StatePacket(typeof(StageManagerStatePlaying), typeof(Coop_Model_StageManagerPlaying.Converter))]
public class Coop_Model_StageManagerPlaying : Coop_Model_StatePacket
{
	public Coop_Model_StageManagerPlaying()
	{
		packet_type = PACKET_TYPE.STAGEMANAGER_PLAYING;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The packet's contents are unused; the new state always targets the StageManager
			// singleton.
			return new StageManagerStatePlaying(Singleton<StageManager>.I);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			Coop_Model_StageManagerPlaying packet = new Coop_Model_StageManagerPlaying();
			// A fixed destination id, not a stage object lookup; ToState does not read it back.
			packet.dest_object_id = (int)DEST_OBJECT_ID.STAGE_MANAGER_ID;
			return packet;
		}
	}
}

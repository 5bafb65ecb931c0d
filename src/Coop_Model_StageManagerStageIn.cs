/// <summary>
/// ステージイン
/// </summary>
[StatePacket(typeof(StageManagerStateStageIn), typeof(Coop_Model_StageManagerStageIn.Converter))]
public class Coop_Model_StageManagerStageIn : Coop_Model_StatePacket
{
	public Coop_Model_StageManagerStageIn()
	{
		packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_IN;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The packet has no fields, so every StageIn state is rebuilt bound only to the local
			// StageManager singleton.
			return new StageManagerStateStageIn(Singleton<StageManager>.I);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			Coop_Model_StageManagerStageIn packet = new Coop_Model_StageManagerStageIn();
			// Uses the same fixed stage manager destination as the stage-clear packet.
			packet.dest_object_id = (int)DEST_OBJECT_ID.STAGE_MANAGER_ID;
			return packet;
		}
	}
}

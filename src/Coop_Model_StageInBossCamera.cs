/// <summary>
/// ボスカメラのスキップ
/// </summary>
public class Coop_Model_StageInBossCamera : Coop_Model_Base
{
	public Coop_Model_StageInBossCamera()
	{
		// Carries no data; the type tag alone signals the skip.
		packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_IN_BOSSCAMERA;
	}
}

/// <summary>
/// ステージオブジェクトIDの確認
/// </summary>
public class Coop_Model_StageObjectIdCheck : Coop_Model_Base
{
	public Coop_Model_StageObjectIdCheck()
	{
		// Only tags the packet type; this class adds no payload fields.
		packet_type = PACKET_TYPE.STAGE_OBJECT_ID_CHECK;
	}
}

/// <summary>
/// フックショット移動
/// </summary>
public class Coop_Model_CharacterStateFookShotMove : Coop_Model_StatePacket
{
	/// <summary>
	/// Only the type tag is set; no fields are added here.
	/// </summary>
	public Coop_Model_CharacterStateFookShotMove()
	{
		packet_type = PACKET_TYPE.FOOK_SHOT_MOVE;
	}
}

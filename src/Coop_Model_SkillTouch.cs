/// <summary>
/// スキル中のタップ; index is the tap action played, invalidTime the tap lockout.
/// </summary>
public class Coop_Model_SkillTouch : Coop_Model_Base
{
	public int index;
	public float invalidTime;
	public int version;

	public Coop_Model_SkillTouch()
	{
		packet_type = PACKET_TYPE.SKILL_TOUCH;
	}
}

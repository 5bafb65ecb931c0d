/// <summary>
/// スタンド分身の攻撃と破壊; comboNum is the combo step of an attack.
/// </summary>
public class Coop_Model_ShadowCloneStandCrush : Coop_Model_Base
{
	public enum Type
	{
		Crush,
		Attack,
		DestroyAll,
	}

	public int bodyId;
	public Type type;
	public int comboNum;

	public Coop_Model_ShadowCloneStandCrush()
	{
		packet_type = PACKET_TYPE.SHADOW_CLONE_STAND_CRUSH;
	}
}

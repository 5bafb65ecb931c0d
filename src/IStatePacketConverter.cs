/// <summary>
/// パケットとステートの相互変換
/// </summary>
public interface IStatePacketConverter
{
	IState ToState(Coop_Model_StatePacket packet);

	Coop_Model_StatePacket ToPacket(IState state);
}

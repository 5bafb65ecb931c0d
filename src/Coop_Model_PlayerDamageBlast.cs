/// <summary>
/// プレイヤー吹き飛びダメージ
/// </summary>
[StatePacket(typeof(PlayerStateDamageBlast), typeof(Coop_Model_PlayerDamageBlast.Converter))]
public class Coop_Model_PlayerDamageBlast : Coop_Model_StatePacket
{
	public Coop_Model_PlayerDamageBlast()
	{
		// Sets only the type tag; the blast damage state is rebuilt from its owner.
		packet_type = PACKET_TYPE.PLAYER_DAMAGE_BLAST;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The object at dest_object_id must be a Player, or the cast throws; no damage values
			// travel with this packet.
			Player owner = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new PlayerStateDamageBlast(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlayerStateDamageBlast st = (PlayerStateDamageBlast)state;
			Coop_Model_PlayerDamageBlast packet = new Coop_Model_PlayerDamageBlast();
			// Only the owner's id is sent, matching ToState.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

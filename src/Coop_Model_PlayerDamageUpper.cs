/// <summary>
/// プレイヤー打ち上げダメージ
/// </summary>
[StatePacket(typeof(PlayerStateDamageUpper), typeof(Coop_Model_PlayerDamageUpper.Converter))]
public class Coop_Model_PlayerDamageUpper : Coop_Model_StatePacket
{
	public Coop_Model_PlayerDamageUpper()
	{
		// Sets only the type tag; dest_object_id names the player.
		packet_type = PACKET_TYPE.PLAYER_DAMAGE_UPPER;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Resolves the id to a Player, where another type makes the cast throw, and wraps it
			// in a fresh upper-damage state.
			Player owner = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new PlayerStateDamageUpper(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlayerStateDamageUpper st = (PlayerStateDamageUpper)state;
			Coop_Model_PlayerDamageUpper packet = new Coop_Model_PlayerDamageUpper();
			// Writes just the owner's stage object id.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

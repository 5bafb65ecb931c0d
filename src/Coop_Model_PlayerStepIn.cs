/// <summary>
/// プレイヤーステップイン
/// </summary>
[StatePacket(typeof(PlayerStateStepIn), typeof(Coop_Model_PlayerStepIn.Converter))]
public class Coop_Model_PlayerStepIn : Coop_Model_StatePacket
{
	public Coop_Model_PlayerStepIn()
	{
		// Sets only the type tag; the step-in state needs just its owner.
		packet_type = PACKET_TYPE.PLAYER_SETP_IN;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The object at dest_object_id must be a Player, or the cast throws; it becomes the
			// step-in state's owner.
			Player owner = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new PlayerStateStepIn(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlayerStateStepIn st = (PlayerStateStepIn)state;
			Coop_Model_PlayerStepIn packet = new Coop_Model_PlayerStepIn();
			// Only the owner's id is sent.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// プレイヤーアクション: the character action's skill and start, with the player's charge.
/// </summary>
[StatePacket(typeof(PlayerStateAction), typeof(Coop_Model_PlayerAction.Converter))]
public class Coop_Model_PlayerAction : Coop_Model_CharacterAction
{
	/// <summary>
	/// These three charge fields are copied one-to-one to and from the PlayerStateAction properties
	/// of the same names.
	/// </summary>
	public int actionChargeMode;
	public float actionUpRate;
	public float actionUpRateToTheEnd;

	public Coop_Model_PlayerAction()
	{
		packet_type = PACKET_TYPE.PLAYER_ACTION;
	}

	/// <summary>
	/// Declared new to hide the base class's Converter, so the StatePacket attribute above names
	/// this one, which adds the three charge fields.
	/// </summary>
	public new class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// The cast reaches the charge fields; a packet of another type throws here.
			Coop_Model_PlayerAction action = (Coop_Model_PlayerAction)packet;
			Player owner = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			PlayerStateAction state = new PlayerStateAction(owner);
			state.ActionChargeMode = action.actionChargeMode;
			state.ActionUpRate = action.actionUpRate;
			state.ActionUpRateToTheEnd = action.actionUpRateToTheEnd;
			// The inherited helper fills the shared character-action values after the three charge
			// values are set.
			SetPacketParamsToState(state, action);
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlayerStateAction st = (PlayerStateAction)state;
			Coop_Model_PlayerAction packet = new Coop_Model_PlayerAction();
			// The shared fields are copied by the inherited helper, then the three charge fields
			// are added.
			SetStateParamsToPacket(packet, st);
			packet.actionChargeMode = st.ActionChargeMode;
			packet.actionUpRate = st.ActionUpRate;
			packet.actionUpRateToTheEnd = st.ActionUpRateToTheEnd;
			return packet;
		}
	}
}

/// <summary>
/// 回復カプセルに入る; playerId is the stage object id of the player inside.
/// </summary>
[StatePacket(typeof(RecoverCapsule.CapsuleStatePlayerIn), typeof(Coop_Model_RecoverCapsule.Converter))]
public class Coop_Model_RecoverCapsule : Coop_Model_StatePacket
{
	/// <summary>
	/// ToPacket fills this from st.Player, and ToState resolves it back to a Character.
	/// </summary>
	public int playerId;

	public Coop_Model_RecoverCapsule()
	{
		packet_type = PACKET_TYPE.RECOVER_CAPSULE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_RecoverCapsule pkt = (Coop_Model_RecoverCapsule)packet;
			// Two lookups are made: the capsule from dest_object_id, then the occupant from
			// playerId.
			RecoverCapsule owner = (RecoverCapsule)Singleton<StageManager>.I.GetStageObject(pkt.dest_object_id);
			// The occupant is cast to Character, not Player, so any character id passes this cast.
			Character player = (Character)Singleton<StageManager>.I.GetStageObject(pkt.playerId);
			return new RecoverCapsule.CapsuleStatePlayerIn(owner, player);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			RecoverCapsule.CapsuleStatePlayerIn st = (RecoverCapsule.CapsuleStatePlayerIn)state;
			Coop_Model_RecoverCapsule packet = new Coop_Model_RecoverCapsule();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			// Both ids must resolve to the same objects on the receiving side for the rebuilt
			// state to match.
			packet.playerId = Singleton<StageManager>.I.GetStageObjectId(st.Player);
			return packet;
		}
	}
}

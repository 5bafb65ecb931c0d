/// <summary>
/// SP回復花の開花
/// </summary>
[StatePacket(typeof(FlowerSpRecovery.FlowerStateBlooming), typeof(Coop_Model_FlowerSpRecoveryBlooming.Converter))]
public class Coop_Model_FlowerSpRecoveryBlooming : Coop_Model_StatePacket
{
	public Coop_Model_FlowerSpRecoveryBlooming()
	{
		// Sets only the type tag; the packet has no fields of its own beyond the inherited
		// destination id.
		packet_type = PACKET_TYPE.FLOWER_SP_RECOVERY_BLOOMING;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			// Turns dest_object_id back into the flower; an object of another type at that id
			// makes the cast throw.
			FlowerSpRecovery owner = (FlowerSpRecovery)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new FlowerSpRecovery.FlowerStateBlooming(owner);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			FlowerSpRecovery.FlowerStateBlooming st = (FlowerSpRecovery.FlowerStateBlooming)state;
			Coop_Model_FlowerSpRecoveryBlooming packet = new Coop_Model_FlowerSpRecoveryBlooming();
			// This mirrors ToState, so a round trip works only if both sides map the same id to
			// the same flower.
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);
			return packet;
		}
	}
}

/// <summary>
/// Packet model whose constructor tags each instance with the HIT type.
/// </summary>
public class Coop_Model_Hit : Coop_Model_Base
{
    public Coop_Model_Hit()
    {
        packet_type = PACKET_TYPE.HIT;
    }
}

/// <summary>
/// Packet model adding an integer ack value and a positive flag.
/// </summary>
public class Coop_Model_ACK : Coop_Model_Base
{
    public int ack;
    public bool positive;
}

/// <summary>
/// Packet model whose constructor tags each instance as QUEST_FAIL.
/// </summary>
public class Coop_Model_FailQuest : Coop_Model_Base
{
    public Coop_Model_FailQuest()
    {
        packet_type = PACKET_TYPE.QUEST_FAIL;
    }
}

using System.Collections.Generic;

/// <summary>
/// The packets received for one character, kept until its controller has applied them.
/// </summary>
public class PacketReceiver
{
	public List<Coop_Model_Base> packets = new List<Coop_Model_Base>();

	private List<Coop_Model_Base> deleteQueue = new List<Coop_Model_Base>();

	public void AddPacket(Coop_Model_Base packet)
	{
		packets.Add(packet);
	}

	public void AddDeleteQueue(Coop_Model_Base packet)
	{
		deleteQueue.Add(packet);
	}

	public void EraseUsedPacket()
	{
		foreach (Coop_Model_Base packet in deleteQueue)
		{
			packets.Remove(packet);
		}
		deleteQueue.Clear();
	}
}

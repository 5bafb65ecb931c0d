/// <summary>
/// Builds a packet of any Coop_Model_Base subtype, setting its type and destination id; the
/// coop-manager variant always uses id 1000.
/// </summary>
public static class PacketUtils
{
    public static T CreatePacket<T>(PACKET_TYPE packetType, int destinationId) where T : Coop_Model_Base, new()
    {
        T packet = new T();
        // This overwrites any type the model's constructor already set, such as HIT.
        packet.packet_type = packetType;
        packet.dest_object_id = destinationId;

        return packet;
    }

    public static T CreatePacketAddressedToCoopManager<T>(PACKET_TYPE packetType) where T : Coop_Model_Base, new()
    {
        int destinationId = 1000;

        return CreatePacket<T>(packetType, destinationId);
    }
}

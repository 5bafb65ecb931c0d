/*
 * Maps the King Crab knock-down state to a packet that holds only the stage object id of its
 * owner, and back again. ToState resolves the id to a Monster_2000 and builds a new
 * KingCrabStateKnockDown for it without reading any other packet data.
 */
using System;

[StatePacketAttribute(typeof(KingCrabStateKnockDown), typeof(Coop_Model_KingCrabStateKnockDown.Converter))]
public class Coop_Model_KingCrabStateKnockDown : Coop_Model_StatePacket
{
    public Coop_Model_KingCrabStateKnockDown() { packet_type = PACKET_TYPE.KINGCRAB_KNOCK_DOWN; }

    // パケットをKingCrabStateKnockDownに変換するコンバータ
    public class Converter : IStatePacketConverter
    {
        public IState ToState(Coop_Model_StatePacket packet)
        {
            // No cast to this packet class is needed, because only dest_object_id from the base
            // packet is read.
            var owner = (Monster_2000)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);

            var ret = new KingCrabStateKnockDown(owner);
            return ret;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var st = (KingCrabStateKnockDown)state;

            var packet = new Coop_Model_KingCrabStateKnockDown();

            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);

            return packet;
        }
    }
}

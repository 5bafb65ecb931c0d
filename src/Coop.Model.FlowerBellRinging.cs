/*
 * Sends a flower bell's ringing state to other coop players as a packet that holds just the bell's
 * stage object id. The attribute ties FlowerBell.FlowerBellRingingState to the nested converter.
 * ToPacket maps the state's owner to that id, and ToState resolves the id back to the bell and
 * builds a new ringing state for it.
 */
using System;
using UnityEngine;

[StatePacketAttribute(typeof(FlowerBell.FlowerBellRingingState), typeof(Coop_Model_FlowerBellRinging.Converter))]
public class Coop_Model_FlowerBellRinging : Coop_Model_StatePacket
{
    public Coop_Model_FlowerBellRinging() { packet_type = PACKET_TYPE.FLOWER_BELL_RINGING; }

    // パケットをFlowerBellRingingStateに変換するコンバータ
    public class Converter : IStatePacketConverter
    {
        public IState ToState(Coop_Model_StatePacket packet)
        {
            // This cast throws InvalidCastException if any other packet type reaches this
            // converter.
            var pkt = (Coop_Model_FlowerBellRinging)packet;

            // パケット情報から必要情報を引っ張ってくる
            var entity = (FlowerBell)Singleton<StageManager>.I.GetStageObject(pkt.dest_object_id);

            // 必要な状態に変換
            var state = new FlowerBell.FlowerBellRingingState(entity);

            return state;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var st = (FlowerBell.FlowerBellRingingState)state;

            var packet = new Coop_Model_FlowerBellRinging();

            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);

            return packet;
        }
    }
}

/*
 * Converts a monitoring camera object's stop state to a packet that holds just the camera's stage
 * object id, and back again. It works like the monitoring-state packet and differs only in its
 * packet type and state class. ToState builds a fresh McoStateStop for the camera it looks up, so
 * the packet carries nothing from the sending state except its owner.
 */
using System;
using UnityEngine;


// 停止状態
[StatePacketAttribute(typeof(MonitoringCameraObjectBase.McoStateStop), typeof(Coop_Model_MonitoringCameraObjectStop.Converter))]
public class Coop_Model_MonitoringCameraObjectStop : Coop_Model_StatePacket
{
    public Coop_Model_MonitoringCameraObjectStop() { packet_type = PACKET_TYPE.MONITORING_CAMERA_OBJECT_STOP; }

    // パケットをMcoStateStopに変換するコンバータ
    public class Converter : IStatePacketConverter
    {
        public IState ToState(Coop_Model_StatePacket packet)
        {
            var pkt = (Coop_Model_MonitoringCameraObjectStop)packet;

            // パケット情報から必要情報を引っ張ってくる
            var entity = (MonitoringCameraObjectBase)Singleton<StageManager>.I.GetStageObject(pkt.dest_object_id);

            // 必要な状態に変換
            var state = new MonitoringCameraObjectBase.McoStateStop(entity);

            return state;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            // If the converter is handed any state other than McoStateStop, this cast throws
            // InvalidCastException.
            var st = (MonitoringCameraObjectBase.McoStateStop)state;

            var packet = new Coop_Model_MonitoringCameraObjectStop();

            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);

            return packet;
        }
    }
}

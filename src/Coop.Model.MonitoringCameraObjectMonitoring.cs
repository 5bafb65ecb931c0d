/*
 * Converts a monitoring camera object's state to a packet that carries only the camera's stage
 * object id, and back again. ToPacket takes the id from the McoStateMonitoring owner through
 * StageManager. ToState resolves the id, casts the object to MonitoringCameraObjectBase and wraps
 * it in a new McoStateMonitoring.
 */
using System;
using UnityEngine;


// 通常探索状態
[StatePacketAttribute(typeof(MonitoringCameraObjectBase.McoStateMonitoring), typeof(Coop_Model_MonitoringCameraObjectMonitoring.Converter))]
public class Coop_Model_MonitoringCameraObjectMonitoring : Coop_Model_StatePacket
{
    public Coop_Model_MonitoringCameraObjectMonitoring() { packet_type = PACKET_TYPE.MONITORING_CAMERA_OBJECT_MONITORING; }

    // パケットをMcoStateMonitoringに変換するコンバータ
    public class Converter : IStatePacketConverter
    {
        public IState ToState(Coop_Model_StatePacket packet)
        {
            var pkt = (Coop_Model_MonitoringCameraObjectMonitoring)packet;

            // パケット情報から必要情報を引っ張ってくる
            var entity = (MonitoringCameraObjectBase)Singleton<StageManager>.I.GetStageObject(pkt.dest_object_id);

            // 必要な状態に変換
            var state = new MonitoringCameraObjectBase.McoStateMonitoring(entity);

            return state;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var st = (MonitoringCameraObjectBase.McoStateMonitoring)state;

            var packet = new Coop_Model_MonitoringCameraObjectMonitoring();

            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);

            return packet;
        }
    }
}

/*
 * Converts a flower's bud state to a packet that stores only the flower's stage object id, and
 * back again. ToPacket gets that id from the FlowerStateBud's owner through StageManager. ToState
 * looks the id up, casts the result to FlowerSpRecovery and wraps it in a new FlowerStateBud, so
 * the rebuilt state depends on the owner alone.
 */
using System;
using UnityEngine;

// 1.5開花しないしつぼみしぼまない
[StatePacketAttribute(typeof(FlowerSpRecovery.FlowerStateBud), typeof(Coop_Model_FlowerSpRecoveryBud.Converter))]
public class Coop_Model_FlowerSpRecoveryBud : Coop_Model_StatePacket
{
    public Coop_Model_FlowerSpRecoveryBud() { packet_type = PACKET_TYPE.FLOWER_SP_RECOVERY_BUD; }

    // パケットをFlowerStateBudに変換するコンバータ
    public class Converter : IStatePacketConverter
    {
        public IState ToState(Coop_Model_StatePacket packet)
        {
            var pkt = (Coop_Model_FlowerSpRecoveryBud)packet;

            // パケット情報から必要情報を引っ張ってくる
            var entity = (FlowerSpRecovery)Singleton<StageManager>.I.GetStageObject(pkt.dest_object_id);

            // 必要な状態に変換
            var state = new FlowerSpRecovery.FlowerStateBud(entity);

            return state;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            // If the converter is handed any state other than FlowerStateBud, this cast throws
            // InvalidCastException.
            var st = (FlowerSpRecovery.FlowerStateBud)state;

            var packet = new Coop_Model_FlowerSpRecoveryBud();

            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(st.owner);

            return packet;
        }
    }
}

/*
 * Converts a Jagger action state to and from a character action packet. ToPacket lets the shared
 * Coop_Model_CharacterAction helper copy the action parameters and then sets dest_object_id from
 * the state's owner. ToState resolves that id to a Monster_1000, builds a JaggerStateAction for it
 * and copies the packet parameters back with the matching base helper.
 */
using UnityEngine;


[StatePacketAttribute(typeof(JaggerStateAction), typeof(Coop_Model_JaggerAction.JaggerActionConverter))]
public class Coop_Model_JaggerAction : Coop_Model_CharacterAction
{
    public Coop_Model_JaggerAction() { packet_type = PACKET_TYPE.JAGGER_ACTION; }

    public class JaggerActionConverter : IStatePacketConverter
    {
        public IState ToState(Coop_Model_StatePacket packet)
        {
            var pkt = (Coop_Model_JaggerAction)packet;

            var owner = (Monster_1000)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);

            // 各種変換・同期に関する設定はChara系Stateを参照
            var ret = new JaggerStateAction(owner);
            Coop_Model_CharacterAction.SetPacketParamsToState(ret, pkt);
            return ret;
        }

        public Coop_Model_StatePacket ToPacket(IState state)
        {
            var jstate = (JaggerStateAction)state;

            var ret = new Coop_Model_JaggerAction();

            Coop_Model_CharacterAction.SetStateParamsToPacket(ret, jstate);

            // This is set after the helper runs, so the owner's id is the final value of this
            // field.
            ret.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(jstate.owner);

            return ret;
        }
    }
}

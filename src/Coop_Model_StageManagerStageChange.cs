/*
 * ToPacket copies the stage id, event id, maximum stage object id, direction and remaining quest
 * time out of the state and addresses the packet to the fixed STAGE_MANAGER_ID. ToState copies the
 * same five values into a new state bound to the StageManager singleton, without reading
 * dest_object_id. Each field maps to exactly one state property, so a new field must be added to
 * both methods.
 */
using UnityEngine;

/// <summary>
/// ステージ切り替え; the next stage, its start event and the direction of the move.
/// </summary>
[StatePacket(typeof(StageManagerStateStageChange), typeof(Coop_Model_StageManagerStageChange.Converter))]
public class Coop_Model_StageManagerStageChange : Coop_Model_StatePacket
{
	public int stageId;
	public int eventId;
	public int maxStageObjectsId;
	public Vector3 direction;
	public float questGameRestTime;

	public Coop_Model_StageManagerStageChange()
	{
		packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_CHANGE;
	}

	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_StageManagerStageChange pkt = (Coop_Model_StageManagerStageChange)packet;
			// Built on the singleton rather than looked up by id, so the fixed destination is
			// never needed here.
			StageManagerStateStageChange state = new StageManagerStateStageChange(Singleton<StageManager>.I);
			state.StageId = pkt.stageId;
			state.EventId = pkt.eventId;
			state.MaxStageObjectsId = pkt.maxStageObjectsId;
			state.Direction = pkt.direction;
			state.QuestGameRestTime = pkt.questGameRestTime;
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			StageManagerStateStageChange st = (StageManagerStateStageChange)state;
			Coop_Model_StageManagerStageChange packet = new Coop_Model_StageManagerStageChange();
			// Fixed destination id, matching the other stage manager packets, in place of a
			// GetStageObjectId lookup.
			packet.dest_object_id = (int)DEST_OBJECT_ID.STAGE_MANAGER_ID;
			packet.stageId = st.StageId;
			packet.eventId = st.EventId;
			packet.maxStageObjectsId = st.MaxStageObjectsId;
			packet.direction = st.Direction;
			packet.questGameRestTime = st.QuestGameRestTime;
			return packet;
		}
	}
}

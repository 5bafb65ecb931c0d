using System;
using UnityEngine;

/// <summary>
/// 協力プレイ通信Model基底
/// </summary>
[Serializable]
public class Coop_Model_Base
{
    /// <summary>
    /// クライアント端末
    /// </summary>
    public enum CLIENT_TYPE
    {
        NONE = 0,
        ANDROID = 1,
        IOS = 2,
    }

    public int c; //送信データのタイプ

    /// <summary>
    /// 送信に使用する各オブジェクトへの宛先ID
    /// </summary>
    public enum DEST_OBJECT_ID
    {
        /* 各Managerは容量確保 */
        ERROR_ID = -1, /* error */

        COOP_MANAGER_ID = 1000, /* CoopManager */
        STAGE_MANAGER_ID = 1001, /* StageManager */

        GIMMICK_START_ID = 2000, /* 各ギミックは2000から */
    }

    public int id = (int)DEST_OBJECT_ID.ERROR_ID; //宛先ID

    //Promiseフラグ
    private Boolean promise = false;
    public Boolean p
    {
        get { return promise; }
        set { promise = value; }
    }

    //再送信データフラグ
    public Boolean r = false;
    public Boolean IsResent
    {
        get { return r; }
        set { r = value; }
    }

    //最終送信時間
    public float lt = 0f;
    public float lastTime
    {
        get { return lt; }
        set { lt = value; }
    }

    //生成時間（最小単位：秒）
    public int ct;

    //ユニークなID
    public int u;
    public int uniqueId
    {
        get { return u; }
        set { u = value; }
    }

    /// <summary>
    /// クライアントタイプを取得する
    /// </summary>
    /// <returns>クライアントタイプ</returns>
    public static int GetClientType()
    {
        #if UNITY_ANDROID
        return (int)CLIENT_TYPE.ANDROID;
        #elif UNITY_IPHONE
        return (int)CLIENT_TYPE.IOS;
        #else
        return (int)CLIENT_TYPE.NONE;
        #endif
    }

    /// <summary>
    /// ModelのシリアライズしてJson形式に変換
    /// </summary>
    /// <returns>Json文字列</returns>
    public string Serialize(Type type)
    {
        return JSONSerializer.Serialize(this, type);
    }

    public string Serialize<T>() where T : Coop_Model_Base
    {
        return Serialize(typeof(T));
    }

    /// <summary>
    /// 送信者のユーザID
    /// </summary>
    public string from_user_id { get; set; }

    /// <summary>
    /// 受信者のユーザID
    /// </summary>
    public string to_user_id { get; set; }

    /// <summary>
    /// パケットシリアル
    /// </summary>
    public int sequence_no { get; set; }

    /// <summary>
    /// 送信データのタイプ
    /// </summary>
    public PACKET_TYPE packet_type
    {
        get { return (PACKET_TYPE)c; }
        set { c = (int)value; }
    }

    /// <summary> 
    /// 宛先ID
    /// </summary>
    public int dest_object_id
    {
        get { return id;}
        set { id = value; }
    }

    /* ------------------------------------------------------------------------------------------ */
    /* OVERRIDE
     */
    /// <summary>
    /// Model文字列化
    /// </summary>
    /// <returns>Model文字列</returns>
    public override string ToString()
    {
        return string.Format("Packet#{0}({1}) from user `{2}' to object `{3}' of user `{4}'",
            sequence_no, packet_type, from_user_id, dest_object_id, to_user_id);
    }
}

//協力プレイ通信Packet_Type拡張メソッド
internal static class PACKET_TYPE_Extention
{
    /// <summary>
    /// PACKET_TYPEに対応したmodelのタイプを取得する
    /// </summary>
    /// <returns>modelのタイプ</returns>
    public static Type GetModelType(this PACKET_TYPE type)
    {
        switch (type)
        {
            //ルーム管理系
            case PACKET_TYPE.ROOM_JOIN :return typeof(Coop_Model_RoomJoin);
            case PACKET_TYPE.ACK : return typeof(Coop_Model_ACK);
            case PACKET_TYPE.ROOM_LEAVE : return typeof(Coop_Model_RoomLeave); 
            case PACKET_TYPE.ROOM_STATUS_REQUEST : return typeof(Coop_Model_RoomStatusRequest);
            case PACKET_TYPE.ROOM_STATUS_RESPONSE : return typeof(Coop_Model_RoomStatusResponse);
            case PACKET_TYPE.ROOM_KICK : return typeof(Coop_Model_RoomKick);
                
            case PACKET_TYPE.CONTINUE : return typeof(Coop_Model_Continue);
            case PACKET_TYPE.CLIENT_STATE : return typeof(Coop_Model_ClientStatus);
            case PACKET_TYPE.CLIENT_INFO : return typeof(Coop_Model_ClientInfo);
            case PACKET_TYPE.CLIENT_ACTION : return typeof(Coop_Model_ClientAction);
            case PACKET_TYPE.MATCH_START_CONFIRM : return typeof(Coop_Model_MatchConfirm);
            case PACKET_TYPE.MATCH_START_ACCEPT : return typeof(Coop_Model_MatchAccept);
                
            case PACKET_TYPE.MATCH_START : return typeof(Coop_Model_MatchStart);
                
            //タイプ別
            case PACKET_TYPE.STAGEMANAGER_STAGE_CHANGE : return typeof(Coop_Model_StageManagerStageChange);
            case PACKET_TYPE.STAGEMANAGER_PLAYING : return typeof(Coop_Model_StageManagerPlaying);
            case PACKET_TYPE.STAGEMANAGER_CONTINUE : return typeof(Coop_Model_StageManagerContinue);
            case PACKET_TYPE.STAGEMANAGER_CLEAR : return typeof(Coop_Model_StageManagerStageClear);
            case PACKET_TYPE.STAGEMANAGER_STAGE_IN : return typeof(Coop_Model_StageManagerStageIn);

            case PACKET_TYPE.CHARACTER_IDLE : return typeof(Coop_Model_CharacterIdle);
            case PACKET_TYPE.CHARACTER_DEAD : return typeof(Coop_Model_CharacterDead);
            case PACKET_TYPE.CHARACTER_DAMAGE : return typeof(Coop_Model_CharacterDamage);
            case PACKET_TYPE.CHARACTER_DAMAGE_BLAST : return typeof(Coop_Model_CharacterDamageBlast);
            case PACKET_TYPE.CHARACTER_DAMAGE_UPPER : return typeof(Coop_Model_CharacterDamageUpper);
            case PACKET_TYPE.CHARACTER_MOVE_TO_POS : return typeof(Coop_Model_CharacterMoveToPos);
            case PACKET_TYPE.CHARACTER_MOVE_TO_TARGET : return typeof(Coop_Model_CharacterMoveToTarget);
            case PACKET_TYPE.CHARACTER_MOVE_TO_TARGET_PATHS :return typeof(Coop_Model_CharacterMoveToTargetPaths);
            case PACKET_TYPE.CHARACTER_MOVE_TURNING : return typeof(Coop_Model_CharacterMoveTurning);
            case PACKET_TYPE.CHARACTER_MOVE_BACK : return typeof(Coop_Model_CharacterMoveBack);
            case PACKET_TYPE.CHARACTER_PREDATION : return typeof(Coop_Model_CharacterPredation);
            case PACKET_TYPE.CHARACTER_ACTION : return typeof(Coop_Model_CharacterAction);
            case PACKET_TYPE.CHARACTER_SKILL_WAITING : return typeof(Coop_Model_CharacterSkillWaiting);
            case PACKET_TYPE.CHARACTER_ROTATE : return typeof(Coop_Model_CharacterRotate);

            case PACKET_TYPE.PLAYER_MOVE : return typeof(Coop_Model_PlayerMove);
            case PACKET_TYPE.PLAYER_ACTION : return typeof(Coop_Model_PlayerAction);
            case PACKET_TYPE.PLAYER_DAMAGE_BLAST : return typeof(Coop_Model_PlayerDamageBlast);
            case PACKET_TYPE.PLAYER_DAMAGE_UPPER : return typeof(Coop_Model_PlayerDamageUpper);
            case PACKET_TYPE.PLAYER_SETP_IN : return typeof(Coop_Model_PlayerStepIn);

            case PACKET_TYPE.MONSTER_MOVE : return typeof(Coop_Model_MonsterMove);
            case PACKET_TYPE.MONSTER_CAUTION_IDLE : return typeof(Coop_Model_MonsterCautionIdle);
            case PACKET_TYPE.MONSTER_DOWN : return typeof(Coop_Model_MonsterDown);

            case PACKET_TYPE.JAGGER_ACTION : return typeof(Coop_Model_JaggerAction);
            case PACKET_TYPE.JAGGER_IDLE_TIRED : return typeof(Coop_Model_JaggerIdleTired);
            case PACKET_TYPE.JAGGER_JUMP : return typeof(Coop_Model_JaggerJump);

            case PACKET_TYPE.STONEGOLEM_GET_ANGRY : return typeof(Coop_Model_StoneGolemGetAngry);
            case PACKET_TYPE.STONEGOLEM_KNOCK_DOWN : return typeof(Coop_Model_StoneGolemKnockDown);

            case PACKET_TYPE.PLACEMENTOBJECT_IDLE : return typeof(Coop_Model_PlacementObjectIdle);
            case PACKET_TYPE.PLACEMENTOBJECT_CRUSH : return typeof(Coop_Model_PlacementObjectCrush);

            case PACKET_TYPE.MOVEOBJECT_IDLE : return typeof(Coop_Model_MoveObjectIdle);
            case PACKET_TYPE.MOVEOBJECT_WAIT : return typeof(Coop_Model_MoveObjectWait);
            case PACKET_TYPE.MOVEOBJECT_MOVE : return typeof(Coop_Model_MoveObjectMove);
            case PACKET_TYPE.MOVEOBJECT_RESET : return typeof(Coop_Model_MoveObjectReset);
 
            case PACKET_TYPE.SWITCHBASE_VALIDATE : return typeof(Coop_Model_SwitchBaseValidate);
            case PACKET_TYPE.SWITCHBASE_INVALIDATE : return typeof(Coop_Model_SwitchBaseInvalidate);
            case PACKET_TYPE.SWITCHBASE_ALPHA : return typeof(Coop_Model_PuzzleSwitchBaseAlpha);
            case PACKET_TYPE.SWITCHBASE_BETA : return typeof(Coop_Model_PuzzleSwitchBaseBeta);
            case PACKET_TYPE.SWITCHBASE_GAMMA : return typeof(Coop_Model_PuzzleSwitchBaseGamma);
 
            case PACKET_TYPE.DOOR_OPEN : return typeof(Coop_Model_DoorOpen);
            case PACKET_TYPE.DOOR_CLOSE : return typeof(Coop_Model_DoorClose);

            case PACKET_TYPE.SPAWN_ENEMIES : return typeof(Coop_Model_SpawnEnemies);

            case PACKET_TYPE.DAMAGE : return typeof(Coop_Model_Damage);
            case PACKET_TYPE.POSITION : return typeof(Coop_Model_Position);
            case PACKET_TYPE.COLLIDE : return typeof(Coop_Model_Collide);
            case PACKET_TYPE.STATUS : return typeof(Coop_Model_Status);
            case PACKET_TYPE.TARGET : return typeof(Coop_Model_Target);
                
            case PACKET_TYPE.INTEGER : return typeof(Coop_Model_Integer);
            case PACKET_TYPE.HATE : return typeof(Coop_Model_Hate);
            case PACKET_TYPE.HIT :return typeof(Coop_Model_Hit);
            case PACKET_TYPE.HEAL : return typeof(Coop_Model_Heal);
            case PACKET_TYPE.SP : return typeof(Coop_Model_Sp);

            case PACKET_TYPE.KINGCRAB_ANGRY : return typeof(Coop_Model_KingCrabStateAngry);
            case PACKET_TYPE.KINGCRAB_KNOCK_DOWN : return typeof(Coop_Model_KingCrabStateKnockDown);
                
            case PACKET_TYPE.REQUEST_CLIENT_STATE : return typeof(Coop_Model_RequestClientStatus);

            case PACKET_TYPE.MONSTER_WARP : return typeof(Coop_Model_MonsterStateWarp);
            case PACKET_TYPE.MONSTER_ANGRYEXPRESSION : return typeof(Coop_Model_MonsterStateAngryExpression);
                
            case PACKET_TYPE.TREASUREBOX_CRUSH : return typeof(Coop_Model_TreasureBoxStateCrush);

            case PACKET_TYPE.SHADOW_CLONE_CRUSH : return typeof(Coop_Model_ShadowCloneCrush);
            case PACKET_TYPE.SHADOW_CLONE_FUNNEL_CRUSH : return typeof(Coop_Model_ShadowCloneFunnelCrush);
            case PACKET_TYPE.SHADOW_CLONE_ROUND_CRUSH : return typeof(Coop_Model_ShadowCloneRoundCrush);

            case PACKET_TYPE.PUMPKINBOM_CRUSH : return typeof(Coop_Model_PumpkinBomCrush);

            case PACKET_TYPE.MONSTER_MODECHANGE : return typeof(Coop_Model_MonsterStateModeChange);

            case PACKET_TYPE.CHARACTER_CHANGE : return typeof(Coop_Model_CharacterChange);

            case PACKET_TYPE.SP_HEAL			:	return typeof(Coop_Model_SpHeal);
            case PACKET_TYPE.SP_DAMAGE			:	return typeof(Coop_Model_SpDamage);
            case PACKET_TYPE.SP_DISTRIBUTE		:	return typeof(Coop_Model_SpDistribute);
            case PACKET_TYPE.FLOWER_SP_RECOVERY_BUD	:	return typeof(Coop_Model_FlowerSpRecoveryBud);
            case PACKET_TYPE.FLOWER_SP_RECOVERY_BLOOMING	:	return typeof(Coop_Model_FlowerSpRecoveryBlooming);

            case PACKET_TYPE.STAGE_OBJECT_ID_CHECK : return typeof(Coop_Model_StageObjectIdCheck);
            
            case PACKET_TYPE.FLOWER_BELL_RINGING : return typeof(Coop_Model_FlowerBellRinging);

            case PACKET_TYPE.MONITORING_CAMERA_OBJECT_MONITORING : return typeof(Coop_Model_MonitoringCameraObjectMonitoring);
            case PACKET_TYPE.MONITORING_CAMERA_OBJECT_STOP : return typeof(Coop_Model_MonitoringCameraObjectStop);

            case PACKET_TYPE.PLAYER_PRE_PUPPET : return typeof(Coop_Model_PlayerPrePuppet);
            case PACKET_TYPE.PLAYER_PUPPET : return typeof(Coop_Model_PlayerPuppet);
            
            case PACKET_TYPE.FUNNEL_BULLET_ACTION : return typeof(Coop_Model_FunnelBulletAction);

            case PACKET_TYPE.SHIELD : return typeof(Coop_Model_Shield);
            case PACKET_TYPE.STATUS_END : return typeof(Coop_Model_StatusEnd);
            case PACKET_TYPE.BREAKABLE_SPAWN : return typeof(Coop_Model_BreakableSpawnObjectSpawn);
            case PACKET_TYPE.BREAKABLE_WAITING : return typeof(Coop_Model_BrekableSpawnObjectWaiting);
            case PACKET_TYPE.SKILL_TOUCH : return typeof(Coop_Model_SkillTouch);
            case PACKET_TYPE.CHARGE : return typeof(Coop_Model_Charge);
            case PACKET_TYPE.STAGEMANAGER_STAGE_IN_BOSSCAMERA : return typeof(Coop_Model_StageInBossCamera);
            case PACKET_TYPE.CHARACTER_IMMOBILE : return typeof(Coop_Model_CharacterStateImmobile);
            case PACKET_TYPE.CHARACTER_STANDBY_CANNON_WARP : return typeof(Coop_Model_CharacterStateStandbyCannonWarp);
            case PACKET_TYPE.CHARACTER_CANNON_WARP : return typeof(Coop_Model_CharacterStateCannonWarp);
            case PACKET_TYPE.CHARACTER_RESURRECTION : return typeof(Coop_Model_CharacterStateResurrection);
            case PACKET_TYPE.RECOVER_CAPSULE : return typeof(Coop_Model_RecoverCapsule);
            case PACKET_TYPE.CHARACTER_INHOTSPRINGS : return typeof(Coop_Model_CharacterStateInHotSprings);
            case PACKET_TYPE.SHADOW_CLONE_STAND_CRUSH : return typeof(Coop_Model_ShadowCloneStandCrush);
                
            case PACKET_TYPE.ACTION_SKILL_MOVE : return typeof(Coop_Model_ActionSkillMove);
            case PACKET_TYPE.FOOK_SHOT_MOVE : return typeof(Coop_Model_CharacterStateFookShotMove);

            case PACKET_TYPE.CARRYABLE_OBJECT_CARRIED : return typeof(Coop_Model_CarryableObjectCarried);
            case PACKET_TYPE.REMOVE_CARRYING : return typeof(Coop_Model_RemoveCarrying);

            case PACKET_TYPE.SUMMONS_MONSTER : return typeof(Coop_Model_SummonsMonster);

            default : return typeof(Coop_Model_Base);
        }
    }
}

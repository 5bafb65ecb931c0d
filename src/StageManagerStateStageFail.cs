/*
 * Handles the stage-failed state: it clears dialogs, ends coop play, sends the quest-retire
 * request, kills surviving defence targets on carry-defence stages and removes drop items. In coop
 * the room owner, when result sync is on and the stage is failed, broadcasts a fail packet and
 * leaves the room only after the acknowledgement arrives. Other coop cases leave at once, and
 * every LeaveRoom call is given Fail as its callback. Solo play calls Fail directly. Fail stops
 * the music and starts RequestQuestRetire, whose response either offers a retry or updates the
 * player and reports the failure.
 */
using System;
using System.Collections.Generic;

public class StageManagerStateStageFail : StageManagerStateBase
{
    public StageManagerStateStageFail(StageManager sm) : base(sm) {}

    public override int GetID()
    {
        return 8;
    }

    public override void OnEnter(IState prev)
    {
        Singleton<InGameManager>.I.ClearMessageDialog();

        // IsValid is checked before touching the CoopManager instance, so a missing manager counts
        // as solo play.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoop) {

            Singleton<CoopManager>.I.CloseCoopDialogs();

            if (Singleton<ValnetixWebSocket>.I.IsConnected()) {
                // Only the room owner, with result sync on and a failed stage, tells the other
                // players; everyone else just leaves the room.
                if (Singleton<CoopManager>.I.IsQuestResultSync &&
                    Singleton<StageManager>.I.IsFailed &&
                    Singleton<CoopManager>.I.IsRoomOwner()) {

                    Coop_Model_FailQuest model = new Coop_Model_FailQuest();
                    model.dest_object_id = 1000;
                    Singleton<CoopManager>.I.SendInGamePacketBroadcast<Coop_Model_FailQuest>(
                        model,
                        true,
                        (Coop_Model_ACK ackModel) => {
                            Singleton<CoopManager>.I.LeaveRoom(Fail);
                            return true;
                        }
                    );
                } else {
                    Singleton<CoopManager>.I.LeaveRoom(Fail);
                }
            } else {
                Singleton<CoopManager>.I.LeaveRoom(Fail);
            }

        } else {
            // In solo play the retire request goes out before the defence-target and drop-item
            // cleanup below runs.
            Fail();
        }

        // 防衛対象を倒してゲームオーバー
        if (Singleton<StageManager>.I.CurrentStage.data.failedTargetDeath == 1) {

            // The event field is a string, so it is compared with the enum member names.
            if (Singleton<StageManager>.I.CurrentStage.data.ev == Refer.QuestAISystemStageEvent.DefenceCarryingForTimeLate.ToString() || Singleton<StageManager>.I.CurrentStage.data.ev == Refer.QuestAISystemStageEvent.DefenceCarryingTargetToGoal.ToString()) {

                foreach (StageObject o in owner.stageObjects) {
                    PlacementObject pObj = o as PlacementObject;
                    // Only live PlacementObjects whose baseData is an
                    // InGameManager.PlacementObject and that are flagged as defence targets are
                    // killed.
                    if (null == pObj) continue;

                    // 生存判定
                    if (pObj.Hp <= 0) continue;

                    // 通常配置OBJ 判定
                    if (!(pObj.baseData is InGameManager.PlacementObject)) continue;

                    // 防衛対象の場合は破壊
                    if (pObj.IsDefenceTarget) {
                        pObj.Death();
                    }
                }

            }

        }

        // ドロップアイテム削除
        foreach (var item in owner.dropItems) {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        // The list is cleared after the loop so it does not keep references to destroyed objects.
        owner.dropItems.Clear();
    }

    private void Fail()
    {
        Singleton<SoundManager>.I.StopBGM(0.0f);

        RequestQuestRetire();
    }

    public override IState Update()
    {
        // The state never moves on by itself; the next state is set from elsewhere, after the
        // retire response.
        return this;
    }

    public override void OnExit(IState next)
    {
    }

    private void RequestQuestRetire()
    {
        QuestRetireSendParam param = new QuestRetireSendParam(Singleton<InGameManager>.I.result);
        param.qt = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt;
        param.gt = (int)Singleton<CoopManager>.I.gameType;
        param.checkEnemyIds = GetCheckEnemyIds();

        // Crusade only: a failed boss map sends the boss enemy's quest hp, which stays unset when
        // no boss is found. A failed non-boss map sends -1, and a stage that is not failed sends
        // -2.
        if (Singleton<InGameManager>.I.IsCrusade) {
            if (Singleton<StageManager>.I.IsFailed) {
                if (Singleton<StageManager>.I.Map.IsBoss) {
                    InGameManager.Enemy enemy = Singleton<StageManager>.I.CurrentStage.enemies.Find(
                        (InGameManager.Enemy ce) => ce.data.IsBoss() == true
                    );
                    if (enemy != null) {
                        param.hp = (int)enemy.questData.hp;
                    }
                } else {
                    param.hp = -1;
                }
            } else {
                param.hp = -2;
            }
        }

        // This is read before the request is sent, so the callback reports the failure flag as it
        // was at send time.
        bool isFailed = false;
        if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.IsFailed) {
            isFailed = true;
        }

        Singleton<NetworkManager>.I.Request<QuestRetireSendParam, QuestRetireModel>(QuestRetireModel.URL, param, delegate(QuestRetireModel ret) {
            // On an error the player chooses. Yes rebuilds and resends the whole request, with no
            // limit on retries. No leaves for the Fatal out-game scene.
            if (ret.Error != 0) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						RequestQuestRetire();
						return ;
					}
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				});
				return ;
            }

            Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
            Singleton<InGameManager>.I.FailedQuest(isFailed);

        }, string.Empty);
    }

    private List<int> GetCheckEnemyIds()
    {
        // The list collects ids from the group -1 characters first, then adds ids of live stage
        // enemies. Both loops skip excludeType 1, and the second also skips appear values 6, 7 and
        // 8. Contains only guards the second loop: characters with ids 5 and 5 plus live stage
        // enemies 5 and 12 give [5, 5, 12].
        List<int> ret = new List<int>();
        int group = -1;
        List<Character> enemies = Singleton<CharacterManager>.I.GetEnemiesFromGroup(group);
        if (enemies != null) {
            foreach (Character character in enemies) {
                if (character.stageEnemyData.data.excludeType == 1) {
                    continue;
                }

                ret.Add(character.stageEnemyData.data.id);
            }
        }

        InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
        foreach (InGameManager.Enemy enemy in stage.enemies) {
            if (!enemy.IsAlive) continue;
            if (enemy.data.appear == 6 || enemy.data.appear == 7 || enemy.data.appear == 8) continue;
            if (enemy.data.excludeType == 1) continue;
            if (ret.Contains(enemy.data.id)) continue;
            ret.Add(enemy.data.id);
        }

        return ret;
    }
}

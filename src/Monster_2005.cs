/*
 * Drives an arm enemy that tells its AI, through IsValidSpawn, whether more summons are allowed,
 * and can spawn them. The owner sets the limit and the candidate entries, either stage entries or
 * stage params. Each Update counts the live enemies matching those candidates and sets the flag
 * while that count is below the limit. PopEnemy spawns one random candidate at the arm's spawn
 * anchor. In co-op only the room owner spawns, and it broadcasts positions. UpdatePosition does
 * nothing, so the arm stays where its parent puts it.
 */
using UnityEngine;
using System.Collections.Generic;
using AISystem;

public class Monster_2005 : BossMonster
{
    /// <summary>
    /// Starts at 0, so the spawn flag stays false until SetPopEnemyMaxCount is called.
    /// </summary>
    private int popEnemyMaxCount = 0;
    private BoolParameter isValidSpwnParameter;

    /// <summary>
    /// Two candidate sources; when both are non-empty, the entries in enemyDatas take precedence
    /// over the params.
    /// </summary>
    private List<QuestGenerateModel.Stage.EnemyParam> enemyParams = new List<QuestGenerateModel.Stage.EnemyParam>();
    private List<InGameManager.Enemy> enemyDatas = new List<InGameManager.Enemy>();

    /// <summary>
    /// Rebuilt from scratch every frame.
    /// </summary>
    private List<Character> popEnemies = new List<Character>();

	protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        var aiController = controller as EnemyAIController;
        if (null != aiController && null != aiController.aiRuntimeController)
        {
            isValidSpwnParameter = (BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsValidSpawn");
            // Spawning starts disallowed until Update has counted.
            if (null != isValidSpwnParameter) isValidSpwnParameter.Value = false;
        }
    }

    public void AddSpawnEnemyParam(QuestGenerateModel.Stage.EnemyParam param)
    {
        enemyParams.Add(param);
    }
    public void AddSpawnEnemyData(InGameManager.Enemy data)
    {
        enemyDatas.Add(data);
    }
    public void SetPopEnemyMaxCount(int count)
    {
        popEnemyMaxCount = count;
    }

    protected override void Update()
    {
        base.Update();

        // If the parameter was missing in Start, it is fetched here, reset to false and the arm
        // idles; counting begins on a later frame.
        if(null == isValidSpwnParameter)
        {
            var aiController = controller as EnemyAIController;
            if (null != aiController && null != aiController.aiRuntimeController)
            {
                isValidSpwnParameter = (BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsValidSpawn");
                if (null != isValidSpwnParameter) isValidSpwnParameter.Value = false;

                Idle();
            }
        }
        else
        {
            popEnemies.Clear();
            List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies();
            if (0 < enemyDatas.Count)
            {
                foreach(Character enemy in enemies)
                {
                    // Matches on group, val1 and appear fields rather than on the entry object
                    // itself.
                    if (enemyDatas.FindIndex(o => o.data.group == enemy.stageEnemyData.data.group && o.data.val1 == enemy.stageEnemyData.data.val1 && o.data.appear == enemy.stageEnemyData.data.appear) != -1)
                    {
                        popEnemies.Add(enemy);
                    }
                }
            }
            else if (0 < enemyParams.Count)
            {
                foreach (Character enemy in enemies)
                {
                    // Params are matched by list membership of the enemy's param.
                    if (enemyParams.Contains(enemy.stageEnemyData.param)) popEnemies.Add(enemy);
                }
            }

            // Example: with a limit of 10, 9 matches allow spawning and 10 do not. With a limit of
            // 0 spawning is never allowed.
            isValidSpwnParameter.Value = popEnemyMaxCount > popEnemies.Count;
        }
    }

    /// <summary>
    /// Empty, so the position comes only from the parent anchor.
    /// </summary>
    public override void UpdatePosition()
	{
	}

	protected override bool CanKnockBack ()
	{
		return false;
	}

    private void PopEnemy()
	{
		// Offline the arm always spawns; online only the room owner does.
		bool isOnline = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isRoomOwner = isOnline && Singleton<CoopManager>.I.IsRoomOwner();
		
		if(isOnline && !isRoomOwner)
		{
			return;
		}

        QuestGenerateModel.Stage.Enemy enemyData = ((InGameManager.Enemy)baseData).data;
        if (null == enemyData) return;
        // Needs both the arm's anchor and the spawn point of its own spawnId. Position comes from
        // the anchor and rotation from the spawn point.
        Transform pos_spawn = StageObject.FindTransformInChildren(myTransform, "Enemy_spawn_pos_R");
        if(null == pos_spawn) return;
        EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(enemyData.spawnId);
        if (null == spawnPoint) return;

        if (0 < enemyDatas.Count)
        {
            // The upper bound is exclusive for ints, so the index is 0 to Count-1.
            int enemyDataIndex = Random.Range(0, enemyDatas.Count);
            InGameManager.Enemy enemyData2 = new InGameManager.Enemy(enemyDatas[enemyDataIndex].param, enemyDatas[enemyDataIndex].data);
            enemyData2.isItemDroped = true;

            // Wraps the single new entry in the spawn-id-keyed form that SpawnEnemies takes.
            Dictionary<int, List<InGameManager.Enemy>> spawnDic = new Dictionary<int, List<InGameManager.Enemy>>();
            if (!spawnDic.ContainsKey(enemyData2.data.spawnId))
            {
                spawnDic.Add(enemyData2.data.spawnId, new List<InGameManager.Enemy>());
            }
            spawnDic[enemyData2.data.spawnId].Add(enemyData2);

            foreach (KeyValuePair<int, List<InGameManager.Enemy>> spawnData in spawnDic)
            {
                int[] spawnIds = Singleton<StageManager>.I.SpawnEnemies(spawnData, false);
                if (null == spawnIds) continue;
                foreach (int id in spawnIds)
                {
                    // Each spawned object is moved from wherever StageManager placed it to the
                    // arm's anchor.
                    Monster enemy = Singleton<StageManager>.I.GetStageObject(id) as Monster;
                    if (null == enemy) continue;
                    enemy.myTransform.position = pos_spawn.position;
                    enemy.myTransform.rotation = spawnPoint.myTransform.rotation;

                    //Broadcast position
                    if (isOnline)
                    {
                        // Sends position and yaw so other players place the summon at the same
                        // anchor.
                        Coop_Model_Position model = new Coop_Model_Position();
                        model.position = pos_spawn.position;
                        model.direction = spawnPoint.myTransform.rotation.eulerAngles.y;
                        model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(enemy);
                        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
                    }
                }
            }
        }
        else if (0 < enemyParams.Count)
        {
            // The param path builds the entry from the param plus this arm's stage data, as a
            // non-boss in this arm's group. It pops it directly at the anchor, with no position
            // broadcast.
            int enemyParamIndex = Random.Range(0, enemyParams.Count);

            InGameManager.Enemy enemyData2 = new InGameManager.Enemy(enemyParams[enemyParamIndex], enemyData);
            enemyData2.isItemDroped = true;
            enemyData2.data.boss = 0;
            enemyData2.data.group = enemyData.group;
            Character enemy = Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemyData2, pos_spawn.position, spawnPoint.myTransform.rotation);
            if (null != enemy)
            {
                enemy.stageEnemyData = enemyData2;
                enemy.SetupSensorArea();
                enemy.SetupHpBar();
                enemy.GroupID = enemyData.group;
                enemy.SetupItems(enemyParams[enemyParamIndex], enemyData);
            }
        }
    }

    public override bool IsShowNameBossAppear()
    {
        // Suppresses the boss name display for this arm.
        return false;
    }
}

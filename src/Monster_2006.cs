/*
 * A stationary boss that spawns minions and throttles that spawning through its AI graph. The
 * spawn sources come from AddSpawnEnemyData, AddSpawnEnemyParam and SetPopEnemyMaxCount. Each
 * frame Update counts the live enemies that match those entries and writes whether the count is
 * below the limit into the AI's "IsValidSpawn" flag. PopEnemy places one random minion at the
 * "Enemy_spawn_pos_L" child, using the rotation of the boss's stage spawn point. Enemy data
 * entries take precedence over plain params, both when counting and when spawning.
 */
using System.Collections.Generic;
using UnityEngine;
using AISystem;

public class Monster_2006 : BossMonster
{
	/// <summary>
	/// Defaults to zero, so until a positive limit is set the spawn flag never becomes true.
	/// </summary>
	int								popEnemyMaxCount;
	/// <summary>
	/// Stays null until the AI controller exposes the parameter; Update keeps retrying the lookup
	/// until then.
	/// </summary>
	BoolParameter					isValidSpwnParameter;
	List<QuestGenerateModel.Stage.EnemyParam>	enemyParams = new List<QuestGenerateModel.Stage.EnemyParam>();
	List<InGameManager.Enemy>		enemyDatas = new List<InGameManager.Enemy>();
	List<Character>					popEnemies = new List<Character>();

	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();
		EnemyAIController controller = this.controller as EnemyAIController;
		if (null != controller && null != controller.aiRuntimeController) {
			this.isValidSpwnParameter = (BoolParameter)controller.aiRuntimeController.controller.GetParameter("IsValidSpawn");
			if (null != this.isValidSpwnParameter) {
				// Starts false so nothing spawns before the first count has run.
				this.isValidSpwnParameter.Value = false;
			}
		}
	}

	public void AddSpawnEnemyParam(QuestGenerateModel.Stage.EnemyParam param) {
		this.enemyParams.Add(param);
	}

	public void AddSpawnEnemyData(InGameManager.Enemy data) {
		this.enemyDatas.Add(data);
	}

	public void SetPopEnemyMaxCount(int count) {
		this.popEnemyMaxCount = count;
	}

	protected override void Update() {
		base.Update();

		if (null == this.isValidSpwnParameter) {
			EnemyAIController controller = this.controller as EnemyAIController;
			if (null != controller && null != controller.aiRuntimeController) {
				this.isValidSpwnParameter = (BoolParameter)controller.aiRuntimeController.controller.GetParameter("IsValidSpawn");
				if (null != this.isValidSpwnParameter) {
					this.isValidSpwnParameter.Value = false;
				}
				this.Idle(false);
			}
		}
		else {
			// The list is rebuilt from scratch every frame, so enemies that have died drop out of
			// the count.
			this.popEnemies.Clear();
			List<Character> enemies = CharacterManager.I.GetEnemies();
			if (0 < this.enemyDatas.Count) {
				foreach (var enemy in enemies) {
					// An enemy counts when its group, val1 and appear values equal those of any
					// registered entry, whoever spawned it.
					if (-1 != this.enemyDatas.FindIndex(o => o.data.group == enemy.stageEnemyData.data.group && o.data.val1 == enemy.stageEnemyData.data.val1 && o.data.appear == enemy.stageEnemyData.data.appear)) {
						this.popEnemies.Add(enemy);
					}
				}
			}
			else if (0 < this.enemyParams.Count) {
				foreach (var enemy in enemies) {
					if (this.enemyParams.Contains(enemy.stageEnemyData.param)) {
						this.popEnemies.Add(enemy);
					}
				}
			}
			// For example, with a limit of 3, two live minions set the flag true and three set it
			// false.
			this.isValidSpwnParameter.Value = this.popEnemyMaxCount > this.popEnemies.Count;
		}
	}

	/// <summary>
	/// 位置の更新
	/// </summary>
	public override void UpdatePosition()
	{
		// 動かないキャラクターなので、位置はここで更新しない
	}
	
	protected override bool CanKnockBack() {
		// The boss is never knocked back.
		return false;
	}

	private void PopEnemy() {
		bool isCoop  = CoopManager.IsValid() && CoopManager.I.IsCoop;
		// isOwner can only be true during co-op; in solo play the check below lets the spawn
		// proceed.
		bool isOwner = (isCoop) && (CoopManager.I.IsRoomOwner());

		// Non-owner co-op clients never spawn; they receive positions from the owner's broadcast.
		if (isCoop && !isOwner) {
			return;
		}

		var data = ((InGameManager.Enemy)this.baseData).data;
		if (null == data) {
			return;
		}
		// If the spawn marker, the boss data or the stage point is missing, nothing spawns.
		var enemy_spawn_pos_l = StageObject.FindTransformInChildren(this.myTransform, "Enemy_spawn_pos_L");
		if (null == enemy_spawn_pos_l) {
			return;
		}

		var point = StageManager.I.GetEnemySpawnPoint(data.spawnId);
		if (null == point) {
			return;
		}

		if (0 < this.enemyDatas.Count) {
			// ロボを出現させる
			var index = UnityEngine.Random.Range(0, this.enemyDatas.Count);
			var enemy =  new InGameManager.Enemy(this.enemyDatas[index].param, this.enemyDatas[index].data);
			enemy.isItemDroped = true;

			// Always holds exactly one key, the entry shape StageManager.I.SpawnEnemies takes.
			var itemSpawnEnemies = new Dictionary<int, List<InGameManager.Enemy>>(); // キーには敵が出現した場所IDを、値には出現する敵データのリストを格納
			if (!itemSpawnEnemies.ContainsKey(enemy.data.spawnId)) {
				itemSpawnEnemies.Add(enemy.data.spawnId, new List<InGameManager.Enemy>());
			}
			itemSpawnEnemies[enemy.data.spawnId].Add(enemy);

			// ロボ出現
			foreach (var kv in itemSpawnEnemies) {
				// ステージ上に敵を出現させる
				var spawnIds = StageManager.I.SpawnEnemies(kv, false);
				if (null == spawnIds) {
					continue;
				}

				foreach (var spawnId in spawnIds) {
					var mounster = StageManager.I.GetStageObject(spawnId) as Monster;
					if (null == mounster) {
						continue;
					}

					// Position comes from the boss's marker, but facing comes from the stage spawn
					// point.
					mounster.myTransform.position = enemy_spawn_pos_l.position;
					mounster.myTransform.rotation = point.myTransform.rotation;

					// 他人にも送らないとならない
					if (isCoop) {
						// Sent because other players never run this placement themselves.
						Coop_Model_Position pmodel = new Coop_Model_Position();
						pmodel.position           = enemy_spawn_pos_l.position;
						pmodel.direction          = point.myTransform.rotation.eulerAngles.y;
						pmodel.dest_object_id     = StageManager.I.GetStageObjectId(mounster);

						CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(pmodel);
					}
				}
			}
		}
		else if (0 < this.enemyParams.Count) {
			// 通常の雑魚を出現させる
			var index = UnityEngine.Random.Range(0, this.enemyParams.Count);
			var enemy =  new InGameManager.Enemy(this.enemyParams[index], data);
			enemy.isItemDroped = true;
			// The minion is built from the boss's own data, so its boss value is set to zero and
			// its group is set to the boss's group.
			enemy.data.boss = 0;
			enemy.data.group = data.group;
			var character = CharacterManager.I.PopEnemyMonsterCharacter(enemy, enemy_spawn_pos_l.position, point.myTransform.rotation);
			
			if (null != character) {
				character.stageEnemyData = enemy;
				character.SetupSensorArea();
				character.SetupHpBar();
				character.GroupID = data.group;
				character.SetupItems(this.enemyParams[index], data);
			}
		}
	}

    public override bool IsShowNameBossAppear()
    {
        return false;
    }
}

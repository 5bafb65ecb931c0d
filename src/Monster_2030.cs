/*
 * Runs a boss that keeps its AI flags "IsValidSpawn" and "IsValidSateliteBullets" in step with the
 * field each frame, summons a ring of minions, and holds up to three orbiting bullets. Start finds
 * the minion template in the current stage, and the AI controller when it is ready; Update
 * reconnects to the controller if it came late. Each frame the spawn flag is set true only while
 * none of the summoned group is alive, and the bullet flag only while bullets exist. On death it
 * plays one last skill, and the real death runs only when that skill ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Monster_2030 : BossMonster
{
	/// <summary>
	/// Set by the first Death call, so later Death calls do nothing and OnActionEnd can tell the
	/// death skill from other actions.
	/// </summary>
	private bool isLastSkill = false;
	/// <summary>
	/// Minion template: stays null when the stage has no entry of the same group with appear 6 in
	/// the next clusterId, and then both spawning and the spawn flag are skipped.
	/// </summary>
	private InGameManager.Enemy popMonsterData = null;
	private AIRuntimeController aiRuntimeController = null;
	private AISystem.BoolParameter isValidSpwnParameter = null;
	private AISystem.BoolParameter isValidSateliteBulletsParameter = null;

	/// <summary>
	/// Bullets made by CreateSatelliteBullet; each must be released before the list is cleared,
	/// which ClearSatelliteBullet does.
	/// </summary>
	private List<SatelliteBulletController> sateliteBullets = new List<SatelliteBulletController>();

//------------------------------------------------------------------------------
// オーバーライド.
//------------------------------------------------------------------------------
	/// <summary>
	/// 開始.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// 敵ポップ処理データを取得します.
		if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId)) {
			var stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
			if (stage != null) {
				// Example: with this boss in clusterId 4, only an entry of the same group, appear
				// 6 and clusterId 5 matches; Find returns the first one or null.
				popMonsterData = stage.enemies.Find((o) => {
					return (o.data.group == this.stageEnemyData.data.group && o.data.appear == 6 && o.data.clusterId == this.stageEnemyData.data.clusterId + 1);
				});
			}
		}

		// AI情報取得.
		EnemyAIController aiController = this.controller as EnemyAIController;
		if (aiController != null) {
			aiRuntimeController = aiController.aiRuntimeController;
			if (aiRuntimeController != null) {
				// 敵ポップ判定取得.
				isValidSpwnParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidSpawn");
				if (isValidSpwnParameter != null) {
					// Both flags start false, so the AI neither summons nor treats bullets as
					// active until Update has checked.
					isValidSpwnParameter.Value = false;
				}

				// 衛星弾.
				isValidSateliteBulletsParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidSateliteBullets");
				if (isValidSateliteBulletsParameter != null) {
					isValidSateliteBulletsParameter.Value = false;
				}
			}
		}
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// The AI runtime controller can still be null at Start, so this retries every frame until
		// it appears, then resets the flags and puts the body back to a visible, hittable, idle
		// state with no one caught.
		if (null == this.aiRuntimeController) {
			EnemyAIController aiController = this.controller as EnemyAIController;
			if (aiController != null) {
				aiRuntimeController = aiController.aiRuntimeController;
				if (aiRuntimeController != null) {
					isValidSpwnParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidSpawn");
					if (isValidSpwnParameter != null) {
						isValidSpwnParameter.Value = false;
					}

					isValidSateliteBulletsParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidSateliteBullets");
					if (isValidSateliteBulletsParameter != null) {
						isValidSateliteBulletsParameter.Value = false;
					}

					ReleaseAllCatchCharacter(false);

					// 描画状態.
					SetShowRender(true);
					
					// 当たり判定.
					SetHitMode(true);

					// 立ち処理.
					Idle(false);
				}
			}
		}

		{
			// 衛星弾.
			bool isActive = (0 < sateliteBullets.Count);
			if (isActive) {
				// 悪状態なら削除する.
				if (HaveBadStatus()) {
					ClearSatelliteBullet();
					isActive = false;
				}
			}
			if (null != isValidSateliteBulletsParameter) {
				isValidSateliteBulletsParameter.Value = isActive;
			}
		}

		UpdateSpwnMonster();
	}

	/// <summary>
	/// 敵ポップ判定.
	/// </summary>
	protected void UpdateSpwnMonster()
	{
		// Nothing is written to the flag when either piece is missing, so it keeps its last value.
		if (null == popMonsterData || null == isValidSpwnParameter) {
			return;
		}
		var list = new List<Character>();
		list = Singleton<CharacterManager>.I.GetEnemies().FindAll((o) => {
			return (o.stageEnemyData.data.group == popMonsterData.data.group
				&& o.stageEnemyData.data.appear == popMonsterData.data.appear
				&& o.stageEnemyData.data.clusterId == popMonsterData.data.clusterId);
		});
		// Allows a new summon only when no enemy of the template's group, appear and clusterId is
		// still alive, so only one wave exists at a time.
		isValidSpwnParameter.Value = (0 == list.Count);
	}

	/// <summary>
	/// シャドウ初期化.
	/// </summary>
	protected override void SetupShadow()
	{
		// Bones are searched only on the first call; later calls reuse the cached shadows.
		if (0 == shadows.Count) {
			// なぞり対象の骨名称
			var boneNames = new string[]{
				"Spine1",  
				"ForeArmTw_L",  
				"ForeArmTw_R",  
				"Wing4_L",
				"Wing4_R"
			};
			SearchShadows(boneNames, this.myTransform, ref this.shadows);
		}

		base.SetupShadow(0.9f);
	}

	/// <summary>
	/// 死亡.
	/// </summary>
	public override void Death()
	{
		// Guards against a second death while the death skill is playing.
		if (isLastSkill) {
			return;
		}

		DropItems(items.ToArray());

		this.DeathEnemyRecode();

		SetHitMode(false);
		IsTargetable = false;

		ClearSatelliteBullet();

		// Only the owning or standalone copy stops thinking and plays the death skill (enemy skill
		// 3).
		if (IsOriginal || IsStandalone) {
			if ((this.controller as EnemyAIController) != null) {
				this.controller.isStopThinking = true;
			}

			// 立ち処理.
			Idle(false);

			// 死亡スキル
			Skill(GetEnemySkillId(3));
		}

		isLastSkill = true;
	}

	private void SetStateCautionIdle()
	{
		var stateCaution = new MonsterStateCautionIdle(this, 7.0f, 10.0f, 2.0f, false);
		this.StateContext.SetState(stateCaution, true);
	}

	/// <summary>
	/// モーション再生：走り.
	/// 歩きに差し替える
	/// </summary>
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	/// <summary>
	/// モーション再生ルーチン：死亡中.
	/// </summary>
	public override void PlayMotionDieLoop()
	{
		currentAnimationName = GetMotionName(5);
		Motion.CrossFade(this.animation, currentAnimationName, -1.0f);
	}

	/// <summary>
	/// スキルアクション終了.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Real death runs only when the death skill itself ends, not when some other action
		// finishes after Death was called.
		if (isLastSkill && skill.skillId == GetEnemySkillId(3)) {
			base.Death();
		}
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	protected override void OnDestroy()
	{
		ClearSatelliteBullet();

		base.OnDestroy();
	}

//------------------------------------------------------------------------------
// 固有処理.
//------------------------------------------------------------------------------
	/// <summary>
	/// 敵をポップさせる.
	/// 引数0 : ポップ数.
	/// 引数1 : ポップ距離.
	/// </summary>
	private void PopEnemy(object[] args)
	{
		if (null == popMonsterData) {
			return;
		}
		// args must hold an int count and a float distance; a wrong type in either slot throws on
		// the cast.
		if (2 > args.Length) {
			return;
		}

		int popCount = (int)args[0];
		float popDistance = (float)args[1];

		bool isCoopPlay = CoopManager.IsValid() && CoopManager.I.IsCoop;
		bool isProducer = isCoopPlay && CoopManager.I.IsRoomOwner();
		// In coop only the room owner summons and places minions; others get positions through the
		// broadcast packet below.
		if (isCoopPlay && !isProducer) {
			// 演算はプロデューサーがする.
			return;
		}

		var enemyData = baseData as InGameManager.Enemy;
		if (null == enemyData) {
			return;
		}
		
		QuestGenerateModel.Stage.Enemy data = enemyData.data;
		if (null == data) {
			return;
		}
		
		EnemySpawnPoint spawnPoint = StageManager.I.GetEnemySpawnPoint(data.spawnId);
		if (null == spawnPoint) {
			return;
		}

		var dicSpawn = new Dictionary<int, List<InGameManager.Enemy>>();

		// 召喚対象の敵情報を取得.
		if (!dicSpawn.ContainsKey(popMonsterData.data.spawnId)) {
			dicSpawn.Add(popMonsterData.data.spawnId, new List<InGameManager.Enemy>());

			// Each copy shares the template's param and data, and isItemDroped is set so summoned
			// minions are marked as already dropped.
			for (int no = 0; no < popCount; ++no) {
				var enemy = new InGameManager.Enemy(popMonsterData.param, popMonsterData.data);
				enemy.isItemDroped = true;
				dicSpawn[enemy.data.spawnId].Add(enemy);
			}
		}

		foreach (var keyValue in dicSpawn) {
			var ids = StageManager.I.SpawnEnemies(keyValue, false);
			if (null == ids) {
				continue;
			}
			var idAndIndex = ids.Select((v, i) => new {v, i});
			foreach (var item in idAndIndex) {
				Character newEnemy = StageManager.I.GetStageObject(item.v) as Character;
				if (null == newEnemy) {
					continue;
				}

				if (null == characterController) {
					continue;
				}

				// 待機場所.
				float radian = 360.0f / ids.Count();
				Vector3 newPos = this.myTransform.position + this.myTransform.rotation * Quaternion.Euler(0.0f, radian * item.i, 0.0f) * Vector3.forward * (popDistance * stageEnemyData.param.scale);

				// キャラクターの幅.
				if (null != newEnemy.characterController) {
					// ボスが貫通する壁を除外設定にしない為の処理.
					int mask = 0;
					// The & 31 keeps each shift within an int's 32 bits; NameToLayer gives -1 for
					// an unknown name, which becomes layer 31 here.
					mask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
					mask |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
					mask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
					mask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
					mask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
					mask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);

					Vector3 global_dir = newPos - this.myTransform.position;
					Ray to_newEnemyPos_ray = new Ray(this.myTransform.position, global_dir);
					RaycastHit hit_ptosition = new RaycastHit();
					// If a wall lies between the boss and the minion's ring position, the minion is
					// pulled back toward the boss by four times its radius from the hit point,
					// with y kept at 0 or above.
					if (Physics.Raycast(to_newEnemyPos_ray, out hit_ptosition, global_dir.magnitude, mask)) {
						Vector3 pos = hit_ptosition.point + global_dir.normalized * -1.0f * (newEnemy.characterController.radius * 4.0f);
						if (0.0f > pos.y) {
							pos.y = 0.0f;
						}
						newPos = pos;
					}
				}

				// 床埋まり判定.
				int stage_mask = 0;
				stage_mask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
				stage_mask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
				bool exist_ground = Physics.Raycast(new Ray(newPos, Vector3.down), Mathf.Infinity, stage_mask);
				// A spot with no floor under it, or with no stage geometry in any one of the four
				// horizontal directions, is dropped and the minion is placed on the boss.
				if (!exist_ground) {
					newPos = this.myTransform.position;
				} else {
					bool exist_leftside_wall = Physics.Raycast(new Ray(newPos, Vector3.forward), Mathf.Infinity, stage_mask);
					bool exist_rightside_wall = Physics.Raycast(new Ray(newPos, Vector3.back), Mathf.Infinity, stage_mask);
					bool exist_backside_wall = Physics.Raycast(new Ray(newPos, Vector3.right), Mathf.Infinity, stage_mask);
					bool exist_frontside_wall = Physics.Raycast(new Ray(newPos, Vector3.left), Mathf.Infinity, stage_mask);
					if (!exist_leftside_wall || !exist_rightside_wall || !exist_backside_wall || !exist_frontside_wall) {
						newPos = this.myTransform.position;
					}
				}

				newEnemy.myTransform.position = newPos;
				newEnemy.myTransform.rotation = this.myTransform.rotation;

				// 親のヘイトターゲットを設定.
				if (null != TargetObject) {
					// New minions start with the boss's current target in their hate list.
					newEnemy.AddHate(TargetObject, 0.0f, 1.0f);
				}

				if (isCoopPlay) {
					// 敵召喚の位置同期.
					var packet = new Coop_Model_Position();
					packet.position = newEnemy.myTransform.position;
					packet.direction = newEnemy.myTransform.rotation.eulerAngles.y;
					packet.dest_object_id = StageManager.I.GetStageObjectId(newEnemy);
					CoopManager.I.SendInGameEventPacketBroadcast(packet, true, null);
				}
			}
		}
	}

	/// <summary>
	/// 衛星弾生成.
	/// </summary>
	private void CreateSatelliteBullet(int actId)
	{
		// 一旦削除する.
		ClearSatelliteBullet();

		// 一定間隔で生成する.
		for (int i = 0; i < 3; ++i) {
			// Always three shots, and any result that is not a SatelliteBulletController is
			// neither set up nor kept.
			var result = Shoot(actId, 221, 2.0f, 0.0f, string.Empty, Vector3.zero, false);
			var sateliteResult = result as SatelliteBulletController;
			if (null != sateliteResult) {
				// Bullets start 120 degrees apart (0, 120, 240), between 2 and 4 units out and 0.8
				// up.
				sateliteResult.DefaultAngle = 120.0f * i;
				sateliteResult.MinDistance = 2.0f;
				sateliteResult.MaxDistance = 4.0f;
				sateliteResult.Offset = Vector3.up * 0.8f;

				sateliteBullets.Add(sateliteResult);
			}
		}
	}

	/// <summary>
	/// 衛星弾削除.
	/// </summary>
	private void ClearSatelliteBullet()
	{
		foreach (var item in sateliteBullets) {
			item.Release();
		}
		sateliteBullets.Clear();
	}

//------------------------------------------------------------------------------
// ステータス付加.
//------------------------------------------------------------------------------
	/// <summary>
	/// ステータス付加.
	/// </summary>
	public override CharacterStatus AddStatus(CharacterStatus status)
	{
		if (status is CharacterStatusPoison) {
			var poison = status as CharacterStatusPoison;
			// Every poison on this boss has its DamageRate set to 10 before the base class applies
			// it.
			poison.DamageRate = 10.0f;
		}

		return base.AddStatus(status);
	}
}

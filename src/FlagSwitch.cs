/*
 * Makes a push switch that, once validated, can spawn a range of enemies whose appear condition is
 * FlagSwitch. SetupQuestData turns spawning on only when the generation data's di is 1, and takes
 * the spawn id range from its atk and def fields. Validate then calls SpawnEnemy.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class FlagSwitch : PushSwitch
{
	private int m_MinSpawnId; private int m_MaxSpawnId; private bool m_PopEnemy;
	protected override void Start()
	{
		base.Start();
		reactionSE = SoundManager.SE.flagSwitch;
	}
	/// <summary>
	/// Empty, replacing the base behaviour.
	/// </summary>
	protected override void Invalidate()
	{
	}
	protected override void OnTriggerStay(Collider collider)
	{
		// Characters are only added while nobody is pushing the switch.
		if (pushingCount == 0)
		{

			AddCharaFromCollider(collider);
		}
	}


	protected override void Validate()
	{
		base.Validate();

		if (m_PopEnemy)
		{
			SpawnEnemy();
		}
	}
	protected override void OnLogicChange()
	{
		if (null != hpBar)
		{
			hpBar.gameObject.SetActive(false);
		}
		if (Singleton<InGameManager>.I.IsTimeAttack)
		{
			var score = GetTimeAttackScoreValue();
			if (score != 0)
			{
				DropTimeAttackScore(score, GetCenterPosition());
			}
		}
		if (Singleton<InGameManager>.I.IsTowerAttack)
		{
			var score = GetTowerAttackScoreValue();
			if (score != 0)
			{
				DropTowerAttackScore(score, GetCenterPosition());
			}
		}
	}
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		var _baseData = baseData as InGameManager.PlacementObject;
		if (_baseData == null)
		{
			return;
		}

		if (_baseData.generateData == null)
		{
			return;
		}
		if (_baseData.generateData.di != 1)
		{
			return;
		}

		// Example: atk 3 and def 5 spawn every FlagSwitch enemy whose spawnId is 3, 4 or 5.
		m_MinSpawnId = _baseData.generateData.atk;
		m_MaxSpawnId = _baseData.generateData.def;
		m_PopEnemy = true;

	}

	private void SpawnEnemy()
	{
		var spawns = new Dictionary<int, List<InGameManager.Enemy>>();

		var enemy = Singleton<StageManager>.I.CurrentStage.enemies.Where(p => m_MinSpawnId <= p.data.spawnId && p.data.spawnId <= m_MaxSpawnId && p.data.appear == (int)Refer.AppearCondition.FlagSwitch).ToArray();
		foreach (var e in enemy)
		{
			// Each enemy's hp is reset to its maximum. Enemies are grouped by spawnId so that each
			// group is spawned by one SpawnEnemies call.
			e.questData.hp = e.questData.maxHp;
			if (!spawns.ContainsKey(e.data.spawnId))
			{
				spawns.Add(e.data.spawnId, new List<InGameManager.Enemy>());
			}
			spawns[e.data.spawnId].Add(e);
		}

		foreach (var pair in spawns)
		{
			Singleton<StageManager>.I.SpawnEnemies(pair,false);
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The HP bar is destroyed along with the switch.
		if (hpBar != null)
		{
			Destroy(hpBar.gameObject);
		}
	}

}

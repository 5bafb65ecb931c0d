/*
 * Creates the game's effects. An effect is the prefab Effect/<id> with an EffectController; Create
 * builds one under a parent or at a place, and Destroy removes it. Effects that are created often
 * are kept ready (PreCacheEffect, PrecacheEffects) and handed out again; ClearEffectCache drops the
 * kept ones. The effects draw nothing in this build, but they keep their place, scale and life time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : Singleton<EffectManager>
{
	/// <summary>
	/// 名前で呼ぶエフェクト. The value is the effect id.
	/// </summary>
	public enum Effect
	{
		None = 0,
		Arrow,
		BreakRock,
		BreakSakadaru,
		CanonShot,
		CanSkill,
		CatchGuard,
		Charge,
		ChargeActionAttack0,
		ChargeActionAttack1,
		ChargeActionAttack2,
		ChargePhase0,
		ChargePhase1,
		ChargePhase2,
		ClearPuppt,
		CounterIdle,
		Damage,
		Death,
		DecoyDamage,
		DestroyObstruct,
		EnemyEnhanceAtk,
		EnemyEnhanceDef,
		EnemyRecover,
		EnemyTubeGreen,
		EnemyTubeOrange,
		FireWorks,
		FlyStep,
		FookShotHit,
		FootStep,
		FreezeTap,
		JustGurd,
		LevelUp,
		LoveUp,
		OrchestraBuff1,
		OrchestraBuff2,
		OrchestraBuff3,
		OrchestraBuff4,
		OrchestraBuff5,
		PlayerAppear,
		PrePuppet,
		Provocation,
		RecoverCapsule,
		RecoverCapsuleIdle,
		Resurrection_Invoke,
		Rocket,
		RockOn,
		SetupPuppet,
		Shield,
		Shield2,
		SkillCam,
		SnowBall,
		SpawnAgaveVine,
		SpawnEnemy,
		SpdDown,
		SpdUp,
		SpReceive,
		StarComplete,
		StatusDevilFreezeDamage,
		Steam,
		StickinessTap,
		TimeAttackGrade,
		TimeAttackGradeA,
		TimeExtension,
		UpdateShield,
		WarpPoint,
	}

	/// <summary>
	/// The effect data is loaded (LoadRequest).
	/// </summary>
	public bool IsReady { get; private set; }

	public bool IsLoadedData()
	{
		return IsReady;
	}

	public void LoadRequest()
	{
		StartCoroutine(LoadDataAsync());
	}

	/// <summary>
	/// Effects come from Resources, so the data is there once this frame is over.
	/// </summary>
	public IEnumerator LoadDataAsync()
	{
		yield return null;
		IsReady = true;
	}

	public EffectController Create(Effect effect)
	{
		return Create((int)effect);
	}

	public EffectController Create(Effect effect, Transform parent)
	{
		return Create((int)effect, parent);
	}

	public EffectController Create(Effect effect, Vector3 position, Quaternion rotation)
	{
		return Create((int)effect, position, rotation);
	}

	public EffectController Create(int id)
	{
		return CreateEffect(id);
	}

	public EffectController Create(int id, Transform parent)
	{
		EffectController effect = CreateEffect(id);
		effect.Parent = parent;
		effect.LocalPosition = Vector3.zero;
		effect.LocalRotation = Quaternion.identity;
		return effect;
	}

	public EffectController Create(int id, Vector3 position, Quaternion rotation)
	{
		EffectController effect = CreateEffect(id);
		effect.Position = position;
		effect.transform.rotation = rotation;
		return effect;
	}

	public void Destroy(EffectController effect, bool immediate = false)
	{
		if (effect == null || effect.IsDestroyed)
		{
			return;
		}
		effect.IsDestroyed = true;
		m_Effects.Remove(effect);
		if (immediate)
		{
			DestroyImmediate(effect.gameObject);
		}
		else
		{
			Destroy(effect.gameObject);
		}
	}

	/// <summary>
	/// Keeps count effects of id ready.
	/// </summary>
	public void PreCacheEffect(int id, int count)
	{
		List<EffectController> cache = GetCache(id);
		while (cache.Count < count)
		{
			EffectController effect = InstantiateEffect(id);
			effect.gameObject.SetActive(false);
			effect.transform.parent = transform;
			cache.Add(effect);
		}
	}

	/// <summary>
	/// Loads an effect ahead of its first use.
	/// </summary>
	public void PriorLoad(int id)
	{
		LoadPrefab(id);
	}

	/// <summary>
	/// Keeps ready one of each effect the quest's attacks use.
	/// </summary>
	public IEnumerator PrecacheEffects(QuestGenerateModel.Param quest, List<UnitModel.Param> units)
	{
		foreach (QuestGenerateModel.Attack attack in quest.attacks)
		{
			foreach (int id in attack.GetEffectIds())
			{
				PreCacheEffect(id, 1);
			}
			yield return null;
		}
	}

	/// <summary>
	/// The quest's effects come in split bundles, which this build does not have.
	/// </summary>
	public IEnumerator LoadQuestEffectBundles(QuestGenerateModel.Param quest, List<UnitModel.Param> units)
	{
		yield break;
	}

	public void ClearEffectCache()
	{
		foreach (List<EffectController> cache in m_Cache.Values)
		{
			foreach (EffectController effect in cache)
			{
				if (effect != null)
				{
					Destroy(effect.gameObject);
				}
			}
		}
		m_Cache.Clear();
	}

	/// <summary>
	/// Destroys the effects the last quest left behind and forgets their prefabs.
	/// </summary>
	public void CleanUpQuestEffects()
	{
		foreach (EffectController effect in new List<EffectController>(m_Effects))
		{
			if (effect != null && effect.isManaged)
			{
				Destroy(effect);
			}
		}
		m_Effects.RemoveAll(effect => effect == null);
		m_Prefabs.Clear();
	}

	private EffectController CreateEffect(int id)
	{
		EffectController effect = null;
		List<EffectController> cache = GetCache(id);
		while (cache.Count > 0 && effect == null)
		{
			effect = cache[cache.Count - 1];
			cache.RemoveAt(cache.Count - 1);
		}
		if (effect == null)
		{
			effect = InstantiateEffect(id);
		}
		effect.transform.parent = null;
		effect.gameObject.SetActive(true);
		effect.PlayDefault();
		m_Effects.Add(effect);
		return effect;
	}

	private EffectController InstantiateEffect(int id)
	{
		GameObject effectObject = Instantiate(LoadPrefab(id)) as GameObject;
		EffectController effect = effectObject.GetComponent<EffectController>();
		if (effect == null)
		{
			effect = effectObject.AddComponent<EffectController>();
		}
		effect.Id = id;
		return effect;
	}

	private GameObject LoadPrefab(int id)
	{
		GameObject prefab;
		if (!m_Prefabs.TryGetValue(id, out prefab))
		{
			prefab = Singleton<ResourceManager>.I.Load("Effect/" + id) as GameObject;
			m_Prefabs.Add(id, prefab);
		}
		return prefab;
	}

	private List<EffectController> GetCache(int id)
	{
		List<EffectController> cache;
		if (!m_Cache.TryGetValue(id, out cache))
		{
			cache = new List<EffectController>();
			m_Cache.Add(id, cache);
		}
		return cache;
	}

	private Dictionary<int, GameObject> m_Prefabs = new Dictionary<int, GameObject>();
	private Dictionary<int, List<EffectController>> m_Cache = new Dictionary<int, List<EffectController>>();
	private List<EffectController> m_Effects = new List<EffectController>();
}

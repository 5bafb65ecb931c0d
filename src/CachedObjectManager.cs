/*
 * Lends out objects that are made and thrown away often (drops, score pop-ups, event logs), so that
 * they are made once. BorrowObject hands out a kept object of the prefab, or makes one, and calls its
 * Init; a borrowed object comes back through its Release. PreCacheObject makes objects ahead.
 */
using System.Collections.Generic;
using UnityEngine;

public class CachedObjectManager : Singleton<CachedObjectManager>
{
	public void PreCacheObject(GameObject prefab, int num)
	{
		List<CachedObject> cache = GetCache(prefab);
		while (cache.Count < num)
		{
			CachedObject obj = CreateObject(prefab);
			obj.gameObject.SetActive(false);
			cache.Add(obj);
		}
	}

	public CachedObject BorrowObject(GameObject prefab)
	{
		List<CachedObject> cache = GetCache(prefab);
		CachedObject obj = null;
		while (cache.Count > 0 && obj == null)
		{
			obj = cache[cache.Count - 1];
			cache.RemoveAt(cache.Count - 1);
		}
		if (obj == null)
		{
			obj = CreateObject(prefab);
		}
		obj.gameObject.SetActive(true);
		obj.Init();
		return obj;
	}

	public void ReturnObject(CachedObject obj)
	{
		obj.gameObject.SetActive(false);
		obj.transform.parent = transform;
		GetCache(obj.Prefab).Add(obj);
	}

	private CachedObject CreateObject(GameObject prefab)
	{
		GameObject obj = Instantiate(prefab) as GameObject;
		obj.transform.parent = transform;
		CachedObject cached = obj.GetComponent<CachedObject>();
		if (cached == null)
		{
			cached = obj.AddComponent<CachedObject>();
		}
		cached.Prefab = prefab;
		return cached;
	}

	private List<CachedObject> GetCache(GameObject prefab)
	{
		List<CachedObject> cache;
		if (!m_Cache.TryGetValue(prefab, out cache))
		{
			cache = new List<CachedObject>();
			m_Cache.Add(prefab, cache);
		}
		return cache;
	}

	private Dictionary<GameObject, List<CachedObject>> m_Cache = new Dictionary<GameObject, List<CachedObject>>();
}

/*
 * Loads the game's assets for their owners. Every asset is kept by path with the set of objects
 * that asked for it: Unload gives an owner's assets back, and an asset that no living owner holds
 * any more is dropped by CheckRemoveAllAsset. Assets come from Resources.Load (this build carries
 * its assets itself and downloads no bundles), under the path without its file extension and as
 * the kind of asset the extension names. The asynchronous loads answer on a later frame, as a
 * download would.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : Singleton<ResourceManager>
{
	private class LoadedAsset
	{
		public UnityEngine.Object asset;
		public HashSet<UnityEngine.Object> owners = new HashSet<UnityEngine.Object>();
	}

	/// <summary>
	/// True while an in-game quest load started by LoadInGameGenerateQuestRequest runs.
	/// </summary>
	public bool IsInGameExec
	{
		get { return m_InGameExec != null; }
	}

	/// <summary>
	/// 同期読み込み
	/// </summary>
	public UnityEngine.Object Load(string path)
	{
		return GetLoadedAsset(path, null).asset;
	}

	public bool IsLoaded(string path)
	{
		return m_Assets.ContainsKey(path);
	}

	/// <summary>
	/// The loaded bundle of a directory.
	/// </summary>
	public AssetModel GetAssetModel(string dir)
	{
		return CreateAssetModel(dir, GetLoadedAsset(dir, null).asset);
	}

	/// <summary>
	/// 非同期読み込み. async false answers in the same frame; load and add concern bundle
	/// downloads, which this build has none of.
	/// </summary>
	public IEnumerator LoadAsync(string path, UnityEngine.Object owner, Action<AssetModel> onComplete = null, bool load = true, bool add = false, bool async = true)
	{
		if (async)
		{
			yield return null;
		}
		AssetModel model = CreateAssetModel(path, GetLoadedAsset(path, owner).asset);
		if (onComplete != null)
		{
			onComplete(model);
		}
	}

	public IEnumerator LoadAsync(IEnumerable<string> paths, UnityEngine.Object owner, Action<AssetsModel> onComplete = null, bool load = true, bool add = false, bool async = true)
	{
		if (async)
		{
			yield return null;
		}
		AssetsModel model = new AssetsModel();
		foreach (string path in paths)
		{
			model.results[path] = CreateAssetModel(path, GetLoadedAsset(path, owner).asset);
		}
		if (onComplete != null)
		{
			onComplete(model);
		}
	}

	public void LoadAsyncRequest(string path, UnityEngine.Object owner, Action<AssetModel> onComplete, bool load = true, bool add = false, bool async = true)
	{
		StartCoroutine(LoadAsync(path, owner, onComplete, load, add, async));
	}

	public void LoadAsyncRequest(IEnumerable<string> paths, UnityEngine.Object owner, Action<AssetsModel> onComplete, bool load = true, bool add = false, bool async = true)
	{
		StartCoroutine(LoadAsync(paths, owner, onComplete, load, add, async));
	}

	/// <summary>
	/// Gives back everything that owner holds.
	/// </summary>
	public void Unload(UnityEngine.Object owner)
	{
		List<string> paths = new List<string>();
		foreach (KeyValuePair<string, LoadedAsset> pair in m_Assets)
		{
			if (pair.Value.owners.Remove(owner) && pair.Value.owners.Count == 0)
			{
				paths.Add(pair.Key);
			}
		}
		foreach (string path in paths)
		{
			m_Assets.Remove(path);
		}
	}

	public void Unload(string path, UnityEngine.Object owner)
	{
		LoadedAsset loaded;
		if (m_Assets.TryGetValue(path, out loaded) && loaded.owners.Remove(owner) && loaded.owners.Count == 0)
		{
			m_Assets.Remove(path);
		}
	}

	public void Unload(IEnumerable<string> paths, UnityEngine.Object owner)
	{
		foreach (string path in paths)
		{
			Unload(path, owner);
		}
	}

	/// <summary>
	/// Drops the assets that no living owner holds, the ones loaded without an owner included.
	/// </summary>
	public void CheckRemoveAllAsset(bool isForce = true)
	{
		List<string> paths = new List<string>();
		foreach (KeyValuePair<string, LoadedAsset> pair in m_Assets)
		{
			pair.Value.owners.RemoveWhere(owner => owner == null);
			if (pair.Value.owners.Count == 0)
			{
				paths.Add(pair.Key);
			}
		}
		foreach (string path in paths)
		{
			m_Assets.Remove(path);
		}
	}

	/// <summary>
	/// Starts loading what the generated quest needs in game, so it is there when the game starts.
	/// Assets load when they are asked for here, so the request only takes its frame.
	/// </summary>
	public void LoadInGameGenerateQuestRequest(QuestGenerateModel.Param quest, bool isPreload, Action onComplete = null)
	{
		CancelInGameGenerateQuest();
		m_InGameExec = StartCoroutine(LoadInGameGenerateQuest(onComplete));
	}

	private IEnumerator LoadInGameGenerateQuest(Action onComplete)
	{
		yield return null;
		m_InGameExec = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void CancelInGameGenerateQuest()
	{
		if (m_InGameExec != null)
		{
			StopCoroutine(m_InGameExec);
			m_InGameExec = null;
		}
	}

	public void CancelInGameAssetPreload()
	{
		CancelInGameGenerateQuest();
	}

	private LoadedAsset GetLoadedAsset(string path, UnityEngine.Object owner)
	{
		LoadedAsset loaded;
		if (!m_Assets.TryGetValue(path, out loaded))
		{
			loaded = new LoadedAsset();
			loaded.asset = Resources.Load(GetResourcePath(path), GetAssetType(path));
			m_Assets.Add(path, loaded);
		}
		if (owner != null)
		{
			loaded.owners.Add(owner);
		}
		return loaded;
	}

	private static string GetResourcePath(string path)
	{
		int dot = path.LastIndexOf('.');
		if (dot > path.LastIndexOf('/'))
		{
			return path.Substring(0, dot);
		}
		return path;
	}

	/// <summary>
	/// The kind of asset a file holds, by its extension: text and data files are text assets,
	/// pictures textures, sounds audio clips and motions animation clips.
	/// </summary>
	private static Type GetAssetType(string path)
	{
		switch (System.IO.Path.GetExtension(path))
		{
			case ".json":
			case ".txt":
			case ".bytes":
				return typeof(TextAsset);
			case ".png":
				return typeof(Texture2D);
			case ".wav":
				return typeof(AudioClip);
			case ".anim":
				return typeof(AnimationClip);
			default:
				return typeof(UnityEngine.Object);
		}
	}

	private static AssetModel CreateAssetModel(string path, UnityEngine.Object asset)
	{
		AssetModel model = new AssetModel();
		model.path = path;
		model.asset = asset;
		return model;
	}

	private Dictionary<string, LoadedAsset> m_Assets = new Dictionary<string, LoadedAsset>();
	private Coroutine m_InGameExec;
}

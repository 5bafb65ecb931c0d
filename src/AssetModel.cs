/*
 * One loaded asset as ResourceManager answers it: its path, the asset, and the bundle it came from
 * when it was downloaded in one. The nested classes build the paths of the downloaded assets from
 * their ids.
 */
using UnityEngine;

public class AssetModel : BaseModel
{
	public string path;
	public Object asset;
	public AssetBundle assetBundle;

	public void UnloadAssetBundle(bool unloadAllLoadedObjects)
	{
		if (assetBundle != null)
		{
			assetBundle.Unload(unloadAllLoadedObjects);
			assetBundle = null;
		}
	}

	public static class Monster
	{
		/// <summary>
		/// 80 gives "Character/Prefabs/Monster/mns_00000080.prefab".
		/// </summary>
		public static string GetAssetPath(int monsterId)
		{
			return string.Format("Character/Prefabs/Monster/mns_{0:D8}.prefab", monsterId);
		}

		/// <summary>
		/// Every difficulty of a monster (the last digit of its id) shares one animation folder, as
		/// Monster.GetAnimePath: 13 and "anm_1000100" give
		/// "Character/Models/Monster/00000010/Animations/anm_1000100.anim".
		/// </summary>
		public static string GetMotionAssetPath(int monsterId, string motionName)
		{
			return string.Format("Character/Models/Monster/{0:D8}/Animations/{1}.anim", monsterId / 10 * 10, motionName);
		}
	}

	public static class EpicMonster
	{
		public static string GetMapEffectAssetPath(int epicId)
		{
			return string.Format("EpicMonster/Prefabs/eff_map_{0:D8}.prefab", epicId);
		}

		/// <summary>
		/// The dropped weapon shows its own model.
		/// </summary>
		public static string GetWeaponAssetPath(int weaponId)
		{
			return WeaponModel.GetModelPath(weaponId);
		}
	}

	public static class SoulBoard
	{
		public static string GetAssetPath(string name)
		{
			return "SoulBoard/Prefabs/" + name + ".prefab";
		}
	}

	public static class FieldTable
	{
		public static string GetAssetPath(int mapChipId)
		{
			return string.Format("FieldTable/{0:D8}.txt", mapChipId);
		}
	}

	public static class StageData
	{
		public static string GetAssetPath(int mapId)
		{
			return string.Format("Stage/{0:D8}.asset", mapId);
		}
	}

	public static class List
	{
		public static class BulkDownload
		{
			/// <summary>
			/// The text that names, a line each, the bundles the startup download loads.
			/// </summary>
			public static string GetStartupAssetPath()
			{
				return "List/BulkDownload/Startup_v3.txt";
			}
		}
	}
}

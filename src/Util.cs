/*
 * Small helpers shared across the game: number conversions, rotations, layers, scroll panels,
 * object names and memory clean-up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Util
{
	/// <summary>
	/// float から int (truncated toward zero).
	/// </summary>
	public static int Ftoi(float value)
	{
		return (int)value;
	}

	/// <summary>
	/// double から int (truncated toward zero).
	/// </summary>
	public static int DtoI(double value)
	{
		return (int)value;
	}

	/// <summary>
	/// The rotation that looks along direction; a zero direction gives no rotation.
	/// </summary>
	public static Quaternion LookRotation(Vector3 direction)
	{
		if (direction.sqrMagnitude <= 0f)
		{
			return Quaternion.identity;
		}
		return Quaternion.LookRotation(direction);
	}

	/// <summary>
	/// Puts root and everything under it on the named layer.
	/// </summary>
	public static void SetLayerInChildren(Transform root, string layerName)
	{
		root.gameObject.SetLayerRecursively(LayerMask.NameToLayer(layerName));
	}

	/// <summary>
	/// Scrolls a panel back to its start: the panel goes to position and its clipping to the
	/// origin.
	/// </summary>
	public static void ClearPanelScroll(UIPanel panel, Vector3 position = default(Vector3))
	{
		panel.transform.localPosition = position;
		panel.clipOffset = Vector2.zero;
	}

	/// <summary>
	/// Frees what is no longer used: unused assets and the garbage.
	/// </summary>
	public static void GCCollect()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Lets go of an atlas's texture once its screen is closed. The atlases of this build carry no
	/// textures, so there is nothing to free.
	/// </summary>
	public static void UnloadAtlasMaterial(string atlasName)
	{
	}

	/// <summary>
	/// The name without the "(Clone)" that Instantiate adds.
	/// </summary>
	public static string GetWithoutClone(string name)
	{
		return name.Replace("(Clone)", string.Empty);
	}

	/// <summary>
	/// Makes a copy of prefab under parent, at the parent's place and scale.
	/// </summary>
	public static GameObject Instantiate(GameObject prefab, Transform parent)
	{
		GameObject copy = UnityEngine.Object.Instantiate(prefab) as GameObject;
		copy.transform.parent = parent;
		copy.transform.localPosition = Vector3.zero;
		copy.transform.localRotation = Quaternion.identity;
		copy.transform.localScale = Vector3.one;
		return copy;
	}

	/// <summary>
	/// Stops the tweens on target, and with includeChildren on everything under it.
	/// </summary>
	public static void RemoveiTween(GameObject target, bool includeChildren)
	{
		iTween.Stop(target);
		if (includeChildren)
		{
			foreach (Transform child in target.transform)
			{
				RemoveiTween(child.gameObject, true);
			}
		}
	}

	public static List<XorInt> IntArrayToXorIntList(int[] values)
	{
		List<XorInt> list = new List<XorInt>();
		foreach (int value in values)
		{
			list.Add(value);
		}
		return list;
	}

	/// <summary>
	/// Plays a movie over the whole screen; this build has no movie player.
	/// </summary>
	public static void PlayFullScreenMovie(string movieName)
	{
	}
}

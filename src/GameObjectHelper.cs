/*
 * Helpers for a game object and everything under it, as extension methods: the components of a
 * kind in the whole hierarchy (inactive objects included) and moving the hierarchy to a layer.
 */
using UnityEngine;

public static class GameObjectHelper
{
	public static T[] GetComponentsInChildrenRecursively<T>(this GameObject root) where T : Component
	{
		return root.GetComponentsInChildren<T>(true);
	}

	public static T[] GetComponentsInChildrenRecursively<T>(this Component root) where T : Component
	{
		return root.GetComponentsInChildren<T>(true);
	}

	public static void SetLayerRecursively(this GameObject root, int layer)
	{
		root.layer = layer;
		foreach (Transform child in root.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}
}

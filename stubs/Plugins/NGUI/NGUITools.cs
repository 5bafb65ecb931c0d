// Part of the NGUI stand-in: helpers for the object hierarchy.
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// The component on the object itself or on its nearest parent that has one.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform current = go.transform; current != null; current = current.parent)
		{
			T component = current.GetComponent<T>();
			if (component != null) return component;
		}
		return null;
	}
}

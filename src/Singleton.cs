/*
 * Base of every manager. A manager is a MonoBehaviour on a scene object: its Awake registers it as
 * the one instance and its OnDestroy clears it again, so IsValid tells whether the manager exists
 * in the running scene. I answers the registered instance; asked for before the manager's own
 * Awake has run, it looks the manager up in the scene.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_Instance;

	public static T I
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<T>();
			}
			return m_Instance;
		}
	}

	public static bool IsValid()
	{
		return m_Instance != null;
	}

	protected virtual void Awake()
	{
		m_Instance = this as T;
	}

	protected virtual void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}
}

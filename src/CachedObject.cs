/*
 * An object that CachedObjectManager lends out and takes back. Init readies it each time it is
 * lent; Release gives it back, hidden, for the next borrower.
 */
using UnityEngine;

public class CachedObject : MonoBehaviour
{
	/// <summary>
	/// The prefab this object was made from; the manager keeps it with the others of that prefab.
	/// </summary>
	public GameObject Prefab { get; set; }

	public virtual void Init()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Release()
	{
		Singleton<CachedObjectManager>.I.ReturnObject(this);
	}
}

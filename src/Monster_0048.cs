/*
 * Adds nothing of its own and passes Awake, Start and Update to LowMonster.
 */
using UnityEngine;

public class Monster_0048 : LowMonster
{
	#region MonoBehaviour methods
	protected override void Awake()
	{
		base.Awake();

	}
	
	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
	#endregion 
}

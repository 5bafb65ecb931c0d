/*
 * Makes an enemy that only turns: UpdatePosition runs just UpdateRotation, and Status ignores
 * every status given to it.
 */
using UnityEngine;

public class Monster_0024 : LowMonster
{
	public Monster_0024()
	{
	}

	//-------------------------------------------------------
	// Awake.
	//-------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		
		// Set after base.Awake, so this value wins over anything base.Awake assigns.
		RotateSpeed = 0.7f;
	}
	
	//-------------------------------------------------------
	// Start.
	//-------------------------------------------------------
	protected override void Start()
	{
		base.Start();
	}

	//-------------------------------------------------------
	// Update.
	//-------------------------------------------------------
	protected override void Update()
	{
		base.Update();
	}

	//--------------------------------------------------------------------------
	public override void UpdatePosition()
	{
		// base.UpdatePosition is never called, so only rotation is updated.
		UpdateRotation();
	}
	
	//--------------------------------------------------------------------------
	public override void Status( StatusData status )
	{
	}
};

/*
 * A mini map mark for one solid collider: a Setup method sizes the sprite from the collider, and
 * Update keeps the mark over that collider's object every other frame.
 */
using UnityEngine;

public class PlacementColliderMark : MiniMapCursorBase
{
	public GameObject owner;
	
	private static uint counter = 0;
	private uint id;
	
	private float defaultSize = 16f; // デフォルトは1/32スケール.
	
	public bool SetupBox(BoxCollider c)
	{
		this.owner = c.gameObject;
		// Box and sphere both come to 8 sprite units per world unit of full width: a box 4 wide
		// gives 4*16*0.5 = 32, and radius 2 gives 2*16 = 32.
		this.spr.width  = (int)(c.size.x * defaultSize * 0.5f);
		this.spr.height = (int)(c.size.z * defaultSize * 0.5f);

		return true;
	}
	public bool SetupSphere(SphereCollider c)
	{
		this.owner = c.gameObject;
		this.spr.SetSprite(this.spr.atlas, this.spr.atlas.GetIndexByName("pl_circle"), false);
		this.spr.Commit();
		this.spr.width = this.spr.height = (int)(c.radius * defaultSize);
		
		return true;
	}
	
	public bool SetupCapsule(CapsuleCollider c)
	{
		this.owner = c.gameObject;
		this.spr.SetSprite(this.spr.atlas, this.spr.atlas.GetIndexByName("pl_circle"), false);
		this.spr.Commit();
		this.spr.width = this.spr.height = (int)(c.radius * defaultSize);
		

		return true;
	}
	
	// Use this for initialization
	new void Awake()
	{
		id = counter++;
		base.Awake();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Ids alternate in parity, so roughly half of all marks refresh on any one frame.
		if((id % 2) == (Time.frameCount % 2)) return;
		
		this.UpdatePosture(this.owner);
	}
}

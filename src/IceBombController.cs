/*
 * A stationary bullet that shrinks to a 0.4 × 1 × 0.4 scale on wake and skips base per-frame work.
 * It destroys itself on touching the opposing side: players or friends for a monster-side bomb,
 * monsters for a player-side one.
 */
using UnityEngine;

public class IceBombController : BulletController 
{
	float moveTime;

	protected override void Awake()
	{
		transform.localScale = new Vector3 (0.4f, 1.0f, 0.4f);
	}

	protected override void Update ()
	{

	}

	protected override void OnTriggerEnter(Collider collider)
	{
		bool isHit = false;
		if (gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
		{
			if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || 
				collider.gameObject.layer == LayerMask.NameToLayer("Friend"))
			{
				isHit = true;
			}
		}
		else if (gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
		{
			if (collider.gameObject.layer == LayerMask.NameToLayer("Monster"))
			{
				isHit = true;
			}
		}
		
		if (isHit == true)
		{
			Destroy(gameObject);
		}
	}
}

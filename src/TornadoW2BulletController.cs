/*
 * A zigzag bullet that mirrors the other tornado: it turns +45° after 2 units of horizontal travel
 * and −45° after 6 units. It stays invisible, with its attack box off, until the first turn.
 */
using UnityEngine;

public class TornadoW2BulletController : BulletController
{
	Vector3		startPos;
	State		state;
	enum State {
		state1,
		state2,
		state3,
	}

#region Constructor
#endregion

	protected void Start()
	{
		state = State.state1;
		startPos = myTransform.position;

		Renderer[] renderers = myTransform.GetComponentsInChildren<Renderer>();
		foreach ( var renderer in renderers ) {
			renderer.enabled = false;
		}

		// The attack BoxCollider is found once here so that Update can turn it on at the first
		// turn.
		boxCollider = attackCollision.GetComponent<BoxCollider>();

		//子供の攻撃判定はオフ。
		boxCollider.enabled = false;
	}
	
	protected override void Update()
	{
		Vector3 move = myTransform.position - startPos;
		move.y = 0;

		switch( state ) {
		case State.state1:
			if( 2.0f < move.magnitude ) {
				// The child renderers are turned on together with the attack box, so the bullet
				// only shows up once it can hit.
				Renderer[] renderers = myTransform.GetComponentsInChildren<Renderer>();
				foreach ( var renderer in renderers ) {
					renderer.enabled = true;
				}

				boxCollider.enabled = true;
				myTransform.rotation = myTransform.rotation * Quaternion.Euler( 0.0f, 45.0f, 0.0f );
				state = State.state2;
			}
			break;
		case State.state2:
			if( 6.0f < move.magnitude ) {
				myTransform.rotation = myTransform.rotation * Quaternion.Euler( 0.0f, -45.0f, 0.0f );
				state = State.state3;
			}
			break;
		}

		// The velocity is set again from the facing on every frame, so the turns above change its
		// path.
		if ( rigidbody.isKinematic == false && 0.0f < speed ) {
			rigidbody.velocity = myTransform.forward * speed;
		}
	}

	protected override void OnHit(Collider colliHitOther)
	{
	}
}

/*
 * A bullet that zigzags on the ground. After 2 units of horizontal travel it turns −45°, and after
 * 6 units it turns +45° back to its first heading.
 */
using UnityEngine;

public class TornadoW1BulletController : BulletController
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
	}
	
	protected override void Update()
	{
		Vector3 move = myTransform.position - startPos;
		move.y = 0;

		switch( state ) {
		case State.state1:
			if( 2.0f < move.magnitude ) {
				myTransform.rotation = myTransform.rotation * Quaternion.Euler( 0.0f, -45.0f, 0.0f );
				state = State.state2;
			}
			break;
		case State.state2:
			if( 6.0f < move.magnitude ) {
				myTransform.rotation = myTransform.rotation * Quaternion.Euler( 0.0f, 45.0f, 0.0f );
				state = State.state3;
			}
			break;
		}

		// The velocity follows the current facing on every frame, so each turn takes effect at
		// once; kinematic or zero-speed bullets are left alone.
		if ( rigidbody.isKinematic == false && 0.0f < speed ) {
			rigidbody.velocity = myTransform.forward * speed;
		}
	}

	protected override void OnHit(Collider colliHitOther)
	{
	}
}

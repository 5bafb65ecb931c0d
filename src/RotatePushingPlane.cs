/*
 * Spins its "plane" child about Y every frame and pushes living characters that touch its "pusher"
 * children. At Start each pusher gets a SendCollisionToParent relay that forwards OnTriggerStay
 * here. The push replaces the character's PushVelocity with the reverse of its own movement plus a
 * sideways force that grows with squared distance from the center.
 */
using UnityEngine;

public class RotatePushingPlane : PlacementObject
{
	protected Transform tPlane;
	/// <summary>
	/// Rotation speed is in degrees per second about Y; the default of -40 turns the plane 40° per
	/// second in the negative sense.
	/// </summary>
	[SerializeField]
	protected float speed_rotate = -40.0f;
	[SerializeField]
	private float distscale = 1.0f;

	public RotatePushingPlane()
	{
	}

	protected override void Start()
	{
		base.Start();
		this.tPlane = SearchTransform( "plane" );
		SetupColliders();
	}
	
	/// <summary>
	/// Only direct children named exactly "pusher" get the relay; deeper descendants are not
	/// visited.
	/// </summary>
	protected virtual void SetupColliders()
	{
		//床についている親子関係ではないCapsuleをジャンプ台のスクリプトを持つトリガーイベントに流すスクリプト群をアタッチしにいく
		for ( int i = 0; i < this.tPlane.childCount; ++i )
		{
			var childPlane = this.tPlane.GetChild( i );
			if ( childPlane != null && childPlane.gameObject.name == "pusher" )
			{
				childPlane.gameObject.AddComponent<SendCollisionToParent>();
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		//回転させる
		Rotate();
	}

	protected void Rotate()
	{
		tPlane.transform.Rotate( 0, speed_rotate * Time.deltaTime, 0.0f );
	}
	
	//pusherから送られてくる、OnTriggerStayの実態
	public void RedirectedOnTriggerStay(Collider collider)
	{
		OnTriggerStay( collider );
	}

	//OnTriggerStay
	protected void OnTriggerStay(Collider collider)
	{
		UnityEngine.GameObject obj = collider.gameObject;
		int layer = obj.layer;

		if( layer == LayerMask.NameToLayer( "Player" ) || layer == LayerMask.NameToLayer( "Monster" ) || layer == LayerMask.NameToLayer( "Friend" ) )
		{
			Character chara = obj.GetComponent<Character>();
			if ( chara == null )
			{
				return;
			}

			if ( chara.IsDead() == true )
			{
				return;
			}

			// A pushed character must have a controller. A Player-layer character is pushed only
			// if that controller reports IsUser, while Monster and Friend layers skip that check.
			// Players who are appearing or returning are left alone.
			if ( chara.controller == null )
			{
				return;
			}

			//プレーヤー操作の持ち主しか押せない。
			if ( chara.controller.IsUser() == false && layer == LayerMask.NameToLayer( "Player" ) ) 
			{
				return;
			}

			Player player = chara as Player;
			if ( player != null )
			{
				if ( player.IsAppearing == true || player.IsReturning == true )
				{
					return;
				}
			}

			// Cancels the character's own movement: a character moving at speed 5 starts with a
			// velocity of 5 opposite its move direction.
			Vector3 velocity = chara.MoveDirection * chara.MoveSpeed * -1;
			//ジャンプ台から無矢印の分の力

		
			Vector3 center = chara.GetCenterPosition();
			// Turning the flattened offset by -90° about Y gives a direction tangent to the circle
			// around the center. With distscale 1, a character 2 units out gets a push of 4 and
			// one 4 units out gets 16.
			center.y = this.transform.position.y;
			float sqrdist = (center - this.transform.position).sqrMagnitude;//ジャンプ台を中心に遠い所ほど

			//　ジャンプ台から矢印の向きの力
			Vector3 dist = ( center - this.transform.position );
			dist.y = 0.0f;
			Vector3 dir = Quaternion.Euler( 0, -90f, 0 ) * dist;
			dir.Normalize();

			//velocity : 無矢印の分の力
			//sqrdist * distscale * dir : ジャンプ台から矢印の向きの力
			velocity += sqrdist * distscale * dir;
		
			//最後に出力。
			chara.PushVelocity = velocity;
		}
	}

	public override bool IsDispInMiniMap()
	{
		return false;
	}

	public override bool IsDisableFlying()
	{
		return false;
	}
}

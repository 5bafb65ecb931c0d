/*
 * Rolling boulder pushed every frame along its starting horizontal facing, carrying a sure-hit
 * sphere attack on its HitCollision child. Awake caches that child and the sphere collider. Start
 * records the start pose, sets mass 100, creates the shadow, then either makes the body kinematic
 * (no InGameManager) or calls Reset. Update and LateUpdate do nothing without InGameManager.
 * Falling below -5 returns the ball to its start pose.
 */
using UnityEngine;

public class RockBall : PlacementObject {
	protected GameObject hitCollision;
	public AttackCollision attackCollision;
    
	public SphereCollider sphereCollider;
	public Vector3 defaultPosition;
	public Quaternion defaultRotation;
    /// <summary>
    /// Ground shadow object, hidden while falling and shown again only by Reset.
    /// </summary>
    private GameObject shadow;

	protected override void Awake()
	{
		base.Awake();
		hitCollision = myTransform.Find("HitCollision").gameObject;
		sphereCollider = GetComponent<SphereCollider>();
	}

	protected override void Start() {
		base.Start();

		defaultPosition = myTransform.position;
		defaultRotation = myTransform.rotation;
		rigidbody.mass = 100;

        // The shadow is created before Reset runs, since Reset activates it.
        this.shadow = SetupShadow(1f);
        
		// 地面に無い場所に飛んでいくから最初は無効に
		if (Singleton<InGameManager>.IsValid() == false)
		{
			rigidbody.isKinematic = true;
		}
		else
		{
			Reset();
		}
		// 攻撃情報を詰めた攻撃判定を生成
		attackCollision = hitCollision.AddComponent<AttackCollision>();
		// The attack radius is 1.1 times the physical sphere, so a radius of 1 hits at 1.1 and can
		// connect slightly before contact.
		attackCollision.SetCollisionData(
			float.PositiveInfinity, sphereCollider.center, sphereCollider.radius * 1.1f,
			GetAttackValueFromGenerateData(100), 
			// 回避抵抗
			100
		);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
        // Hit data comes from fixed entry 20012000, using its first hit.
        attackCollision.hit	= AttackTable.Datas[20012000].hitDatas[0];
	}

	protected override void Update()
	{
		base.Update();

		if(!Singleton<InGameManager>.IsValid())
				return;

		Roll();
		
        // 落下時の影処理
        var _position = myTransform.position;
        // Below 0.5 the shadow is hidden. Below -5 the ball is reset, which also shows the shadow
        // again.
        if (_position.y < 0.5f) {
            if (shadow.activeSelf) { shadow.SetActive(false); }
            
            // 奈落に落ちたら初期位置に戻る
            if (myTransform.position.y < -5f) { Reset(); }
        }
	}

	protected virtual void Roll()
	{
		// The push uses defaultRotation rather than the current rotation, so tumbling never
		// changes the rolling direction. Zeroing y and normalizing keeps the force horizontal and
		// of unit length.
		Vector3 _forward = defaultRotation * Vector3.forward;
		_forward.y = 0;
		_forward = _forward.normalized;

		// The force is scaled by frame time. For example, DeltaTime3D of 0.02 applies 600.
		rigidbody.AddForce(_forward * 30000f * Singleton<TimeManager>.I.DeltaTime3D);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		if(!Singleton<InGameManager>.IsValid())
			return;

        if (this.shadow.activeSelf) {
            // The shadow follows only x and z. Its height is fixed at -0.685 + 0.69 = 0.005.
            shadow.transform.position = new Vector3(this.transform.position.x, -0.685f + 0.69f, this.transform.position.z);
        }
    }

	/// <summary>
	/// Restores the start pose and zeroes both velocities, so the fall speed is not carried back to
	/// the start.
	/// </summary>
	protected virtual void Reset() {
		myTransform.position = defaultPosition;
		myTransform.rotation = defaultRotation;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
        shadow.SetActive(true);
	}

	protected override void OnDrawGizmos() {
		Gizmos.color= Color.blue;
		Gizmos.DrawRay(myTransform.position,myTransform.forward * 2);
	}
}

/*
 * Behaves like the ground-drop bullet: trigger entries are ignored, and falling below y = 0 clamps
 * the bullet to the ground and calls OnHit(null). It also levels the rotation for the single burst
 * and uses its own sizing for multi-burst boxes.
 */
using UnityEngine;

/// <summary>
/// PC用でY座標コントロール
/// マルチバーストのサイズ指定を固定値にしたバージョン<br/>
/// WTBerrypia : ヒヤシンスの古伝説 に限る<br/>
/// </summary>
public class BulletDropFixedBurstController : MagicBulletController
{
	protected override void OnTriggerEnter(Collider collider)
	{

	}

	protected override void Update()
	{
		base.Update();
		Vector3 pos = myTransform.position;
		if (pos.y < 0f)
		{
			// Offsetを0にして地面に埋もれさせないようにする
			myTransform.position = new Vector3(myTransform.position.x, 0, myTransform.position.z);
			OnHit(null);
		}
	}

	protected override UnityEngine.Vector3 GetBurstSize()
	{
		myTransform.rotation = Quaternion.identity;

		return base.GetBurstSize();
	}

	/// <summary>
	/// Without a positive Height, Range sets both width and height while depth keeps the
	/// collider's. For example, Range 3 with a collider depth of 1 gives (3, 3, 1).
	/// </summary>
	protected override UnityEngine.Vector3 GetBurstMultiSize(GlobalDataManager.ProjectileWeapon.Burst burst)
	{
		if (burst.Height > 0)
		{
			return new UnityEngine.Vector3(burst.Range, burst.Height, burst.Range);
		}
		return new UnityEngine.Vector3(burst.Range, burst.Range, boxCollider.size.z);
	}
}

/*
 * Ignores trigger entries and instead treats falling below y = 0 as a hit. It clamps the bullet to
 * ground height, calls OnHit(null), and levels its rotation before the base burst size is
 * computed.
 */
using UnityEngine;

/// <summary>
/// PC用でY座標コントロール
/// </summary>
public class BulletDropController : MagicBulletController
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
}

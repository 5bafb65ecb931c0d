/*
 * Adds a follow-up shot to each burst. A Character shooter fires the weapon's transform bullet
 * using attack order 0, and that new bullet is moved to this bullet's position.
 */
using UnityEngine;

/// <summary>
/// PC用でY座標コントロール
/// マルチバーストのサイズ指定を固定値にしたバージョン<br/>
/// WTBerrypia : ヒヤシンスの古伝説 に限る<br/>
/// </summary>
public class BulletDropFixedBurstTransformController : BulletDropFixedBurstController
{
	private const int ORDER_ID = 0;

	protected override void Start()
	{
		base.Start();
		// The callback is registered in Start, so bursts that happen before Start runs do not
		// invoke it.
		this.burstDelegate = new BulletController.BurstDelegate(this.BurstCallback);
	}

	protected void BurstCallback(Collider colliHitOther)
	{
		// 変形生成
		Character character = shooter as Character;
		if (character == null)
		{
			return;
		}
		int bulletId = this.weaponData.GetTransformBulletID();
		// 0番目のAttackIdの攻撃で変形発射
		BulletController bulletController = character.Shoot(ORDER_ID, bulletId, 0f, 0f, null, UnityEngine.Vector3.zero, false);
		// 衝突した座標で発射
		bulletController.myTransform.position = this.myTransform.position;
	}
}

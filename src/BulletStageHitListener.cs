/*
 * Forwards trigger entries from the bullet's child stage collider to the registered handler, which
 * BulletController sets to OnHitStage in Awake. Only Stage and StageObject layers are forwarded,
 * and nothing happens until a handler is set.
 */
using System;
using UnityEngine;

/// <summary>
/// ステージとの衝突判定を行える特殊なコライダーを持つBulletControllerサポート
/// 基本的に他に使用する場所の想定は不要
/// </summary>
public class BulletStageHitListener : MonoBehaviour
{

	/// <summary>
	/// 登録された衝突ハンドラ
	/// </summary>
	private Action<Collider> onHitDelegete;

	/// <summary>
	/// 衝突検知時に保持させておくハンドラを登録する
	/// </summary>
	public void SetHitDelegete(Action<Collider> onHit)
	{
		onHitDelegete = onHit;
	}

	private void OnTriggerEnter(Collider collider)
	{
		if(null == onHitDelegete)
		{
			return;
		}

		if (collider.gameObject.layer == LayerMask.NameToLayer("Stage") ||
			collider.gameObject.layer == LayerMask.NameToLayer("StageObject"))
		{
			// バレットコントローラにハンドリングを移譲
			onHitDelegete(collider);
		}
	}
}

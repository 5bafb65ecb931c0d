using UnityEngine;

/// <summary>
/// 全ての盤面オブジェクトと床とに対して貫通する弾制御クラス
/// </summary>
public class ThroughBulletController : BulletController
{
	/// <summary>
	/// 現在のコライダに接触して良いかどうか
	/// (床か、無効な盤面オブジェクトでなければ接触〔衝突判定〕する)
	/// </summary>
	/// <param name="collider"></param>
	/// <returns></returns>
	protected override bool IsValidCollision(Collider collider)
	{
		// Stage hits are rejected before the layer test, so floor contact never depends on the
		// StageObject filter.
		if (IsStageCollision(collider))
		{
			return false;
		}
		// 無効な盤面オブジェクトには当たらない
		if (collider.gameObject.layer == LayerMask.NameToLayer("StageObject"))
		{
			if (!IsInvalidPlayerActionCollisionStageObjects(collider))
			{
				return true;
			}
		}
		// Every other layer is rejected here.
		return false;
	}
}

using UnityEngine;

/// <summary>
/// 竜巻弾制御クラス
/// </summary>
public class TornadoBulletController : BulletController
{
	/// <summary>
	/// 開始処理
	/// </summary>
	protected void Start()
	{
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void Update()
	{
		// Only the base update runs.
		base.Update();
	}

	/// <summary>
	/// 敵に当たったときの処理
	/// </summary>
	/// <param name="colliHitOther">
	/// 当たった相手のコライダ
	/// </param>
	protected override void OnHit(Collider colliHitOther)
	{
	}
}

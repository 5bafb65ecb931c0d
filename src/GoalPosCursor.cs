/*
 * Minimap edge arrow pointing toward the TouchWarpBox. The warp's XZ offset from the map's
 * targetPosition is scaled to map pixels, rotated by samplingRotation, then pinned to a ring and
 * turned to face outward. ParentMap and ParentWarp must be set before the first Update. SetVisible
 * toggles the renderer apart from the spr.enabled updates.
 */
using UnityEngine;

public class GoalPosCursor : MonoBehaviour
{
	public MiniMap parentMap;
	private TouchWarpBox parentWarp;
	private exSprite spr;
	protected Renderer renderer;

	public MiniMap ParentMap
	{
		set { this.parentMap = value; }
		get { return this.parentMap; }
	}

	public TouchWarpBox ParentWarp
	{
		set { this.parentWarp = value; }
		get { return this.parentWarp; }
	}

	void Start()
	{
		spr = GetComponent<exSprite>();
		renderer = GetComponent<Renderer>();
	}

	// Update is called once per frame
	void Update()
	{
		// 表示状態の更新
		spr.enabled = parentWarp.gameObject.activeInHierarchy;
		if (!parentWarp.gameObject.activeInHierarchy) return;

		// プレイヤー位置の取得
		Vector3 warpOffset = (parentWarp.transform.position - parentMap.targetPosition);

		// 座標をマップシートに変換
		Vector3 distance = new Vector3( warpOffset.x, warpOffset.z, 0.0f);

		// マップのスプライトの画像Sizeの取得
		var parentSize = parentMap.GetSize();

		// 縦、横の倍率算出
		distance.x = distance.x * (parentSize.x / parentMap.fieldSize.x * parentMap.zoom);
		// Each axis maps field units to map pixels, times zoom. For a 200-pixel map over a
		// 100-unit field at zoom 1, a 10-unit offset becomes 20 pixels.
		distance.y = distance.y * (parentSize.y / parentMap.fieldSize.y * parentMap.zoom);

		// 回転を確認
		distance = Quaternion.Euler(0.0f, 0.0f, parentMap.samplingRotation) * distance;

		// 地図の横幅の最大量を求める、 0.8 は 80% の範囲でとれ and いう計算
		float maxPosMap = parentSize.x * 0.5f * 0.8f;

		// 座標がとれていたら
		if (distance.sqrMagnitude > 0.0f)
		{
			// Normalizing puts the arrow on the ring whatever the real distance. Atan2(-x, y)
			// turns the sprite's up axis along the offset; an offset of (80, 0) gives -90°,
			// pointing right. A zero offset keeps the last pose.
			distance = distance.normalized * maxPosMap;
			spr.transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Rad2Deg * Mathf.Atan2(-distance.x, distance.y));
			spr.transform.localPosition = new Vector3(
				Mathf.Clamp(distance.x, -maxPosMap, maxPosMap),
				Mathf.Clamp(distance.y, -maxPosMap, maxPosMap),
				-5.0f
			);
		}

		// スケールを指定(表示がおかしくなるのでIdentity)
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// 非表示処理ON/OFF
	/// </summary>
	/// <param name="isShow"></param>
	public void SetVisible(bool isShow)
	{
		if (renderer != null)
		{
			renderer.enabled = isShow;
		}
	}
}

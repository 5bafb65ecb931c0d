/*
 * Keeps a skill name label over its node on the unit's soul board: each frame the node is
 * projected through the board's camera into the 2D camera, and the label is scaled by the zoom,
 * the screen height and scaleEnd (0 hides the labels while the board is dragged).
 */
using UnityEngine;

public class UI_UnitEnhanceTreeItemLabel : MonoBehaviour {

	public UnityEngine.Camera parentCamera;
	public UI_UnitEnhanceTreeItem parent;
	public UISprite bg;
	public UILabel text;

	private float zoomRate = 1.0f;
	public float scaleEnd = 1.0f;

	void Update () {
		Vector3 viewPos = parent.parentCamera.WorldToViewportPoint( parent.transform.position );
		Vector3 worldPos = parentCamera.ViewportToWorldPoint( viewPos );
		worldPos.z = 0;
		this.transform.position = worldPos;

		float scale = Mathf.Lerp( -1.6f, 4f, zoomRate );
		// 画面上半分では上に行くほど小さく
		float y1 = 1f - Mathf.Clamp01( (viewPos.y - 0.5f) * 2f );
		scale *= y1;
		scale *= scaleEnd;
		scale = Mathf.Max(0, scale);

		this.bg.gameObject.SetActive(scale > 0);
		if (scale > 0) {
			bg.width = (int)text.width + 16;
		}
		this.transform.localScale = Vector3.one * scale;
	}

	public void SetZoomRate(float rate){
		this.zoomRate = rate;
	}

	public void SetLookPos(Vector3 pos){
	}
}

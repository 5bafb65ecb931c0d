/*
 * Keeps a skill name label pinned over its 3D node by projecting the node through the node's
 * camera into the 2D camera each frame, and scales the label by zoom, screen height and scaleEnd.
 */
using UnityEngine;

public class UI_GuildSkillTreeItemLabel : MonoBehaviour {

	public UnityEngine.Camera parentCamera;
	public UI_GuildSkillTreeItem parent;
	public UISprite bg;
	public UILabel text;

	private float zoomRate = 1.0f;
	public float scaleEnd = 1.0f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 viewPos = parent.parentCamera.WorldToViewportPoint( parent.transform.position );
		Vector3 worldPos = parentCamera.ViewportToWorldPoint( viewPos );
		worldPos.z = 0;
		this.transform.position = worldPos;

		// Mathf.Lerp clamps zoomRate to 0..1, giving a scale from -1.6 to 4; the scale reaches
		// zero at a zoomRate of about 0.29, which is roughly camera z -1086.
		float scale = Mathf.Lerp( -1.6f, 4f, zoomRate );

		viewPos.z = 0;
		// Above 0.5 the factor falls linearly, halving at viewport y 0.75 and reaching 0 at the
		// top.
		float y1 = 1f - Mathf.Clamp01( (viewPos.y - 0.5f) * 2f );	// ViewPort Y 0.5f 超えない時はscale1f
		scale *= y1;

		scale *= scaleEnd;
		scale = Mathf.Max(0, scale);
		// At zero the background is hidden and the label collapses; otherwise the background is
		// sized to the text width plus 16.
		if (scale <= 0) {
						this.bg.gameObject.SetActive (false);
						this.transform.localScale = Vector3.one * scale;
				} else {
						this.bg.gameObject.SetActive (true);
						bg.width = (int)text.width + 16;
						this.transform.localScale = Vector3.one * scale;
				}
	}

	public void SetZoomRate(float rate){
		this.zoomRate = rate;
	}

	public void SetLookPos(Vector3 pos){

	}
}

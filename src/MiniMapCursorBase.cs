/*
 * Base for mini map markers. It caches the sprite and renderer in Awake, places the sprite over a
 * tracked world object through UpdatePosture, and turns the sprite on or off through SetVisible,
 * which MiniMap calls for masking.
 */
using UnityEngine;

public class MiniMapCursorBase : MonoBehaviour
{
	public MiniMap parentMap;
	public MiniMap ParentMap
	{
		get
		{
			return parentMap;
		}
		set
		{
			parentMap = value;
		}
	}
	
	protected exSprite spr   = null;
	protected Renderer renderer = null;
	protected bool isHide = false;

	protected void Awake()
	{
		spr = GetComponent<exSprite>();
		renderer = GetComponent<Renderer>();
	}
	
	/// <summary>
	/// Maps the world x and z offset from targetPosition to map x and y, scales by map size over
	/// fieldSize times zoom, then rotates by samplingRotation. Points beyond 0.4 of the map width
	/// are pulled back to that circle: width 200 gives range 80, so (120, 0) becomes (80, 0).
	/// </summary>
	protected void UpdatePosture(GameObject parent)
	{
		var rot = parent.transform.rotation;
		float dir = rot.eulerAngles.y;
		spr.transform.rotation = Quaternion.Euler(0,0,-dir + parentMap.samplingRotation);

		var pos = parent.transform.position - parentMap.targetPosition;
		
		var p = new Vector3(pos.x, pos.z, 0);
		var size = parentMap.GetSize();
		
		p.x *= (size.x / parentMap.fieldSize.x * parentMap.zoom);
		p.y *= (size.y / parentMap.fieldSize.y * parentMap.zoom);
		
		p  = Quaternion.Euler(0,0,parentMap.samplingRotation) * p;
		
		float range = size.x * 0.5f * 0.8f;
		if(p.sqrMagnitude > range * range)
		{
			p = p.normalized * range;
		}

		spr.transform.localPosition = new Vector3( Mathf.Clamp(p.x, -range, range), Mathf.Clamp(p.y, -range, range), spr.transform.localPosition.z);
	}
	
	public void SetVisible(bool isShow)
	{
		isHide = !isShow;

		if(spr != null)
		{
			spr.enabled = isShow;
		}
	}
}

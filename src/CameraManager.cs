/*
 * Holds the scene's two cameras: root3D draws the field (town, inn, battle), root2D the interface.
 * Screens set root3D to their own field camera. The outline settings give the width of the
 * characters' outline from the camera distance (CameraDist): outlineMinDistanceSize at
 * outlineMinDistance, outlineMaxDistanceSize at outlineMaxDistance. The ray casts pick what lies
 * under a screen position in the field.
 */
using UnityEngine;

public class CameraManager : Singleton<CameraManager>
{
	public Camera root3D;
	public Camera root2D;

	public float outlineMinDistanceSize;
	public float outlineMaxDistanceSize;
	public float outlineMinDistance;
	public float outlineMaxDistance;

	/// <summary>
	/// The field camera's distance, which picks the outline width.
	/// </summary>
	public float CameraDist { get; set; }

	public bool GetHitInfoAtRayCastfromScreen(Vector3 screenPos, out RaycastHit hitInfo, int layerMask)
	{
		Ray ray = root3D.ScreenPointToRay(screenPos);
		return Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layerMask);
	}

	public bool Get3DHitPositionAtRayCastfromScreen(Vector3 screenPos, ref Vector3 position, int layerMask)
	{
		RaycastHit hitInfo;
		if (!GetHitInfoAtRayCastfromScreen(screenPos, out hitInfo, layerMask))
		{
			return false;
		}
		position = hitInfo.point;
		return true;
	}
}

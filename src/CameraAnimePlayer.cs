using UnityEngine;

/// <summary>
/// カメラアニメの再生. While the animated object plays, the camera this sits on follows its
/// transform (its "Camera" child when it has one); afterwards the camera can be put back where it
/// was. With IsAutoDestroy the player and the animated object go away when the animation ends.
/// </summary>
public class CameraAnimePlayer : MonoBehaviour
{
	public bool IsAutoDestroy = true;

	private GameObject animeObject;
	private Transform cameraNode;
	private Animation anime;
	private Vector3 keptPosition;
	private Quaternion keptRotation;

	public void Play(GameObject animeObject)
	{
		this.animeObject = animeObject;
		keptPosition = transform.position;
		keptRotation = transform.rotation;
		cameraNode = animeObject.transform.Find("Camera");
		if (cameraNode == null)
		{
			cameraNode = animeObject.transform;
		}
		anime = animeObject.GetComponentInChildren<Animation>();
		if (anime != null)
		{
			anime.Play();
		}
	}

	public bool IsPlaying()
	{
		return anime != null && anime.isPlaying;
	}

	public void ReturnBackCameraTransform()
	{
		transform.position = keptPosition;
		transform.rotation = keptRotation;
	}

	void LateUpdate()
	{
		if (animeObject == null)
		{
			return;
		}
		transform.position = cameraNode.position;
		transform.rotation = cameraNode.rotation;
		if (IsAutoDestroy && IsPlaying() == false)
		{
			ReturnBackCameraTransform();
			Destroy(animeObject);
			Destroy(this);
		}
	}
}

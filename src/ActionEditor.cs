/*
 * Initializes the character manager and the field camera, then requests placement-object,
 * projectile-weapon, stage-environment and effect data.
 */
using UnityEngine;

public class ActionEditor : MonoBehaviour
{
	private void Start()
	{
		CharacterManager.I.Init();
		// The FieldCamera is read from the camera manager's 3D root, so that object must carry
		// one.
		FieldCamera component = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		component.Init(null, 45f, 45f, 6.5f, 3f, 10f, Vector3.zero);
		Singleton<GlobalDataManager>.I.LoadPlacementObjectDataRequest(null);
		Singleton<GlobalDataManager>.I.LoadProjectileWeaponDataRequest(null);
		Singleton<GlobalDataManager>.I.LoadStageEnvironmentDataRequest(null);
		Singleton<EffectManager>.I.LoadRequest();
	}

	private void Update()
	{
	}
}

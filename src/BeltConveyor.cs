using UnityEngine;

/// <summary>
/// ベルトコンベア. Carries the characters standing in its trigger along its forward direction at
/// speed (units per second of 3D time).
/// </summary>
public class BeltConveyor : PlacementObject
{
	public float speed = 2.0f;

	protected void OnTriggerStay(Collider collider)
	{
		Character chara = collider.gameObject.GetComponent<Character>();
		if (chara == null || chara.IsDead() || chara.characterController == null || !chara.characterController.enabled)
		{
			return;
		}
		chara.characterController.Move(myTransform.forward * speed * Singleton<TimeManager>.I.DeltaTime3D);
	}
}

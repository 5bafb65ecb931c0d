/*
 * A breath box collider that grows forward 25 units per second up to 10 units deep, reaching full
 * size in 0.4 seconds. Its center stays at half the depth, so the back edge stays at the origin.
 */
using UnityEngine;

public class WindGodBreath : BulletController 
{
	float sizeZ;

#region Constructor
#endregion

	protected void Start()
	{
		boxCollider = GetComponent<BoxCollider>();
	}
	
	protected override void Update()
	{
		sizeZ += 25.0f * Singleton<TimeManager>.I.DeltaTime3D;
		sizeZ = Mathf.Min(10.0f, sizeZ);
		boxCollider.size = new Vector3(2.0f, 2.0f, sizeZ);
		boxCollider.center = new Vector3(0.0f, 1.0f, sizeZ * 0.5f);
	}

	protected override void OnTriggerEnter(Collider collider)
	{
	}
}

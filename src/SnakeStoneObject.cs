/*
 * Vents a fire jet every five seconds of DeltaTime3D. Each time, the old fire object is destroyed
 * and a new one is spawned under "obj_00020012fire" with a sure-hit attack box lasting 4 seconds.
 * iTween then grows the box's Z length from 0 to 3 over 0.5 s by calling OnUpdateFileHitBox.
 */
using UnityEngine;

public class SnakeStoneObject : PlacementObject
{
	[SerializeField]
	private Transform fireRoot;
	private GameObject fireObj;
	private float counter;
	private float spaceTime = 5.0f;
	private AttackCollision ac;
	private BoxCollider bx;

	public SnakeStoneObject()
	{
	}

	protected override void Start()
	{
		base.Start();
		fireRoot = myTransform.FindChild("obj_00020012fire");
	}

	protected override void Update()
	{
		// The counter starts at 0, so the first jet appears only after more than five seconds.
		if(counter >  spaceTime)
		{
			if(fireObj != null)
			{
				Destroy(fireObj);
				fireObj = null;
			}

			ac = null;
			counter = 0;
			bx = null;

			float timer = 0.5f;

			fireObj = Instantiate(Resources.Load("Weapon/Prefabs/bullet/wep_blt_obj_00020012fire")) as GameObject;
			fireObj.transform.parent = fireRoot;
			fireObj.transform.localPosition = Vector3.zero;
			fireObj.transform.localRotation = Quaternion.identity;
			fireObj.transform.localScale = Vector3.one;
			ac = fireObj.AddComponent<AttackCollision>();
			bx = (BoxCollider)fireObj.GetComponent(typeof(BoxCollider));
			bx.size = new Vector3(1.0f, 1.0f, 0.0f);
			ac.SetCollisionData(4f, bx.center, bx.size, GetAttackValueFromGenerateData(100), 100);
			ac.SetupAttacker(this);
			ac.attack.IsSurehit = true;
			ac.hit = AttackTable.Datas[ 20002000 ].hitDatas[ 0 ];

			iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", timer, "onupdate", "OnUpdateFileHitBox"));
		}
	
		counter += Singleton<TimeManager>.I.DeltaTime3D;
		base.Update();
	}

	private void OnUpdateFileHitBox(float rate)
	{
		// A rate from 0 to 1 maps to a depth from 0 to 3, and the center sits at half the depth so
		// the box extends forward from its origin. At rate 0.5 the size z is 1.5 and the center z
		// is 0.75.
		float rateZ = rate * 3;

		bx.size = new Vector3(1.0f, 1.0f, rateZ);
		bx.center = new Vector3(0.0f, 0.0f, bx.size.z * 0.5f);
	}
}

using UnityEngine;

/// <summary>
/// 竜舌蘭のつる. Grown by a monster: its child box hurts with HitData, credited to Owner, until
/// its animation has played out and it is taken off the stage.
/// </summary>
public class AgaveVine : PlacementObject
{
	public Character Owner { get; set; }
	public AttackTable.HitData HitData { get; set; }

	protected override void Start()
	{
		base.Start();
		BoxCollider box = myTransform.GetComponentInChildren<BoxCollider>();
		if (box != null)
		{
			AttackCollision ac = box.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(Owner);
			ac.attack.IsSurehit = true;
			ac.hit = HitData;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (animation != null && !animation.isPlaying)
		{
			Singleton<StageManager>.I.DestroyObject(this);
		}
	}
}

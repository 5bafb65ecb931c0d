/*
 * A spike panel whose own BoxCollider carries a sure-hit attack that never expires. Each frame the
 * box center is set to the local position of the "needle8" child, so the hit area follows the
 * animated spikes; without that child the center stays fixed.
 */
using UnityEngine;

public class SpikePanel : PlacementObject
{
	//攻撃判定
	public Transform collisionBase;
	public BoxCollider boxCollider;
	public AttackCollision attackCollision;

	public SpikePanel()
	{
	}

	protected override void Start()
	{
		base.Start();

		collisionBase = myTransform.FindChild("needle8");

		//当たり判定管理
		this.boxCollider = base.gameObject.GetComponent<BoxCollider>();
		this.attackCollision = base.gameObject.AddComponent<AttackCollision>();

		attackCollision.SetCollisionData(
									float.PositiveInfinity,
									boxCollider.center,
									boxCollider.size,
									GetAttackValueFromGenerateData(100),
									100
									);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20000000].hitDatas[0];
	}

	protected override void Update()
	{
		base.Update();

		if(collisionBase == null)
		{
			return;
		}
	
		boxCollider.center = collisionBase.transform.localPosition ;
	}

}

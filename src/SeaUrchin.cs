/*
 * A one-HP spiked object whose "Attack" child sphere carries a permanent, sure-hit attack.
 * OnHitAttack calls Death as soon as that attack lands on anything.
 */
using UnityEngine;

public class SeaUrchin : PlacementObject
{
	//攻撃判定
	public AttackCollision attackCollision;
	public SphereCollider attackSphere;
	
	public SeaUrchin()
	{
	}

	protected override void Start()
	{
		base.Start();

		Transform attack = SearchTransform("Attack");

		//当たり判定管理
		this.attackSphere = attack.GetComponent<SphereCollider>();
		this.attackCollision = attack.gameObject.AddComponent<AttackCollision>();

		// The urchin's own collider ignores its attack sphere, so the two never collide with each
		// other.
		Physics.IgnoreCollision(this.collider, this.attackSphere);

		attackCollision.SetCollisionData(
									float.PositiveInfinity,
									attackSphere.center,
									attackSphere.radius,
									GetAttackValueFromGenerateData(100),
									100
									);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20020000].hitDatas[0];
		
		int hp = 1;
		MaxHp = hp;
		Hp = hp;
	}

	public override void OnHitAttack( StageObject other)
	{
		Death();
	}
}

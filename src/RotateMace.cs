/*
 * A mace with a permanent, sure-hit attack box. The box is sized from the BoxCollider on its
 * "polySurface2" child.
 */
using UnityEngine;

public class RotateMace : PlacementObject
{
	public BoxCollider boxCollider;
	public AttackCollision attackCollision;

	public RotateMace()
	{
	}

	protected override void Start()
	{
		base.Start();

		Transform cube = SearchTransform("polySurface2");
		if (cube != null)
		{
			boxCollider = cube.GetComponent<BoxCollider>();
			attackCollision = cube.gameObject.AddComponent<AttackCollision>();
		}

		// An infinite lifetime keeps the attack box alive for as long as the mace exists. The
		// attack value comes from the placement's generate data.
		attackCollision.SetCollisionData(
									float.PositiveInfinity,
									boxCollider.center,
									boxCollider.size,
									GetAttackValueFromGenerateData(100),
									100
									);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;
		attackCollision.hit = AttackTable.Datas[20001000].hitDatas[0];
	}

	protected override void Update()
	{
		base.Update();
	}
}

/*
 * Vents steam every seven seconds of DeltaTime3D. Each vent destroys the previous attack box and
 * effects, then creates a sure-hit attack box lasting 2 seconds and three steam effects at fixed
 * local offsets. Because timer starts at 0, the first vent happens only after seven seconds.
 */
using UnityEngine;

public class SteamPanel : PlacementObject
{
	private const int steamNum = 3;
	private AttackCollision ac;
	private float timer;
	private EffectController[] steams = new EffectController[steamNum];
	private Vector3[] steamPosies = new Vector3[steamNum];


	public SteamPanel()
	{
	}

	protected override void Start()
	{
		base.Start();

		// The three vents sit 0.48 apart along local X, one right, one center and one left,
		// filling every steamNum slot.
		steamPosies[0] = new Vector3(0.48f, -0.048f, 0.038f);
		steamPosies[1] = new Vector3(0.00f, -0.048f, 0.038f);
		steamPosies[2] = new Vector3(-0.48f, -0.048f, 0.038f);
	}

	protected override void Update()
	{
		base.Update();

		timer += Singleton<TimeManager>.I.DeltaTime3D;

		if (timer >= 7.0f)
		{
			DestroySteam();
			CreateSteam();
			timer = 0;
		}
	}

	private void CreateSteam()
	{
		AttackTable.Data attackData = AttackTable.Datas[20004000];

		ac = AttackCollision.CreateAttackBoxCollision(
			this,
			gameObject,
			attackData,
			0,
			Vector3.zero,
			Vector3.one,
			string.Empty,
			2.0f
			);
		// Replaces the collision data set just above with a 2-second life and a 2×1×1 box centered
		// 0.5 up, so its bottom rests at the panel's origin height. The box is moved to the
		// StageAction layer.
		ac.SetCollisionData(2f,
							new Vector3(0f, 0.5f, 0f),
							new Vector3(2f, 1f, 1f),
							GetAttackValueFromGenerateData(100),
							100);
		ac.SetupAttacker(this);
		ac.attack.IsSurehit = true;
		ac.gameObject.layer = LayerMask.NameToLayer("StageAction");

		int number = 0;
		foreach (var pos in steamPosies)
		{
			EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Steam, myTransform);
			steams[number] = effect;
			steams[number].transform.parent = myTransform;
			steams[number].transform.localPosition = pos;
			steams[number].LocalScale = myTransform.localScale;
			number++;
		}
	}

	private void DestroySteam()
	{
		if (ac != null)
		{
			Destroy(ac.gameObject);
			ac = null;
		}

		for (int i = 0; i < steamNum; i++)
		{
			Singleton<EffectManager>.I.Destroy(steams[i], true);
			steams[i] = null;
		}
	}

}

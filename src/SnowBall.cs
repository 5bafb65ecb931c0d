/*
 * A rolling ball that grows with the horizontal distance it covers while on the ground. Update
 * tests ground contact, shows a trail effect while it moves fast on the ground, and calls AddScale
 * while it moves. Reset restores the distance and, once Start has run, the scale. If
 * SetupQuestData has stored attack data from the placement's atkId before Start, Start uses its
 * first hit.
 */
using UnityEngine;

public class SnowBall : RockBall
{
	private AttackTable.Data attackData;
	private Vector3 defaultScale;
	private EffectController effect;
	private float moveDist;
	private Vector3 beforePosition;
	private bool resetScaleFlag;
	private bool onGround = false;
	private bool startFlag = true;

	private Color particleColor;

	protected override void Start()
	{
		base.Start();

		defaultScale = myTransform.localScale;
		resetScaleFlag = true;
		if (attackData != null)
		{
			attackCollision.hit = attackData.hitDatas[0];
		}

		int currentId = Singleton<InGameManager>.I.currentStageId;
		InGameManager.Stage sd = Singleton<InGameManager>.I.stages[currentId];
		GlobalDataManager.StageEnvironment env = StageManager.GetEnvironment(sd.map);
		particleColor = env.mulColor;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;

		if (placementObject == null)
		{
			return;
		}

		if (placementObject.generateData == null)
		{
			return;
		}

		int atkId = placementObject.generateData.atkId;

		if (!AttackTable.Datas.ContainsKey(atkId))
		{
			return;
		}

		attackData = AttackTable.Datas[atkId];
	}

	protected override void Update()
	{
		base.Update();

		// Keeps the hit collision at defaultRotation every frame, so it does not turn with the
		// rolling body.
		hitCollision.transform.rotation = defaultRotation;
		// 動いているかどうか
		float speed = rigidbody.velocity.sqrMagnitude;

		// The ball counts as grounded when its height is within 0.1 of its Y scale; for example,
		// scale 1.2 at height 1.25 passes. The first grounded frame resets beforePosition, so
		// airborne travel is not added to the distance.
		if (Mathf.Abs(myTransform.position.y - myTransform.localScale.y) < 0.1f)
		{
			if (!onGround)
			{
				onGround = true;
				beforePosition = myTransform.position;
			}
		}
		else
		{
			onGround = false;
		}

		if (effect != null)
		{
			Vector3 pos = myTransform.position;
			pos.y = 0.0f;
			effect.transform.position = pos;
			effect.transform.localScale = myTransform.localScale;

			// speed is squared, so 4.0 means 2 units per second. At exactly 4.0 the effect is
			// neither created nor destroyed.
			if (!onGround || speed < 4.0f)
			{
				Singleton<EffectManager>.I.Destroy(effect, true);
				effect = null;
			}
		}
		else if (onGround && speed > 4.0f)
		{
			CreateEffect(myTransform.position, Quaternion.identity);
		}

		// 大きくしていく処理
		if (speed > 0.25f && onGround)
		{
			// Growth needs a squared speed above 0.25, which is 0.5 units per second, while
			// grounded.
			AddScale();
		}
	}

	protected override void Roll()
	{
		// 転がす力
		Vector3 direction = defaultRotation * Vector3.forward;
		direction.y = 0.0f;
		direction = direction.normalized;

		rigidbody.AddForce(direction * (15000 * Singleton<TimeManager>.I.DeltaTime3D));
	}

	private void AddScale()
	{
		Vector3 p1 = beforePosition;
		Vector3 p2 = myTransform.position;
		p1.y = 0.0f;
		p2.y = 0.0f;

		float dist = Vector3.Distance(p1, p2);
		moveDist += dist;
		// Scale grows linearly with distance: after 13 units the ball is twice its default size,
		// after 26 three times.
		beforePosition = myTransform.position;

		// 移動した距離でサイズを決める
		myTransform.localScale = defaultScale * (1.0f + moveDist / 13f);
		// 当たり判定も大きくする
		if (myTransform.localScale.x >= 1f)
		{
			// For a uniform scale s ≥ 1, the hit collision's world size works out to 2·√(2s−1), so
			// it grows more slowly than the ball. At s = 5 it is 6 rather than 10. Below 1 it
			// stays at 2s.
			float scale = Mathf.Sqrt(2.0f * myTransform.localScale.x - 1.0f);
			hitCollision.transform.localScale = scale * Vector3.one * 2.0f / myTransform.localScale.x;
		}
		else
		{
			hitCollision.transform.localScale = myTransform.localScale * 2.0f / myTransform.localScale.x;
		}
	}

	protected override void Reset()
	{
		base.Reset();
		moveDist = 0.0f;
		beforePosition = defaultPosition;

		// resetScaleFlag is only set in Start, so a Reset before Start leaves the scale alone,
		// since defaultScale has not been captured yet.
		if (resetScaleFlag)
		{
			myTransform.localScale = defaultScale;
		}
	}

	private void CreateEffect(Vector3 pos, Quaternion q)
	{
		pos.y = 0.0f;
		// The stage environment's mulColor becomes the particles' start color; startFlag limits
		// this to the first effect created.
		effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.SnowBall, pos, q);
		//色味を合わせる処理
		if (startFlag)
		{
			ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();

			foreach (ParticleSystem ps in particles)
			{
				ps.startColor = particleColor;
			}
			startFlag = false;
		}
	}

	/// <summary>
	/// Removes a trail effect that is still alive when the ball is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		if (effect != null)
		{
			Singleton<EffectManager>.I.Destroy(effect, true);
		}
	}
}

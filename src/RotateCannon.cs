/*
 * A breakable cannon that picks a random living, targetable ally inside a 4-unit full-circle area,
 * turns toward it, and fires bursts of four bullets. Update branches on the animator's current
 * state. In Idle it finds or tracks a target and sets "isTargeting" once it is aimed. In Shoot it
 * fires a bullet every 0.1 s until four are out, then drops the target. Leaving the playing stage
 * state, or taking damage, clears the target, timer, shot count and steam flag, so the next search
 * starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class RotateCannon : BreakableObjectBase
{
	private Transform rotateTransform;
	private Transform steamTransform;
	private Transform shotTransform;

	/// <summary>
	/// Spawned in Start and parented at the cannon's origin with its renderer hidden. Its radius of
	/// 4 and degree of 360 make it a full circle, so targets are chosen by distance only.
	/// </summary>
	private AngleArea angleArea;

	/// <summary>
	/// Stops the aiming steam effect from being spawned again on every aimed frame. It is cleared
	/// when aim is lost, in Shoot, and on damage.
	/// </summary>
	private bool isSteam;
	private float shotTimer;

	/// <summary>
	/// Counts bullets fired in the current Shoot state. It is reset on every aimed Idle frame, so
	/// each burst starts from zero.
	/// </summary>
	private int shotCount = 0;

	public RotateCannon()
	{
	}

	protected override void Start()
	{
		base.Start();

		rotateTransform = base.transform.FindChild("rotate");
		steamTransform = SearchTransform("steam");

		GameObject obj = GameObject.Instantiate(Resources.Load("Common/Prefabs/AngleArea")) as GameObject;
		angleArea = obj.GetComponent<AngleArea>();
		angleArea.transform.parent = base.transform;
		angleArea.transform.localPosition = Vector3.zero;
		angleArea.transform.localRotation = Quaternion.identity;
		angleArea.transform.localScale = Vector3.one;
		angleArea.owner = this;
		angleArea.renderer.enabled = false;

		angleArea.radius = 4.0f;
		angleArea.degree = 360.0f;

		shotTransform = SearchTransform("locator1");
		Height = 1.0f;
	}

	protected override void Update()
	{
		base.Update();

		if (!Singleton<CharacterManager>.IsValid())
		{
			return;
		}

		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			isSteam = false;
			shotTimer = 0;
			shotCount = 0;
			targetObject = null;
			animator.SetBool("isTargeting", false);
			return;
		}

		AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);

		if (animatorStateInfo.IsName("Idle"))
		{
			// With no target, it gathers every active friend that is alive, targetable and inside
			// the area.
			if (targetObject == null)
			{
				List<Character> characters = new List<Character>();
				List<Character> actives = Singleton<CharacterManager>.I.GetActiveFriends();

				foreach (Character character in actives)
				{
					if (character.IsDead())
					{
						continue;
					}

					if (!character.IsTargetable)
					{
						continue;
					}

					if (angleArea.IsInside(character))
					{
						characters.Add(character);
					}
				}

				if (characters.Count > 0)
				{
					if (characters.Count == 1)
					{
						targetObject = characters[0];
					}
					else
					{
						// With several candidates one is picked at random; for example, three
						// candidates give Random.Range(0, 3), an index from 0 to 2.
						targetObject = characters[Random.Range(0, characters.Count)];
					}
				}
			}
			else
			{
				if (angleArea.IsInside(targetObject))
				{
					Vector3 direction = targetObject.transform.position - rotateTransform.position;
					direction.Normalize();

					// Counts as aimed only when the muzzle's forward is within 5° of the target
					// direction. The turret then snaps to face the target at its own height, so
					// only yaw changes.
					if (Vector3.Angle(shotTransform.forward, direction) < 5.0f)
					{
						rotateTransform.LookAt(new Vector3(targetObject.transform.position.x, rotateTransform.position.y, targetObject.transform.position.z));

						animator.SetBool("isTargeting", true);
						shotTimer = 0.0f;
						shotCount = 0;

						if (!isSteam)
						{
							EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.CanonShot, steamTransform);
							effect.Parent = steamTransform;
							effect.LocalPosition = Vector3.zero;
							effect.LocalRotation = Quaternion.identity;
							effect.LocalScale = Vector3.one;

							isSteam = true;
						}
					}
					else
					{
						// Each frame the turret closes 20% of the remaining rotation, which
						// approaches the target without reaching it exactly. This is why the 5°
						// tolerance above is needed.
						rotateTransform.rotation = Quaternion.Lerp(rotateTransform.rotation, Quaternion.LookRotation(direction), 0.2f);
						animator.SetBool("isTargeting", false);
						isSteam = false;
					}
				}
				else
				{
					// The target has left the area, so it is dropped and the next Idle frame
					// searches again.
					animator.SetBool("isTargeting", false);
					targetObject = null;
					isSteam = false;
				}
			}
		}
		else if (animatorStateInfo.IsName("Shoot"))
		{
			isSteam = false;

			// Shots are spaced by more than 0.1 s of DeltaTime3D, so four bullets take roughly 0.4
			// s. After that the target is cleared and targeting is switched off.
			if (shotCount < 4)
			{
				shotTimer += Singleton<TimeManager>.I.DeltaTime3D;

				if (shotTimer > 0.1f)
				{
					shotTimer = 0.0f;

					BulletController controller = Shoot(
						AttackTable.Datas[20007000].hitDatas[0],
						34, 30.0f,
						shotTransform.position,
						shotTransform.rotation,
						GetAttackValueFromGenerateData(100),
						100,
						shotTransform,
						false
						);

					// Flattens the bullet's heading so it flies level whatever pitch the easing
					// left on the muzzle.
					Vector3 forward = controller.transform.forward;
					forward.y = 0.0f;
					controller.transform.rotation = Quaternion.LookRotation(forward);

					shotCount++;
				}
			}
			else
			{
				animator.SetBool("isTargeting", false);
				targetObject = null;
			}
		}
	}

	protected override void HitReaction(Collider collider)
	{
		base.HitReaction(collider);

		AttackCollision attackCollision = collider.gameObject.GetComponent<AttackCollision>();

		HitReaction_Impl(attackCollision);
	}

	protected override void HitReaction(AttackCollision ac)
	{
		base.HitReaction(ac);

		HitReaction_Impl(ac);
	}


	/// <summary>
	/// Both HitReaction overloads end here after their base calls. A Player attacker loses stealth;
	/// a collider without an AttackCollision gives null and is ignored.
	/// </summary>
	private void HitReaction_Impl(AttackCollision ac)
	{
		if (ac == null)
		{
			return;
		}

		Player damageHunter = ac.Attacker as Player;
		if (damageHunter != null)
		{
			damageHunter.EndStealth();
		}
	}

	public override int Damage(DamageData damage)
	{
		// A dead cannon ignores further damage and leaves the animator untouched.
		if (IsDead())
		{
			return 0;
		}

		// Damage cancels any aim or burst in progress and triggers the damage animation before the
		// base applies the HP loss.
		isSteam = false;
		shotTimer = 0;
		shotCount = 0;
		targetObject = null;
		animator.SetBool("isTargeting", false);
		animator.SetTrigger("onDamage");

		return base.Damage(damage);
	}

	public override void Death()
	{
		base.Death();
		animator.SetTrigger("onDeath");
	}

	public override void PlayBreakEffect()
	{
		// Do nothing
	}

	public override void PlayBreakSE()
	{
		// Do nothing
	}

	/// <summary>
	/// The default HP used by the breakable base is 200.
	/// </summary>
	protected override int GetDefaultHP()
	{
		return 200;
	}

}

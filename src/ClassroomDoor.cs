/*
 * Breakable door whose death enters its own crush state. Death passes base Death a graph update
 * radius and a new crush state. That state's Start runs the break: it disables targeting, plays
 * the animations and sound, and optionally scales the door down. IsDead is true from the moment
 * that state is current.
 */
using UnityEngine;

public class ClassroomDoor : BreakableObjectBase
{
	public class BreakableObjectStateCrushClassRoomDoor : BreakableObjectBase.BreakableObjectStateCrush
	{
		public BreakableObjectStateCrushClassRoomDoor(PlacementObject p)
			: base(p)
		{
		}

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
		}

		public override void Start()
		{
			// Targeting is turned off even when the owner is not a BreakableObjectBase.
			owner.IsTargetable = false;
			BreakableObjectBase breakableObjectBase = owner as BreakableObjectBase;
			if (!(breakableObjectBase == null))
			{
				if (breakableObjectBase.isColliderBreak)
				{
					// Bounds are refreshed while the collider is still enabled, and DoUpdateGraphs
					// runs only after the sound.
					if (breakableObjectBase.dgo != null)
					{
						breakableObjectBase.dgo.UpdateBounds();
					}
					breakableObjectBase.collider.enabled = false;
				}
				if (breakableObjectBase.animation != null)
				{
					breakableObjectBase.animation.Play("BREAK");
					// BREAK_IDLE starts once BREAK finishes.
					breakableObjectBase.animation.PlayQueued("BREAK_IDLE");
				}
				if (breakableObjectBase.animator != null)
				{
					breakableObjectBase.animator.SetBool("isDead", true);
					breakableObjectBase.animator.SetTrigger("onDead");
				}
				breakableObjectBase.PlayBreakSE();
				if (breakableObjectBase.isColliderBreak && breakableObjectBase.dgo != null)
				{
					breakableObjectBase.dgo.DoUpdateGraphs();
				}
				if (breakableObjectBase.isPlayScaleDestroyEffect)
				{
					iTween.ScaleTo(breakableObjectBase.gameObject, iTween.Hash("scale", new Vector3(0.01f, 0.01f, 0.01f), "delay", 0.5f, "time", 0.3f, "islocal", true, "oncomplete", "OnCompleteScale", "easetype", iTween.EaseType.easeInBack));
					isIgnoreScaleDestroyEffect = true;
				}
			}
		}

		public override bool IsEnd()
		{
			// Start never sets isBreaked, so the state lasts until something else does.
			return ((BreakableObjectBase)owner).isBreaked;
		}
	}

	public override void PlayBreakEffect()
	{
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.classRoomDoor, false, 0f);
	}

	protected override void SetupItems()
	{
	}

	public override bool IsDead()
	{
		return base.StateContext.CurrentState is BreakableObjectStateCrushClassRoomDoor;
	}

	public override void Death()
	{
		PlayBreakEffect();
		// The radius stays -1 unless the IsRenderingAll config flag is set.
		int explosionGraphsUpdateRadius = -1;
		if (Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			explosionGraphsUpdateRadius = 111;
		}
		Death(explosionGraphsUpdateRadius, new BreakableObjectStateCrushClassRoomDoor(this), true);
	}
}

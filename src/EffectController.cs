/*
 * The component on an effect made by EffectManager. It places the effect (Parent, Position, local
 * position, rotation and scale), plays it and ends it: an effect with a life time is given back to
 * EffectManager when the time is over; Time is PositiveInfinity for an effect that plays until it
 * is destroyed. isDependRotation and isDependScale tell whether the effect turns and scales with
 * its parent; isManaged effects are cleaned up by EffectManager at the end of a quest.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{
	public bool isDependPosition = true;
	public bool isDependRotation = true;
	public bool isDependScale = true;
	public bool isManaged = true;

	/// <summary>
	/// 寿命(秒). PositiveInfinity plays until the effect is destroyed.
	/// </summary>
	public float Time = float.PositiveInfinity;

	public bool IsDestroyed { get; set; }

	/// <summary>
	/// The effect id it was made from.
	/// </summary>
	public int Id { get; set; }

	public Transform myTransform
	{
		get { return transform; }
	}

	public ParticleSystem[] particles
	{
		get { return GetComponentsInChildren<ParticleSystem>(); }
	}

	public Transform Parent
	{
		get { return transform.parent; }
		set { transform.parent = value; }
	}

	public Vector3 Position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	public Vector3 LocalPosition
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public Quaternion LocalRotation
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	public Vector3 LocalScale
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	/// <summary>
	/// Plays the effect's default animation (nothing is drawn in this build).
	/// </summary>
	public void PlayDefault()
	{
	}

	public void SetPlaySpeed(float speed)
	{
	}

	public void SetLifeTime(float time)
	{
		Time = time;
	}

	private void Update()
	{
		if (float.IsPositiveInfinity(Time))
		{
			return;
		}
		Time -= Singleton<TimeManager>.I.DeltaTime3D;
		if (Time <= 0f)
		{
			Singleton<EffectManager>.I.Destroy(this);
		}
	}
}

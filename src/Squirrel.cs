/*
 * A placement object that, when a collider hits it, shakes its rotation about X for 0.3 seconds
 * instead of running the base hit reaction.
 */
using UnityEngine;

public class Squirrel : PlacementObject
{
	public Squirrel()
	{
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

    protected override void HitReaction(Collider collider)
    {
        iTween.ShakeRotation(gameObject, iTween.Hash("x", 1.5f, "time", 0.3f));
    }
}

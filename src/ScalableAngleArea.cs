/*
 * Draws a fan-shaped area by passing its angle, colour and size to the renderer's material. It
 * also tests whether a target's weak point lies inside that fan, measured on the horizontal plane.
 */
using System;
using UnityEngine;

public class ScalableAngleArea : AngleArea
{
	protected override void UpdateAngle()
	{
		renderer.material.SetFloat("_Angle", base.degree);
		renderer.material.color = base.color;
		// The scale is the diameter, so a radius of 3 gives a local scale of 6 on every axis.
		base.transform.localScale = Vector3.one * base.radius * 2f;
	}

	public override bool IsInside(StageObject chara)
	{
		if (chara.IsTargetable)
		{
			Vector3 toTarget = chara.GetWeakPointTransform().position - myTransform.position;
			toTarget.y = 0f;
			// Reach grows with the parent's x scale and the weak point's own radius, so a weak
			// point that only touches the edge still counts.
			float reach = base.radius * myTransform.parent.localScale.x + chara.GetWeakPointRadius();
			if (toTarget.sqrMagnitude < reach * reach)
			{
				float forwardDot = Vector3.Dot(owner.myTransform.forward, toTarget.normalized);
				// This compares against half the arc: with degree 90 the dot product must exceed
				// cos 45°, about 0.707.
				return forwardDot > Mathf.Cos((float)Math.PI / 180f * base.degree * 0.5f);
			}
		}
		return false;
	}
}

using UnityEngine;

/// <summary>
/// Transformの値を記憶しておき、あとで戻す
/// Captures a GameObject's local transform when made; Restore puts the chosen parts back on a
/// GameObject.
/// </summary>
public class TransformCache
{
	/// <summary>
	/// 記憶する値
	/// </summary>
	[System.Flags]
	public enum Enables
	{
		LocalPosition = 1 << 0,
		LocalRotation = 1 << 1,
		LocalScale = 1 << 2,
		LocalTransforms = LocalPosition | LocalRotation | LocalScale,
	}

	private Enables m_Enables;

	public Vector3 LocalPosition { get; private set; }
	public Quaternion LocalRotation { get; private set; }
	public Vector3 LocalScale { get; private set; }

	public TransformCache(GameObject target, Enables enables)
	{
		m_Enables = enables;
		LocalPosition = target.transform.localPosition;
		LocalRotation = target.transform.localRotation;
		LocalScale = target.transform.localScale;
	}

	/// <summary>
	/// 記憶した値に戻す
	/// </summary>
	public void Restore(GameObject target)
	{
		if ((m_Enables & Enables.LocalPosition) != 0) target.transform.localPosition = LocalPosition;
		if ((m_Enables & Enables.LocalRotation) != 0) target.transform.localRotation = LocalRotation;
		if ((m_Enables & Enables.LocalScale) != 0) target.transform.localScale = LocalScale;
	}
}

using UnityEngine;

/// <summary>
/// パーティクルの大きさを変える: the effect and all its particle systems take the given scale.
/// </summary>
public class ParticleScaler : MonoBehaviour
{
	public void SetScale(float scale)
	{
		transform.localScale = Vector3.one * scale;
	}
}

using UnityEngine;

/// <summary>
/// 光線の形. The shape a Sunlight shines through; the light tints it through its renderer.
/// </summary>
public class RadiationPrimitive : MonoBehaviour
{
}

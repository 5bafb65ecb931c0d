// Stand-in for the blur camera image effect: keeps its shader, spread and iterations; nothing is drawn.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
	public Shader blurShader;
	public float blurSpread = 0.6f;
	public int iterations = 3;
}

/*
 * Shows a particle system through a render texture. Awake builds a child orthographic camera and a
 * child UITexture and leaves both disabled. Each Play enables them and rents a temporary ARGB32
 * texture of textureSize, which becomes both the camera's target and the UITexture's image. It
 * then starts the particles and runs a coroutine that waits while the system reports playing,
 * returns the texture and disables the camera and UITexture again. Awake must run before Play,
 * because Play uses the camera, texture and particle references that Awake fills in.
 */
using UnityEngine;
using System.Collections;

public class ParticleRenderTexture : MonoBehaviour
{
	[SerializeField]
	private Vector2 textureSize;
	[SerializeField]
	private int depth;
	
	/* ここから */
	
	
	ParticleSystem m_Particle;
	Camera m_Camera;
	UITexture m_UITexture;
	
	
	void Awake()
	{
		m_Particle = this.GetComponent<ParticleSystem>();
		
		// Camera生成
		var go = new GameObject("ParticleCamera", new System.Type[] { typeof(Camera) });
		m_Camera = go.GetComponent<Camera>();
		m_Camera.transform.parent = this.transform;
		m_Camera.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		m_Camera.transform.localScale = Vector3.one;
		m_Camera.gameObject.layer = LayerMask.NameToLayer("Default");
		// Only the Default layer is drawn, and the particle object is moved onto Default further
		// down, so this camera picks up the particles.
		m_Camera.cullingMask = (1 << LayerMask.NameToLayer("Default"));
		m_Camera.orthographic = true;
		m_Camera.orthographicSize = 1.0f;
		// An orthographic size of 1 gives a view 2 units tall, and the clip range of -1 to 1 spans
		// the camera's own local origin.
		m_Camera.nearClipPlane = -1.0f;
		m_Camera.farClipPlane = 1.0f;
		
		// UITexture
		go = new GameObject("ParticleTexture", new System.Type[] { typeof(UITexture) });
		m_UITexture = go.GetComponent<UITexture>();
		m_UITexture.transform.parent = this.transform;
		m_UITexture.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		m_UITexture.transform.localScale = Vector3.one;
		// The particle's layer is copied before the particle is switched to Default below, so the
		// UITexture stays on the layer the particle started on.
		m_UITexture.gameObject.layer = m_Particle.gameObject.layer;
		m_UITexture.depth = this.depth;

		m_Particle.gameObject.layer = LayerMask.NameToLayer("Default");

		m_Camera.enabled = false;
		m_UITexture.enabled = false;
	}
	
	/// <summary>
	/// Renderしたテクスチャを表示して再生
	/// </summary>
	public void Play()
	{
		this.Play (false);
	}
	public void Play (bool withChildren)
	{
		m_Camera.enabled = true;
		m_UITexture.enabled = true;
		
		// テクスチャ取得
		var tex = RenderTexture.GetTemporary((int)textureSize.x, (int)textureSize.y, 0, RenderTextureFormat.ARGB32);
		// Every Play rents a new texture and starts its own release coroutine, so each rented
		// texture is handed back by the coroutine that received it.
		m_Camera.targetTexture = tex;
		m_UITexture.mainTexture = tex;
		m_UITexture.width = (int)(textureSize.x);
		m_UITexture.height = (int)(textureSize.y);
		m_UITexture.Update();
		
		
		m_Particle.Play(withChildren);
		
		
		
		// 再生後テクスチャ解放
		StartCoroutine(ReleaseTexuter(tex));
	}

	IEnumerator ReleaseTexuter(RenderTexture tex)
	{
		// Polls once per frame, so the texture is released on the first frame on which isPlaying
		// reads false.
		while (m_Particle.isPlaying)
			yield return null;
		
		RenderTexture.ReleaseTemporary(tex);
		
		m_Camera.enabled = false;
		m_UITexture.enabled = false;
	}
	
	/* ここまで */
	
	void OnDrawGizmos()
	{
		// The gizmo box is textureSize scaled by the object's world scale, which matches the area
		// the UITexture covers.
		Gizmos.DrawWireCube(this.transform.position,
		                    new Vector3(textureSize.x * this.transform.lossyScale.x, textureSize.y * this.transform.lossyScale.y));
	}
}

// Part of the Unity engine stand-in: a camera's projection between world, viewport and screen; nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;

		/// <summary>
		/// A set aspect above zero wins over the pixel size; this stub has no ResetAspect, which
		/// Unity's Camera has, so only setting zero or less brings back the width-to-height ratio
		/// of the pixel rectangle.
		/// </summary>
		private float m_Aspect = -1f;
		private bool m_CustomProjection;
		private Matrix4x4 m_Projection;

		/// <summary>
		/// Unity's Camera exposes pixelRect publicly for reading and writing; in this stub it is
		/// private and always derived from rect and the screen or target texture size.
		/// </summary>
		private Rect pixelRect
		{
			get
			{
				float width = targetTexture != null ? targetTexture.width : Screen.width;
				float height = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * width, rect.y * height, rect.width * width, rect.height * height);
			}
		}

		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				Rect pixels = pixelRect;
				return pixels.height > 0f ? pixels.width / pixels.height : 1f;
			}
			set => m_Aspect = value;
		}

		// Camera space to clip space, as OpenGL has it (the camera looks down -z). A matrix set here
		// (an oblique one, say) stays until ResetProjectionMatrix.
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_CustomProjection) return m_Projection;
				float near = nearClipPlane, far = farClipPlane;
				var projection = new Matrix4x4();
				if (orthographic)
				{
					projection.m00 = 1f / (orthographicSize * aspect);
					projection.m11 = 1f / orthographicSize;
					projection.m22 = -2f / (far - near);
					projection.m23 = -(far + near) / (far - near);
					projection.m33 = 1f;
				}
				else
				{
					float cotangent = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
					projection.m00 = cotangent / aspect;
					projection.m11 = cotangent;
					projection.m22 = -(far + near) / (far - near);
					projection.m23 = -2f * far * near / (far - near);
					projection.m32 = -1f;
				}
				return projection;
			}
			set
			{
				m_Projection = value;
				m_CustomProjection = true;
			}
		}

		public void ResetProjectionMatrix() => m_CustomProjection = false;

		// The viewport's z is the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector4 clip = projectionMatrix * new Vector4(local.x, local.y, -local.z, 1f);
			if (Mathf.Abs(clip.w) < 1e-12f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(clip.x / clip.w * 0.5f + 0.5f, clip.y / clip.w * 0.5f + 0.5f, local.z);
		}

		// Solved for the projections cameras use (perspective, orthographic, oblique), which mix no x
		// into y and take no x or y into w.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 projection = projectionMatrix;
			float z = -position.z;
			float w = projection.m32 * z + projection.m33;
			float x = ((position.x * 2f - 1f) * w - projection.m02 * z - projection.m03) / projection.m00;
			float y = ((position.y * 2f - 1f) * w - projection.m12 * z - projection.m13) / projection.m11;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 viewport = WorldToViewportPoint(position);
			Rect pixels = pixelRect;
			return new Vector3(pixels.x + viewport.x * pixels.width, pixels.y + viewport.y * pixels.height, viewport.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewport(position));

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 viewport = ScreenToViewport(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(near, near - transform.position);
		}

		private Vector3 ScreenToViewport(Vector3 position)
		{
			Rect pixels = pixelRect;
			return new Vector3(pixels.width > 0f ? (position.x - pixels.x) / pixels.width : 0f, pixels.height > 0f ? (position.y - pixels.y) / pixels.height : 0f, position.z);
		}
	}
}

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

		private float m_Aspect = -1f;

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

		// No projection matrix is ever set, so there is nothing to put back.
		public void ResetProjectionMatrix()
		{
		}

		// Half the view's height at distance 1 (perspective) or in all (orthographic).
		private float HalfHeight(float distance) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeight(local.z);
			if (Mathf.Abs(halfHeight) < 1e-12f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (halfHeight * aspect) * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeight(position.z);
			var local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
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

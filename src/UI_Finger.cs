/*
 * Keeps a pointing finger over a target that may be drawn by another camera. Each frame, the
 * target's world position is projected to the screen through the target's camera and back into the
 * world through the finger's camera. The cameras are found automatically by layer when not
 * assigned. With m_IsAutoDestroy set, the finger removes itself once it has no target.
 */
using UnityEngine;

public class UI_Finger : MonoBehaviour
{
	[SerializeField]
	private GameObject m_FingerTweenTarget;
	[SerializeField]
	private UISprite m_SpriteFinger;
	[SerializeField]
	private BillBoard m_BillBoard;

	public bool m_IsAutoDestroy = false;
	public GameObject m_ConstTarget = null;
	public Vector3 m_ConstOffset = Vector3.zero;
	public Vector3 m_ConstPrevOffset = Vector3.zero;
	public Camera m_ConstTargetCamera = null;
	public Camera m_MyCamera = null;
	public bool setLayerToParent = true;

	public int Depth
	{
		get
		{
			return m_SpriteFinger.depth;
		}
		set
		{
			m_SpriteFinger.depth = value;
		}
	}

	private void OnEnable()
	{
	}

	// Use this for initialization
	private void Start()
	{
		if (this.setLayerToParent && this.transform.parent != null)
		{
			// Adopting the parent's layer first decides which camera the lookup below chooses as
			// m_MyCamera.
			GameObjectHelper.SetLayerRecursively(gameObject, this.transform.parent.gameObject.layer);
		}

		UpdateCconstraint();
	}

	// Update is called once per frame
	private void Update()
	{
		// オブジェクト追従
		UpdateCconstraint();
	}

	public void SetBillBoardCamera(Camera targetCamera)
	{
		if (m_BillBoard == null)
		{
			return;
		}

		m_BillBoard.m_Camera = targetCamera;
	}

	private void UpdateCconstraint()
	{
		// 親座標は自由に動かす
		m_FingerTweenTarget.transform.localPosition = m_ConstOffset;

		if (m_ConstTarget == null)
		{
			// ターゲットがとれなければ自動判定
			if (m_IsAutoDestroy == true)
			{
				Destroy(gameObject);
			}
			return;
		}
		// カメラが未取得
		if (m_ConstTargetCamera == null || m_MyCamera == null)
		{
			// 総当たりでカメラ取得
			Camera[] cameras = FindObjectsOfType<Camera>();
			if (cameras != null && cameras.Length > 0)
			{
				foreach (Camera camera in cameras)
				{
					// targetがカメラになるものでみず
					if (m_ConstTargetCamera == null && ((camera.cullingMask & (1 << m_ConstTarget.gameObject.layer)) != 0))
					{
						m_ConstTargetCamera = camera;
					}

					if (m_MyCamera == null && ((camera.cullingMask & (1 << gameObject.layer)) != 0))
					{
						m_MyCamera = camera;
					}
				}
			}
		}

		if (m_ConstTargetCamera == null || m_MyCamera == null)
		{
			return;
		}

		// The screen position carries the target camera's depth, so the finger lands at that
		// distance in front of m_MyCamera.
		Vector3 screenPos = m_ConstTargetCamera.WorldToScreenPoint(m_ConstTarget.transform.position);
		transform.position = m_MyCamera.ScreenToWorldPoint(screenPos);
	}
}

using UnityEngine;

/// <summary>
/// 仮想スティック
/// Where the finger goes down the move circle appears; StickDirection is the finger's offset from
/// that point, in screen pixels, while it stays down, and zero otherwise. Screens and states hide
/// or show the stick with SetVirtualStickDisp.
/// </summary>
public class VirtualStick : MonoBehaviour
{
	// 移動円とスティック
	[SerializeField]
	private GameObject m_MoveCircle;
	[SerializeField]
	private GameObject m_Stick;
	// 最大に押し込んだときの距離(ピクセル)
	[SerializeField]
	private float m_MaxDistance = 100f;

	public PowerController powerController;

	private bool m_IsDisp = true;
	private bool m_IsTouching;
	private Vector2 m_TouchStartPos;
	private Vector2 m_StickDirection;

	public Vector2 StickDirection { get { return m_StickDirection; } set { m_StickDirection = value; } }

	public bool IsDispVirtualStick { get { return m_IsDisp; } }

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			m_IsTouching = true;
			m_TouchStartPos = Input.mousePosition;
			m_StickDirection = Vector2.zero;
			m_MoveCircle.transform.position = Singleton<UIManager>.I.UICamera.camera.ScreenToWorldPoint(Input.mousePosition);
		}
		else if (m_IsTouching && Input.GetMouseButton(0))
		{
			m_StickDirection = (Vector2)Input.mousePosition - m_TouchStartPos;
		}
		else if (m_IsTouching)
		{
			m_IsTouching = false;
			m_StickDirection = Vector2.zero;
		}

		bool isShow = m_IsDisp && m_IsTouching;
		m_MoveCircle.SetActive(isShow);
		if (isShow)
		{
			Vector2 offset = Vector2.ClampMagnitude(m_StickDirection, m_MaxDistance);
			m_Stick.transform.localPosition = new Vector3(offset.x, offset.y, 0f);
		}
	}

	/// <summary>
	/// 表示の切り替え
	/// </summary>
	public void SetVirtualStickDisp(bool isDisp)
	{
		m_IsDisp = isDisp;
	}

	/// <summary>
	/// 移動円を消す. The touch in progress no longer moves anything.
	/// </summary>
	public void HideMoveCircleForced()
	{
		m_IsTouching = false;
		m_StickDirection = Vector2.zero;
		m_MoveCircle.SetActive(false);
	}

	/// <summary>
	/// 指を離したとき
	/// </summary>
	public void OnTouchUpArrowAction()
	{
		m_StickDirection = Vector2.zero;
		if (powerController != null)
		{
			powerController.EndController(false);
		}
	}

	/// <summary>
	/// 押し込み量をパワー表示へ
	/// </summary>
	public void UpdatePowerStick()
	{
		if (powerController != null)
		{
			powerController.UpdateController(m_StickDirection.magnitude / m_MaxDistance);
		}
	}
}

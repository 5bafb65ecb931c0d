/*
 * Singleton that owns the NGUI root, three interface cameras, the HP bar container and the effect
 * roots. Awake creates the shared common UI under the system GUI camera, records the HP bar panel
 * size, and places an empty BossHpBar node. Screen sizes and conversions are in UI units, with the
 * height fixed by UIRoot.manualHeight. A button-state cache supports pointer screens. The calls
 * run in order: CacheButtonsEnable, then DisableButtonsExceptTarget, then RestoreButtonsEnable.
 */
using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// UIManager.
/// </summary>
public class UIManager : Singleton<UIManager>
{
	//---------------------------
	private UIRoot m_UIRoot;
	public UIRoot UIRoot{
		get{
			// The UIRoot is looked up on first use and kept, taking the first one found among the
			// children.
			if( m_UIRoot == null ){
				m_UIRoot = GetComponentInChildren<UIRoot>();
			}
			return m_UIRoot;
		}
	}
	
	//---------------------------
	[SerializeField]
	private UICamera m_UICamera;
	[SerializeField]
	private UICamera m_SystemGUICamera;
	[SerializeField]
	private UICamera m_OverlaySystemGUICamera;
	[SerializeField]
	private GameObject uiHpBars;
	[SerializeField]
	private UIPanel uiHpBarsPanel;
	[SerializeField]
	private GameObject uiEnvironmentScreenEffect;
	[SerializeField]
	private GameObject uiScreenEffect;
	[SerializeField]
	private GameObject uiLogoRoot;

	public UI_Common CommonUI{ get; private set; }

	public UICamera UICamera { get { return m_UICamera; } }
	public GameObject UIParent{ get { return m_UICamera.gameObject; } }
	/// <summary>
	/// ローディング、ダイアログ以外のシステムGUI用のカメラ
	/// </summary>
	public UICamera SystemGUICamera { get { return m_SystemGUICamera; } }
	/// <summary>
	/// ローディング、ダイアログ以外のシステムGUI用の親ノード
	/// </summary>
	public GameObject SystemGUIParent{ get { return m_SystemGUICamera.gameObject; } }
	/// <summary>
	/// GLが使われる可能性があるGUI用のカメラ
	/// ※あまり数を増やさないこと
	/// </summary>
	public UICamera OverlaySystemGUICamera { get { return m_OverlaySystemGUICamera; } }
	public GameObject OverlaySystemGUIParent{ get { return m_OverlaySystemGUICamera.gameObject; } }

	// HP bars container.
	public GameObject UIHpBars { get { return uiHpBars; } }
	public UIPanel UIHpBarsPanel { get { return uiHpBarsPanel; } }
	public float HPBarsPanelWidth { get; private set; }
	public float HPBarsPanelHeight { get; private set; }

	public GameObject UIEnvironmentScreenEffect{ get { return uiEnvironmentScreenEffect; } }
	public GameObject UIScreenEffect{ get { return uiScreenEffect; } }
	public GameObject UILogoRoot { get { return uiLogoRoot; } }
	
	//---------------------------
	public GameObject BossHpBar;

	//---------------------------
	#region MonoBehaviour members
	protected override void Awake() { 
		base.Awake();

		GameObject obj = Instantiate( Resources.Load("UI/Prefabs/UI_Common") ) as GameObject;
		obj.transform.parent = SystemGUIParent.transform;
		obj.transform.localScale = Vector3.one;
		CommonUI = obj.GetComponent<UI_Common>();
		CommonUI.Open (null);

		// The serialized panel reference is replaced by the panel on uiHpBars, and the stored
		// width and height come from that panel.
		uiHpBarsPanel = uiHpBars.GetComponent<UIPanel> ();
		HPBarsPanelWidth = uiHpBarsPanel.width;
		HPBarsPanelHeight = uiHpBarsPanel.height;

		////////////////////////////////////////
		//////ボスゲージ－用のオブジェクト作成//////
		////////////////////////////////////////
		BossHpBar = new GameObject ("BossHpBar");
		// The node is placed at half the UI height above the camera's center. For example,
		// manualHeight 640 gives y 320.
		BossHpBar.transform.parent = UICamera.transform;
		BossHpBar.transform.localScale = new Vector3 (1, 1, 1);
		//バーの位置
		BossHpBar.transform.localPosition = new Vector3 (0, UIManager.I.ScreenHeight / 2.0f, 0);
	}
	#endregion

	//------------------------
	public int ScreenWidth {
		get {
			// The height stays fixed and the width follows the screen's aspect ratio. For example,
			// a 1920x1080 screen with manualHeight 640 gives 1920*640/1080 = 1137.7, truncated to
			// 1137.
			return (int)(Screen.width * ((float)ScreenHeight / (float)Screen.height));
		}
	}
	public int ScreenHeight {
		get {
			return UIRoot.manualHeight;
		}
	}

	/// <summary>
	/// Converts a pixel position into UI units measured from the screen center. For example,
	/// (1440,270) on 1920x1080 with manualHeight 640 becomes (0.75,0.25), then (0.25,-0.25), then
	/// (284.25,-160).
	/// </summary>
	public Vector2 ScreenToUIPos( Vector2 spos ) {
		spos.x = spos.x / Screen.width;
		spos.y = spos.y / Screen.height;
		spos.x = spos.x - 0.5f;
		spos.y = spos.y - 0.5f;
		spos.x = spos.x * ScreenWidth;
		spos.y = spos.y * ScreenHeight;
		return spos;
	}

	//-------------------------
	public int CullingMask {
		get {
			// Only the main and system cameras are merged; the overlay camera's mask is not
			// included.
			int mask = 0;
			mask |= UICamera.camera.cullingMask;
			mask |= SystemGUICamera.camera.cullingMask;
			return mask;
		}
	}

	//-------------------------
	private bool m_Disabling = false;
	protected Dictionary<UIButton, bool> m_ButtonsEnableCache = new Dictionary<UIButton, bool>();
	/// <summary>
	/// Buttons under the target are enabled even if they were disabled before. Every other button
	/// under this manager is disabled. The flag makes later cache calls keep the states from before
	/// this call.
	/// </summary>
	public void DisableButtonsExceptTarget( GameObject target ) {
		m_Disabling = true;

		// The target's buttons are only used for matching, so buttons under a target outside this
		// hierarchy are not changed.
		List<UIButton> targetButtons = new List<UIButton>( target.GetComponentsInChildrenRecursively<UIButton>() );
		UIButton[] buttons = Singleton<UIManager>.I.GetComponentsInChildrenRecursively<UIButton>();
		foreach ( UIButton button in buttons ) {
			bool enable = targetButtons.Contains( button );
			button.isEnabled = enable;
		}
	}
	/// <summary>
	/// 現在の各ボタンの状態を保存します
	/// </summary>
	public void CacheButtonsEnable() {
		// While buttons are forced off, caching is skipped so the stored states are not
		// overwritten by the disabled ones.
		if ( m_Disabling ) {
			return;
		}
		UIButton[] buttons = base.gameObject.GetComponentsInChildrenRecursively<UIButton>();
		foreach ( UIButton button in buttons ) {
			m_ButtonsEnableCache[button] = button.isEnabled;
		}
	}
	/// <summary>
	/// 状態を、最後に CacheButtonsEnable で保存したものに戻します
	/// </summary>
	public void RestoreButtonsEnable() {
		// Buttons missing from the cache, such as ones created after caching, keep their current
		// state. Clearing the cache makes a second restore do nothing.
		m_Disabling = false;
		UIButton[] buttons = base.gameObject.GetComponentsInChildrenRecursively<UIButton>();
		foreach ( UIButton button in buttons ) {
			if ( !m_ButtonsEnableCache.ContainsKey(button) ) {
				continue;
			}
			button.isEnabled = m_ButtonsEnableCache[button];
		}
		m_ButtonsEnableCache.Clear();
	}
}

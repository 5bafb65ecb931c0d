/*
 * A slide-out emotion picker. Clicking the menu button slides this object along local x with
 * iTween, out to endX or back to basePosition.x, while the button turns 180 degrees. isMoving
 * blocks further clicks until the tween's oncomplete callback records the new open state. Clicking
 * an emotion button passes its type to EmotionCallBack and may close the menu. SetupPosition
 * mirrors the layout for the left or right side and sets the endX and basePosition the slides use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Refer;

public class UI_EmotionMenu : MonoBehaviour
{
	[HideInInspector]
	public UI_InGame inGameUI;

	[SerializeField] protected GameObject menuButton;
	[SerializeField] protected GameObject menuIcon;
	[SerializeField] protected GameObject bg;
	[SerializeField] protected List<GameObject> buttons;

	// 表情ボタンコールバックイベント
	public Action<EmotionType> EmotionCallBack;

	protected Vector3 basePosition;
	protected int endX = 640;

	private bool isOpen;
	private bool isMoving;
	
	// 自動で閉じるか(オープン後)
	public bool isAutoClose = true;

	static readonly string ITOpenEmotion  = "OpenEmotion";
	static readonly string ITCloseEmotion = "CloseEmotion";

	[SerializeField] protected exSprite menuButtonSprite;
	[SerializeField] protected exSpriteBorder bgSpriteBorder;
	[SerializeField] private BoxCollider bgCollider;

	/// <summary>
	/// True when an ex2D button sprite is assigned. Mirroring then goes through sprite and border
	/// scale instead of transform scale, which Awake resets to one.
	/// </summary>
	private bool useEx2d = false;

	public Action m_OnPreOpen;
	public Action m_OnPostClose;

	void Awake()
	{
		if(menuButtonSprite != null)
		{
			useEx2d = true;

			bg.transform.localScale = Vector3.one;
			menuButton.transform.localScale = Vector3.one;
		}
	}

	// Use this for initialization
	void Start () {
		basePosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		// Holds menuIcon at identity world rotation each frame, undoing any rotation it inherits
		// from its parents.
		if(menuIcon != null)
			menuIcon.transform.rotation = Quaternion.identity;
	}

	void OnClickMenuButton() {

		// Clicks during a slide are ignored; isMoving clears only in OnCompleteOpen or
		// OnCompleteClose.
		if(isMoving) return;

		if(isOpen)
			Close();
		else
			Open();
	}
	

	void Open()
	{
		if(m_OnPreOpen != null)
		{
			m_OnPreOpen();
		}

		// Stopping first drops any running slide so two MoveTo tweens don't fight over the
		// position. The tween name lets OnClickEmotion tell the open slide from the close slide.
		iTween.Stop(this.gameObject);
		iTween.MoveTo(this.gameObject, iTween.Hash("name", ITOpenEmotion, "x", endX, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteOpen"));
		// The button turns only from exactly 0, so a button already at 180 stays put.
		if (this.menuButton.transform.eulerAngles.z == 0) {
			iTween.RotateAdd(this.menuButton.gameObject, iTween.Hash(new object[] {
				"z", -180f, 
				"islocal", true, 
				"time", 0.25f, 
				"easetype", iTween.EaseType.easeOutQuad
			}));
		}

		isMoving = true;
	}

	public void Close()
	{
		iTween.Stop(this.gameObject);
		iTween.MoveTo(this.gameObject, iTween.Hash("name", ITCloseEmotion, "x", this.basePosition.x, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteClose"));
		if (this.menuButton.transform.eulerAngles.z != 0) {
			// Snaps to exactly 180 first, so adding -180 ends at 0 even if an earlier turn stopped
			// partway.
			menuButton.transform.localRotation = Quaternion.Euler (0, 0, 180);
			iTween.RotateAdd(this.menuButton.gameObject, iTween.Hash(new object[] {
				"z", -180f, 
				"islocal", true, 
				"time", 0.25f, 
				"easetype", iTween.EaseType.easeOutQuad
			}));
		}

		isMoving = true;
	}

	void OnCompleteOpen()
	{
		isOpen = true;
		isMoving = false;
		// Stopping the button's tween and snapping to 180 fixes its final angle even if the 0.25 s
		// turn has not exactly finished.
		iTween.Stop(menuButton.gameObject);
		menuButton.transform.localRotation = Quaternion.Euler(0, 0, 180);
	}

	void OnCompleteClose()
	{
		isOpen = false;
		isMoving = false;
		iTween.Stop(menuButton.gameObject);
		menuButton.transform.localRotation = Quaternion.identity;

		// m_OnPostClose runs only once the close slide completes, not when Close is called.
		if(m_OnPostClose != null)
		{
			m_OnPostClose();
		}
	}

	void OnClickEmotion(GameObject clickedButton) {

		UI_EmotionButton emotionButton = clickedButton.GetComponent<UI_EmotionButton>();
		if (EmotionCallBack != null) {
			EmotionCallBack (emotionButton.emotionType);
		}

		iTween tween = this.gameObject.GetComponent<iTween> ();
		if(isAutoClose)
		{
			// With isAutoClose, the menu closes only when no iTween is on this object or the open
			// slide is running, so a click during a close slide does not restart it.
			if (tween == null || (tween.isRunning == true && tween._name == ITOpenEmotion)) {
				Close ();
			}
		}
	}

	/// <summary>
	/// 左右に表示を切り替える
	/// </summary>
	public void SetupPosition(bool isLeft)
	{
		if(isLeft)
		{
			// On the left, the background and button are mirrored one way and endX is positive.
			// The collider centre is forced negative here and positive on the right, so it follows
			// the mirrored background.
			basePosition = new Vector3(28,227,-20);
			this.transform.localPosition = this.basePosition;

			if( useEx2d ) 
			{
				bgSpriteBorder.scale = Vector2.one;
				bgCollider.center = new Vector3( -Mathf.Abs(bgCollider.center.x), bgCollider.center.y, bgCollider.center.z);
			}
			else
			{
				bg.transform.localScale  = Vector3.one;
			}

			endX = 425;

			menuButton.transform.localPosition = new Vector3(27.5f,0,-1f);
			if( useEx2d ) 
			{
				menuButtonSprite.scale = new Vector2(-1,1);
				menuIcon.transform.localPosition = new Vector3(-Mathf.Abs(menuIcon.transform.localPosition.x), menuIcon.transform.localPosition.y, menuIcon.transform.localPosition.z);
			}
			else
			{
				menuButton.transform.localScale  = new Vector3(-1,1,1);
			}

			menuButton.transform.localRotation= Quaternion.Euler(0,0,0);

			// Two columns of three buttons, so buttons must hold at least six entries.
			buttons[0].transform.localPosition = new Vector3(-324.76f,  147,-1);
			buttons[1].transform.localPosition = new Vector3(-324.76f,    5,-1);
			buttons[2].transform.localPosition = new Vector3(-324.76f, -140,-1);

			buttons[3].transform.localPosition = new Vector3(-129.4f,   147,-1);
			buttons[4].transform.localPosition = new Vector3(-129.4f,     5,-1);
			buttons[5].transform.localPosition = new Vector3(-129.4f,  -140,-1);
		}
		else
		{
			basePosition = new Vector3(-13,227,-20);
			this.transform.localPosition = this.basePosition;

			if( useEx2d )
			{
				bgSpriteBorder.scale = new Vector2(-1,1);
				bgCollider.center = new Vector3( Mathf.Abs(bgCollider.center.x), bgCollider.center.y, bgCollider.center.z);
			}
			else
			{
				bg.transform.localScale  = new Vector3(-1,1,1);
			}

			endX = -425;

			menuButton.transform.localPosition = new Vector3(-27.5f,0,-1f);
			if( useEx2d ) 
			{
				menuButtonSprite.scale = Vector2.one;
				menuIcon.transform.localPosition = new Vector3(Mathf.Abs(menuIcon.transform.localPosition.x), menuIcon.transform.localPosition.y, menuIcon.transform.localPosition.z);
			}
			else
			{
				menuButton.transform.localScale  = Vector3.one;
			}

			menuButton.transform.localRotation= Quaternion.Euler(0,0,0);

			buttons[0].transform.localPosition = new Vector3(125.3852f,  147, -1);
			buttons[1].transform.localPosition = new Vector3(125.3852f,    5, -1);
			buttons[2].transform.localPosition = new Vector3(125.3852f, -140, -1);

			buttons[3].transform.localPosition = new Vector3(329.4995f,  147, -1);
			buttons[4].transform.localPosition = new Vector3(329.4995f,    5, -1);
			buttons[5].transform.localPosition = new Vector3(329.4995f, -140, -1);
		}

		
		// Resets the menu to closed and not moving; running tweens are not stopped here.
		this.isOpen = false;
		this.isMoving = false;
	}
}

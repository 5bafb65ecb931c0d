/*
 * Runs an event message dialog with three interchangeable backgrounds, chosen by windowType, and a
 * body colour tied to that choice. Open applies the content and plays the open tween. A button
 * press records the result and plays the close tween, and OnCloseComplete hides the dialog and
 * hands the result to the stored callback. If Open is called while the dialog is shown, the
 * current dialog closes with No and the new content waits until that close completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_DialogEvent : MonoBehaviour
{
    [SerializeField]
    private GameObject m_AnchorObject = null;
    [SerializeField]
    private UISprite m_SpriteBG = null;
    [SerializeField]
    private UISprite m_SpriteBG2 = null;
    [SerializeField]
    private UISprite m_SpriteBG3 = null;
    [SerializeField]
    private UISprite m_SpriteTitleBG = null;
    [SerializeField]
    private UILabel m_LabelBody = null;
    [SerializeField]
    private UILabel m_LabelTitle = null;
    [SerializeField]
    private UIButton m_ButtonOK = null;
    [SerializeField]
    private UIButton m_ButtonYes = null;
    [SerializeField]
    private UIButton m_ButtonNo = null;
    private UITweener m_TweenOpen;
    private UITweener m_TweenClose;
    public System.Action<Dialog.Result> m_CompleteHandle;
    private Dialog.Result m_Result;
    private EventDelegate onCompleteOpen;
	/// <summary>
	/// Default body colour; dividing each channel by 255 gives about (0.47, 0.32, 0.23), fully
	/// opaque.
	/// </summary>
	static private readonly Color DEFAULT_FONT_COLOR = new Color( 120.0f / 255.0f,			//!< R
																82.0f / 255.0f,			//!< G
																58.0f / 255.0f, 1.0f );	//!< B, A

	/// <summary>
	/// Body colour used only with windowType 2: 137/255 ≈ 0.54 red, full green, no blue.
	/// </summary>
	static private readonly Color	DUG2_FONT_COLOR = new Color(  137.0f / 255.0f,			//!< R
																255.0f / 255.0f,		//!< G
																0f, 1.0f );				//!< B, A

    public UILabel LabelBody { get { return m_LabelBody; } }
    public UITweener TweenClose { get { return m_TweenClose; } }
    void Awake()
    {
        // Needs at least two UITweener components on the anchor: the first opens the dialog and
        // the second closes it.
        var tweens = m_AnchorObject.gameObject.GetComponents<UITweener>();
        m_TweenOpen = tweens[0];
        m_TweenClose = tweens[1];
        // Bound by method name, so renaming RefleshDrawCalls breaks the refresh after the open
        // tween.
        onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
    }

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public bool IsEnable()
    {
        return gameObject.activeInHierarchy;
    }

	/// <summary>
	/// windowType picks the background: 1 shows the second, 2 the third with the alternate text
	/// colour, and 0 or any other value shows the first.
	/// </summary>
	public void Open(Dialog.Type type, string body, Action<Dialog.Result> onComplete = null, int windowType = 0)
    {
        System.Action<Dialog.Result> open = ((ret) =>
        {
            m_CompleteHandle = onComplete;
            m_LabelBody.text = body;
			// The colour is reset on every open so the windowType 2 colour does not carry into a
			// later dialog of another type.
			m_LabelBody.color = DEFAULT_FONT_COLOR;
			m_SpriteTitleBG.gameObject.SetActive(false);
            gameObject.SetActive(true);
			switch ( windowType ){
			case 0: {
					m_SpriteBG.gameObject.SetActive(true);
					m_SpriteBG2.gameObject.SetActive(false);
					m_SpriteBG3.gameObject.SetActive(false);
					break;
				}
			case 1: {
					m_SpriteBG.gameObject.SetActive(false);
					m_SpriteBG2.gameObject.SetActive(true);
					m_SpriteBG3.gameObject.SetActive(false);
					break;
				}
			case 2: {
					m_SpriteBG.gameObject.SetActive(false);
					m_SpriteBG2.gameObject.SetActive(false);
					m_SpriteBG3.gameObject.SetActive(true);
					m_LabelBody.color = DUG2_FONT_COLOR;
					break;
				}
			default: {
					m_SpriteBG.gameObject.SetActive(true);
					m_SpriteBG2.gameObject.SetActive(false);
					m_SpriteBG3.gameObject.SetActive(false);
					break;
				}
			}
            // The buttons are re-enabled because Close leaves them disabled.
            m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = true;
            m_ButtonYes.isEnabled = m_ButtonYes.collider.enabled = true;
            m_ButtonNo.isEnabled = m_ButtonNo.collider.enabled = true;
            // Any type other than YesNo shows only the OK button.
            switch (type)
            {
                case Dialog.Type.YesNo:
                    m_ButtonOK.gameObject.SetActive(false);
                    m_ButtonYes.gameObject.SetActive(true);
                    m_ButtonNo.gameObject.SetActive(true);
                    break;
                case Dialog.Type.OK:
                default:
                    m_ButtonOK.gameObject.SetActive(true);
                    m_ButtonYes.gameObject.SetActive(false);
                    m_ButtonNo.gameObject.SetActive(false);
                    break;
            }
            m_TweenOpen.enabled = true;
            m_TweenOpen.ResetToBeginning();
            m_TweenOpen.PlayForward();
            // This check stops repeated opens from registering the refresh handler more than once.
            if (m_TweenOpen.onFinished.Contains(onCompleteOpen) == false)
            {
                m_TweenOpen.onFinished.Add(onCompleteOpen);
            }
        });
        if (IsEnable())
        {
            // Closing with No reports No to the pending callback. The open delegate is appended to
            // that multicast delegate, so it runs after the callback when the close completes and
            // then installs the new onComplete.
            Close(Dialog.Result.No);
            iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog"); 
            m_CompleteHandle += open;
        }
        else
        {
            open(Dialog.Result.None);
        }
    }
    void RefleshDrawCalls()
    {
        List<UIPanel> panels = new List<UIPanel>();

        // Collects each distinct panel that draws a child widget, then forces each panel to
        // rebuild.
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
        {
            if (widget.drawCall == null) continue;

            if (!panels.Contains(widget.drawCall.panel))
            {
                panels.Add(widget.drawCall.panel);
            }
        }

        foreach (UIPanel panel in panels)
        {
            panel.Update();
            panel.SetDirty();
            panel.Refresh();
        }
    }
    public void OnOpenComplete()
    {
    }

    public void Close(Dialog.Result result)
    {
        m_Result = result;
        // Disabling the buttons and their colliders stops a second press from overwriting the
        // result while the close tween plays.
        m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = false;
        m_ButtonYes.isEnabled = m_ButtonYes.collider.enabled = false;
        m_ButtonNo.isEnabled = m_ButtonNo.collider.enabled = false;
        m_TweenClose.enabled = true;
        m_TweenClose.ResetToBeginning();
        m_TweenClose.PlayForward();
    }

    public void OnCloseComplete()
    {
        gameObject.SetActive(false);
        if (m_CompleteHandle != null)
        {
            // The handle is cleared before it is invoked, so a queued open can set the new
            // callback without having it wiped.
            var tmp = m_CompleteHandle;
            m_CompleteHandle = null;
            tmp(m_Result);
        }
    }

    public void OnButton(GameObject buttonObj)
    {
        // Buttons are matched by GameObject name, so a renamed button stops working. OK and Yes
        // both give Yes, and unknown names are ignored.
        switch (buttonObj.name)
        {
            case "Button OK":
                {
                    Close(Dialog.Result.Yes);
                    break;
                }
            case "Button Yes":
                {
                    Close(Dialog.Result.Yes);
                    break;
                }
            case "Button No":
                {
                    Close(Dialog.Result.No);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
}

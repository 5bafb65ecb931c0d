/*
 * Drives a modal message dialog. Open sets the body text and the OK or Yes/No buttons and plays an
 * open tween. A button press calls Close, which locks the buttons and plays a close tween, and
 * OnCloseComplete hides the dialog and passes the stored result to the caller's callback. The
 * pending callback and result wait in m_CompleteHandle and m_Result between those calls. If Open
 * is called while the dialog is shown, the current dialog closes with No, and the new content
 * appears after that close completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_Dialog : MonoBehaviour
{
    [SerializeField]
    private GameObject m_AnchorObject = null;
    [SerializeField]
    private UISprite m_SpriteBG = null;
    [SerializeField]
    private UISprite m_SpriteTitleBG = null;
    [SerializeField]
    private UILabel m_LabelBody = null;
    [SerializeField]
    private UILabel m_LabelBodyEnc = null;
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
    public UILabel LabelBody { get { return m_LabelBody; } }
    public UILabel LabelBodyEnc { get { return m_LabelBodyEnc; } }
    public UITweener TweenClose { get { return m_TweenClose; } }
    void Awake()
    {
        // Needs at least two UITweener components on the anchor: the first is used for opening and
        // the second for closing.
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

    public void Open(Dialog.Type type, string body, Action<Dialog.Result> onComplete = null, bool isEncoding = false)
    {
        System.Action<Dialog.Result> open = ((ret) =>
        {
            m_CompleteHandle = onComplete;
            if (isEncoding == false)
            {
                // 平文のまま
                m_LabelBody.text = body;
                m_LabelBodyEnc.text = string.Empty;
            }
            else
            {
                // ユーザ入力の可能性がある文字列は暗号化して表示
                m_LabelBody.text = string.Empty;
                m_LabelBodyEnc.text = body;
                // The plain label gets one padding line per body line; for example, "a\nb" splits
                // into 2 parts and yields " \n \n".
                var lineCount = m_LabelBodyEnc.text.Split("\n"[0]).Length;
                for (int i = 0; i < lineCount; i++)
                {
                    m_LabelBody.text += " \n";
                }
            }
            m_LabelBody.enabled = !isEncoding;
            m_LabelBodyEnc.enabled = isEncoding;
            m_SpriteTitleBG.gameObject.SetActive(false);
            gameObject.SetActive(true);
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
            // the same multicast delegate, so when the close completes it runs after that callback
            // and installs the new onComplete.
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
        // Buttons and their colliders are disabled so no further press can change the result
        // during the close tween.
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
            // The handle is cleared before it is invoked, so a callback, including a queued open,
            // can set a new handle without having it wiped.
            var tmp = m_CompleteHandle;
            m_CompleteHandle = null;
            tmp(m_Result);
        }
    }

    public void OnButton(GameObject buttonObj)
    {
        // Buttons are matched by GameObject name, so renaming one in the scene stops it working.
        // OK and Yes both give Yes, and unknown names are ignored.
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

/*
 * A popup whose anchor carries two UITweener components. Awake takes the first as the open tween
 * and the second as the close tween, shrinks the anchor to zero scale and hides the dialog. Open
 * sets the text, shows the dialog and plays the open tween from its start. Close calls
 * m_CompleteHandle before playing the close tween, and OnCloseComplete hides the object again.
 */
using System;
using UnityEngine;

public class UI_TutorialDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject m_AnchorObject;

	[SerializeField]
	public UILabel m_LabelBody;

	private UITweener m_TweenOpen;

	private UITweener m_TweenClose;

	public Action m_CompleteHandle;

	public static string ImageMovement = "TexturesDL/Tips/img_hint033.png";

	public static string ImageAttack = "TexturesDL/Tips/img_hint030.png";

	public static string ImageDodge = "TexturesDL/Tips/img_hint035.png";

	public static string ImageSpecial = "TexturesDL/Tips/img_hint032.png";

	public UITweener TweenClose
	{
		get
		{
			return this.m_TweenClose;
		}
	}

	private void Awake()
	{
		UITweener[] components = this.m_AnchorObject.gameObject.GetComponents<UITweener>();
		// Depends on the component order on the anchor: index 0 opens and index 1 closes, so at
		// least two tweeners are needed.
		this.m_TweenOpen = components[0];
		this.m_TweenClose = components[1];
		this.m_AnchorObject.gameObject.transform.localScale = Vector3.zero;
		base.gameObject.SetActive(false);
	}

	public void Open(string text)
	{
		this.m_LabelBody.text = text;
		base.gameObject.SetActive(true);
		this.m_TweenOpen.enabled = true;
		// Resetting first makes every Open replay from the start, not from where the last tween
		// ended.
		this.m_TweenOpen.ResetToBeginning();
		this.m_TweenOpen.PlayForward();
	}

	public void OnOpenComplete()
	{
	}

	public void Close()
	{
		if (this.m_CompleteHandle != null)
		{
			this.m_CompleteHandle();
		}
		this.m_TweenClose.enabled = true;
		this.m_TweenClose.ResetToBeginning();
		this.m_TweenClose.PlayForward();
	}

	public void OnCloseComplete()
	{
		base.gameObject.SetActive(false);
	}
}

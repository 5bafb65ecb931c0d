/*
 * A picker for the invite channel. Open stores the callback and shows the panel. Each button hides
 * the panel first and then reports its choice, with cancel reporting None.
 */
using UnityEngine;

public class UI_PortalInviteMenu : MonoBehaviour
{
	public enum InviteType
	{
		None,
		Twitter,
		Line,
		Mail,
	}
	
	#region SerializeField
	[SerializeField]
	private UILabel titleLabel;
	#endregion SerializeField
	
	/// <summary>
	/// Each Open replaces this callback. It is null-checked, so after Open(null) the buttons only
	/// close the panel.
	/// </summary>
	private System.Action<InviteType> callbackDelegater;
	
	public void Open(System.Action<InviteType> onComplete)
	{
		callbackDelegater = onComplete;
		
		gameObject.SetActive(true);
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}
	
	private void OnDestroy()
	{
		Close();
	}
	
	private void OnButtonCancel()
	{
		// Closing before the callback lets the callback call Open again and leave the panel
		// visible.
		Close();
		
		if (null != callbackDelegater)
		{
			callbackDelegater(InviteType.None);
		}
	}

	private void OnButtonTwitter()
	{
		Close();
		
		if (null != callbackDelegater)
		{
			callbackDelegater(InviteType.Twitter);
		}
	}

	private void OnButtonLine()
	{
		Close();

		if (null != callbackDelegater)
		{
			callbackDelegater(InviteType.Line);
		}
	}


	private void OnButtonMail()
	{
		Close();
		
		if (null != callbackDelegater)
		{
			callbackDelegater(InviteType.Mail);
		}
	}
}

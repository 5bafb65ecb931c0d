/*
 * Drives one row of a list of codes of either type: an invite code or a transfer code. Setup fills
 * the title and expiry labels, clears the input, and stores the id, type and send callback. A
 * click reaches OnButton, which matches the clicked object's name and passes the stored id, the
 * current input text and the type to the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

/// <summary>
/// UI serial code list item.
/// </summary>
public class UI_SerialCodeListItem : MonoBehaviour
{
    #region SerializeField
    [SerializeField]
    UILabel m_TitleLabel;

    [SerializeField]
    UILabel m_DateLabel;

    [SerializeField]
    UIInput m_SerialInput;

    [SerializeField]
    UIButton m_SendButton;

    [SerializeField]
    int m_height;
    #endregion

    #region
    int m_id;

    SerialType m_type;
    #endregion

	#region member Callback

	/// <summary>
	/// ボタンクリック時に発生するイベント.
	/// </summary>
	private System.Action<int, string, SerialType> 	m_callbackSend;

	#endregion

	#region enum
	public enum SerialType {
		Invite,		//招待コード.
		Serial,		//引き継ぎコード.
	}
	#endregion

    #region Properties
    public int Height 
    { 
        get { return m_height; }
    }
    #endregion

    #region Button Label
    /// <summary>
    /// Maps button object names to switch cases; a clicked object whose name is not listed here is
    /// ignored.
    /// </summary>
    private static readonly Dictionary<string, int> s_button2Index = new Dictionary<string, int>()
    {
        {"Button (Send) Serial",    0 },
    };
    #endregion

	#region public method
	public void Setup( int id, string title, string date, SerialType type, System.Action<int, string, SerialType> onSend )
    {
        m_id = id;

		this.m_TitleLabel.text = title;

		//期限切れ720日以上は表示しないように
		if(!string.IsNullOrEmpty(date))
		{
			// The date must match this exact pattern, or ParseExact throws a FormatException.
			DateTime dt = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			// The span is expiry minus the current local time, and Days truncates it, so a date
			// already past gives zero or a negative count and is still shown.
			TimeSpan ts = new TimeSpan(dt.Ticks - DateTime.Now.Ticks);
			int remainDay = ts.Days;
			// 30 * 24 is 720 days. The test is strictly greater, so 721 days left hides the date,
			// while exactly 720 still shows it.
			if(remainDay > 30 * 24)
				date = string.Empty;
		}

		if(string.IsNullOrEmpty(date))
		{
			this.m_DateLabel.text =  string.Empty;
		}
		else
		{
			// The date is inserted, exactly as received, into the localized limit-time message
			// used as a format string.
			this.m_DateLabel.text =  string.Format(  Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_SERIAL_LIMITTIME ),
		                           	                    date );
		}

        // The input is cleared so a reused row never sends text left from an earlier setup.
        this.m_SerialInput.value = string.Empty;

        m_type = type;

		m_callbackSend = onSend;
    }
	#endregion
    
	#region UIEvent

	/// <summary>
	/// ボタンクリック時のイベント.
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	private void OnButton( GameObject buttonObj )
    {
        string buttonName = buttonObj.name;
        if (s_button2Index.ContainsKey(buttonName))
        {
            switch (s_button2Index[buttonName])
            {
                case 0: // Button (Send) Serial
                    {
						if(m_callbackSend != null){
							m_callbackSend( m_id, m_SerialInput.value, m_type );
						}
                    }
                    break;
            }
        }
    }
	#endregion
}

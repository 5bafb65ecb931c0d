/*
 * Fills one chat bubble from a ChatInfo: the date, level, message and name labels. It then grows
 * the background sprite by the message label's height so the bubble fits the text. A Talking value
 * of 1 moves the parts to a second fixed layout; any other value keeps the prefab layout. The list
 * reads ChatBgSprite after SetUp to space its items.
 */
using Chat;

public class UI_MessageListItem : UnityEngine.MonoBehaviour 
{
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject		m_Card;
	[UnityEngine.SerializeField]
	private UITexture					m_LeaderCard;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject		m_ChatBg;
	[UnityEngine.SerializeField]
	private UISprite					m_ChatBgSprite;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject		m_Date;
	[UnityEngine.SerializeField]
	private UILabel						m_TextDate;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject		m_Level;
	[UnityEngine.SerializeField]
	private UILabel						m_TextLevel;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject		m_Message;
	[UnityEngine.SerializeField]
	private UILabel						m_TextMessage;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject		m_UserName;
	[UnityEngine.SerializeField]
	private UILabel						m_TextName;

	/// <summary>
	/// The list reads this after SetUp, so its height already includes the message text.
	/// </summary>
	public UISprite ChatBgSprite
	{ 
		get
		{
            return this.m_ChatBgSprite; 
		}
	}

	public UI_MessageListItem()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetUp(Chat.ChatInfo info)
	{
		this.m_TextDate.text = info.Date.ToString();
		// A level of 5 reads "5.Lv".
		this.m_TextLevel.text = info.Level.ToString() + ".Lv";
		this.m_TextMessage.text = info.Message;
		this.m_TextName.text = info.Name;
		// Runs after the message text is set, because the label height depends on that text.
		this.SetUpSpriteLength();
		int talking = info.Talking;
		if (talking != 0)
		{
			if (talking == 1)
			{
				this.SetUpPosition();
			}
		}
	}

	private void SetUpPosition()
	{
        this.m_Card.transform.localPosition = new UnityEngine.Vector3(230f, 118f);
        this.m_ChatBg.transform.localPosition = new UnityEngine.Vector3(-66f, 180f);
        this.m_Date.transform.localPosition = new UnityEngine.Vector3(34f, 136f);
        this.m_Level.transform.localPosition = new UnityEngine.Vector3(-110f, 136f);
        this.m_Message.transform.localPosition = new UnityEngine.Vector3(-272f, 86f);
        this.m_UserName.transform.localPosition = new UnityEngine.Vector3(-272f, 136f);
	}

	private void SetUpSpriteLength()
	{
		// Adds to the current height rather than setting it, so each SetUp call on the same item
		// grows the background again.
		int height = this.m_TextMessage.height;
		this.m_ChatBgSprite.height = this.m_ChatBgSprite.height + height;
	}
}

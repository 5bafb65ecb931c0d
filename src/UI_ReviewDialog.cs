/*
 * Popup driven by two tweens on its anchor object: it stays hidden until Open, shows its OK button
 * only after OnOpenComplete, and destroys itself in OnCloseComplete after the close tween; both
 * buttons close it.
 */
using UnityEngine;

public class UI_ReviewDialog : MonoBehaviour {

	[SerializeField] private GameObject m_AnchorObject;
	[SerializeField] private UISprite m_SpriteBG;
	[SerializeField] private UILabel m_LabelBody;
	[SerializeField] private UIButton m_ButtonOK;

	private UITweener m_TweenOpen;
	private UITweener m_TweenClose;

	public UITweener TweenClose {
		get { return m_TweenClose; }
	}

	void Awake() {
		UITweener[] tweens = m_AnchorObject.gameObject.GetComponents<UITweener>();
		// Relies on component order: the first UITweener is used to open and the second to close,
		// so the anchor needs at least two.
		m_TweenOpen = tweens[ 0 ];
		m_TweenClose = tweens[ 1 ];

		this.gameObject.SetActive( false );
	}

	public void Open() {
		this.gameObject.SetActive( true );
		// Hidden so OK cannot be pressed until OnOpenComplete shows it again.
		m_ButtonOK.gameObject.SetActive( false );

		m_TweenOpen.enabled = true;
		m_TweenOpen.ResetToBeginning();
		m_TweenOpen.PlayForward();
	}

	public void OnOpenComplete() {
		m_ButtonOK.gameObject.SetActive( true );
	}

	public void Close() {
		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	public void OnCloseComplete() {
		Destroy( this.gameObject );
	}

	public void OnButton( GameObject buttonObj ) {
		switch( buttonObj.name ) {
			case "Button OK":
				//マーケットに移動
				Native.launchMyselfMarket();
				Close();
				break;
			case "Button Back":
				Close();
				break;
		}
	}
}

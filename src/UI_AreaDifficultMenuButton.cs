/*
 * Draws one difficulty menu entry in one of four states through SetState; each sprite reference is
 * null-checked, so an unassigned one is skipped.
 */
using UnityEngine;

public class UI_AreaDifficultMenuButton : MonoBehaviour
{
	[SerializeField]
	private UISprite		m_SpriteBase;
	[SerializeField]
	private UISprite		m_SpriteFrame;
	[SerializeField]
	private UISprite		m_SpriteCaption;
	[SerializeField]
	private UISprite		m_SpriteLock;

	[SerializeField]
	private UIButton	m_Button;

	public enum State
	{
		NONE,
		LOCK,
		DEFAULT,
		SELECTED,
	}

	/// <summary>
	/// The lock sprite shows only for LOCK, base and caption darken to 0.4 gray only for SELECTED
	/// and are white otherwise, and the button object is hidden only for NONE.
	/// </summary>
	public void SetState( State state )
	{
		Color colorDefault = Color.white;
		Color colorSelected = new Color( 0.4f, 0.4f, 0.4f );

		if( m_SpriteLock != null )
		{
			m_SpriteLock.gameObject.SetActive( state == State.LOCK );	
		}

		if( m_SpriteBase != null )
		{
			switch( state )
			{
			default:
				m_SpriteBase.color = colorDefault;
				break;
			case State.SELECTED:
				m_SpriteBase.color = colorSelected;
				break;
			}
		}

		if( m_SpriteCaption != null )
		{
			switch( state )
			{
			default:
				m_SpriteCaption.color = colorDefault;
				break;
			case State.SELECTED:
				m_SpriteCaption.color = colorSelected;
				break;
			}
		}

		if( m_Button != null )
		{
			m_Button.gameObject.SetActive( state != State.NONE );
		}
	}
}

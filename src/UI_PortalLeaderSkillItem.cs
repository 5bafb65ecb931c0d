/*
 * Fills the skill name and description labels from the unit's card, skipping a null unit or a
 * missing label. SetShow hides or shows the panel by moving its background sprite rather than by
 * deactivating anything.
 */
using UnityEngine;

public class UI_PortalLeaderSkillItem : MonoBehaviour
{
	#region serialize members
	[SerializeField]
	private UISprite m_SpriteBG;

	[SerializeField]
	private UILabel m_LabelSkillName;

	[SerializeField]
	private UILabel m_LabelSkillDesc;
	#endregion serialize members

	public UI_PortalLeaderSkillItem ()
	{
	
	}
	
	public void Setup(UnitModel.Param unit)
	{
		if (unit == null)
		{
			return;
		}

		if (m_LabelSkillName != null)
		{
			m_LabelSkillName.text = unit.Card.LeaderSkillName;
		}

		if (m_LabelSkillDesc != null)
		{
			m_LabelSkillDesc.text = unit.Card.LeaderSkillDescription;
		}
	}

	public void SetShow(bool isShow)
	{
		if (m_SpriteBG != null)
		{
			if (isShow)
			{
				m_SpriteBG.transform.localPosition = Vector3.zero;
			}
			else
			{
				// Hiding moves the background 2000 units left; showing puts it back at the local
				// origin.
				m_SpriteBG.transform.localPosition = new Vector3(-2000,0,0);
			}
		}
	}
}

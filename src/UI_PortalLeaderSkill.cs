/*
 * Puts the leader's skill into the first of its serialized item slots, and shows or hides every
 * slot together. A missing slot list makes both methods return at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_PortalLeaderSkill : MonoBehaviour
{
	#region serialize members
	[SerializeField]
	private List<UI_PortalLeaderSkillItem> m_LeaderSkills;
	#endregion serialize members
	
	public UI_PortalLeaderSkill ()
	{
	
	}

	public void Open(UnitModel.Param leader)
	{
		if (m_LeaderSkills == null)
		{
			return;
		}

		if (m_LeaderSkills.Count > 0)
		{
			// Only the first slot is activated and filled; any others keep their current state.
			UI_PortalLeaderSkillItem itemObj = m_LeaderSkills[0];
			itemObj.gameObject.SetActive(true);
			itemObj.Setup(leader);
		}
	}

	public void SetShow(bool isShow)
	{
		if (m_LeaderSkills == null)
		{
			return;
		}

		m_LeaderSkills.ForEach(x => x.SetShow(isShow));
	}
}

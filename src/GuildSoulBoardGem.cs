/*
 * The gem model of one node on the guild's skill board. It is lit once the skill is learned, dim
 * while it can be learned and dark while its prerequisite is not learned; a learned gem glows with
 * the board's pulse.
 */
using UnityEngine;

public class GuildSoulBoardGem : MonoBehaviour {
	private GuildSkillTreeListModel.Skill m_Skill;
	private GuildSkillTreeListModel.Skill m_PrevSkill;
	private UI_GuildSkillTree m_Tree;
	private float m_Palse;

	public void Setup(GuildSkillTreeListModel.Skill skill, UI_GuildSkillTree tree) {
		m_Skill = skill;
		m_Tree = tree;
	}

	public void SetPrev(GuildSkillTreeListModel.Skill prevSkill) {
		m_PrevSkill = prevSkill;
	}

	public void SetPalse(float palse) {
		m_Palse = palse;
	}

	void Update () {
		if (m_Skill == null || renderer == null) {
			return;
		}
		float bright;
		if (m_Skill.IsLearned()) {
			bright = 0.5f + Mathf.Clamp01(1f - m_Palse) * 0.5f;
		} else if (m_PrevSkill == null || m_PrevSkill.IsLearned()) {
			bright = 0.4f;
		} else {
			bright = 0.2f;
		}
		renderer.material.color = new Color(bright, bright, bright, 1f);
	}
}

/*
 * A limit-break gem on the unit's soul board (also the start gem in its centre). The tree sets
 * isValid: a valid gem is lit, an invalid one dimmed.
 */
using UnityEngine;

public class LimitBreakGem : MonoBehaviour {
	public bool isValid;

	private UI_UnitEnhanceTree m_Tree;

	public void init(UI_UnitEnhanceTree tree) {
		m_Tree = tree;
	}

	void Update () {
		if (renderer == null) {
			return;
		}
		float bright = isValid ? 1f : 0.3f;
		renderer.material.color = new Color(bright, bright, bright, 1f);
	}
}

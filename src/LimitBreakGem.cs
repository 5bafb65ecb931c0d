/*
 * A limit-break gem on the unit's soul board (also the start gem in its centre). The tree sets
 * its state through ChangeState: a valid gem is lit, an invalid one dimmed. The start gem, which
 * the tree hands itself, opens the tree's next node to learn when tapped.
 */
using UnityEngine;

public class LimitBreakGem : MonoBehaviour {
	public bool isValid;

	private UI_UnitEnhanceTree m_Tree;

	public void init(UI_UnitEnhanceTree tree) {
		m_Tree = tree;
	}

	public void ChangeState(bool isValid) {
		this.isValid = isValid;
	}

	void OnClick() {
		m_Tree.AutoLevelUp();
	}

	void Update () {
		if (renderer == null) {
			return;
		}
		float bright = isValid ? 1f : 0.3f;
		renderer.material.color = new Color(bright, bright, bright, 1f);
	}
}

/*
 * Shows one skill node on the unit's soul board. Setup picks a gem model from the skill's type and
 * effectType and instantiates it once under the node, and shows the lock icon while the skill is
 * locked. SetPrevItem links the prerequisite node, whose learnStatus colours the connecting line;
 * the tree's pulse value sets the gem's glow. Taps are forwarded through m_OnClick.
 */
using UnityEngine;
using System;

public class UI_UnitEnhanceTreeItem : MonoBehaviour {
	[SerializeField] UISprite m_LockIcon;
	[SerializeField] public UISimpleLine m_SimpleLine;

	[HideInInspector] public UI_UnitEnhanceTreeItemLabel m_Label;
	[HideInInspector] public GameObject m_Gem;

	[HideInInspector] public Camera parentCamera;

	public Action<UI_UnitEnhanceTreeItem> m_OnClick;
	[HideInInspector] public SkillTreeListModel.Skill m_Skill;
	[HideInInspector] public UI_UnitEnhanceTreeItem m_PrevItem;
	[HideInInspector] public UI_UnitEnhanceTree m_ParentTree;

	// type: 1 能力値, 2 状態異常耐性, 3 コンボ, 4 パッシブスキル, 5 アクションスキル, 6 リーダースキル
	private string[] gemNames = new string[]{
		string.Empty,		// None = 0
		string.Empty,		// Parameter = 1
		"gem",				// StatusBlock = 2
		"ComboGem_v2",		// Combo = 3
		"SkillGem_v2",		// PassiveSkill = 4
		"SkillGem_v2",		// ActionSkill = 5
		"SkillGem_v2",		// LeaderSkill = 6
	};

	private string[] parameterGemNames = new string[]{		// type : Parameter
		string.Empty,
		"AtkGem_v2",		// ATK = 1
		"HitGem_v2",		// HIT = 2
		"AgiGem_v2",		// AGI = 3
		"SPGem_v2",			// MDF = 4
		"HPGem_v2",			// MHP = 5
		"DefGem_v2",		// DEF = 6
	};

	private float palseBlight;

	public void Setup(SkillTreeListModel.Skill skill, Camera cam){
		m_Skill = skill;
		parentCamera = cam;

		string gemName = string.Empty;
		if (skill.type == 1) {
			if (skill.effectType < parameterGemNames.Length) {
				gemName = parameterGemNames[skill.effectType];
			}
		} else if (skill.type < gemNames.Length) {
			gemName = gemNames[skill.type];
		}

		// The gem is made only once; Setup again only rebinds the skill.
		if (this.m_Gem == null && !string.IsNullOrEmpty(gemName)) {
			m_Gem = (GameObject)GameObject.Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath(gemName)));
			m_Gem.transform.parent = this.transform;
			m_Gem.transform.localPosition = Vector3.zero;
			m_Gem.transform.localRotation = Quaternion.Euler(0, 90, 270);
			m_Gem.transform.localScale = Vector3.one;
		}
		UpdateView();
	}

	public void UpdateView () {
		m_LockIcon.gameObject.SetActive(m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Lock);
	}

	public void SetPrevItem(UI_UnitEnhanceTreeItem prevItem) {
		m_PrevItem = prevItem;
		SetPrevPoint(prevItem.transform);
		UpdateView();
	}

	public void SetPrevPoint(Transform point) {
		m_SimpleLine.m_PointEnd = point;
	}

	/// <summary>
	/// The line is grey while the prerequisite is not learned, white while this node is not yet
	/// learned, and green once it is; a learned gem glows with the tree's pulse.
	/// </summary>
	void Update() {
		bool prevAvailable = m_PrevItem == null ? m_Skill.prevNo == 0 : m_PrevItem.m_Skill.IsLearned();
		bool learned = m_Skill.IsLearned();
		if (!prevAvailable) {
			m_SimpleLine.m_UITexture.color = new Color(0.5f, 0.5f, 0.5f, 0.8f);
		} else if (!learned) {
			m_SimpleLine.m_UITexture.color = new Color(1f, 1f, 1f, 0.8f);
		} else {
			m_SimpleLine.m_UITexture.color = new Color(0f, 0.75f, 0f, 1f);
		}
		if (m_Gem != null && m_Gem.renderer != null) {
			float bright = learned ? 0.5f + palseBlight : 0.25f;
			m_Gem.renderer.material.color = new Color(bright, bright, bright, 1f);
		}
	}

	void OnCompleteAppear(){
		// Runs after the appear tween; grows the line from the 0 the tree set to 1.
		iTween.ScaleTo(m_SimpleLine.gameObject, iTween.Hash("y", 1f, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteLineAppear", "oncompletetarget", this.gameObject));
	}

	void OnCompleteLineAppear(){
		m_SimpleLine.transform.localScale = Vector3.one;
	}

	void OnButton(GameObject buttonObj) {
		if (m_OnClick != null) {
			m_OnClick(this);
		}
	}

	public UI_UnitEnhanceTreeMenu.MenuType GetMenuType(){
		switch (m_Skill.type) {
		case 1:
		case 3:
			return UI_UnitEnhanceTreeMenu.MenuType.Parameter;
		case 2:
			return UI_UnitEnhanceTreeMenu.MenuType.StatusBlock;
		case 4:
		case 5:
		case 6:
			return UI_UnitEnhanceTreeMenu.MenuType.Skill;
		default:
			return UI_UnitEnhanceTreeMenu.MenuType.Unknown;
		}
	}

	/// <summary>
	/// The glow follows the gap between the node's distance from the board centre and the tree's
	/// pulse radius, in units of 512.
	/// </summary>
	public void SetDistancePalse(float rate){
		Vector3 pos = this.transform.localPosition;
		float distance = Mathf.Sqrt(pos.x * pos.x + pos.y * pos.y);
		float palse = Mathf.Abs(distance - rate) / 512;
		this.palseBlight = Mathf.Clamp01(1f - palse) * 0.5f;
	}
}

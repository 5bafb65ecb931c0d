/*
 * Shows one skill node on the board. Setup picks a gem model from the skill's type and effectType,
 * instantiates it once under the node, and shows the lock icon for learnStatus 0. SetPrevItem
 * links a prerequisite node, whose learnStatus sets the colour of the connecting line and the glow
 * each frame, while the tree's pulse value sets the glow brightness. Taps are forwarded through
 * m_OnClick, which the tree fills in.
 */
using UnityEngine;
using System;

public class UI_GuildSkillTreeItem : MonoBehaviour {
	[SerializeField] UIWidget m_SpriteIcon;
	[SerializeField] UISprite m_LockIcon;
	[SerializeField] public UISimpleLine m_SimpleLine;

	public UI_GuildSkillTreeItemLabel m_Label;
	[HideInInspector] public GuildSoulBoardGem m_Gem;
	[HideInInspector] public GameObject m_GemStone;

	[HideInInspector] public Camera parentCamera;

	public Action<UI_GuildSkillTreeItem> m_OnClick;
	[HideInInspector] public GuildSkillTreeListModel.Skill m_Skill;
	[HideInInspector] public UI_GuildSkillTreeItem m_PrevItem;
	[HideInInspector] public UI_GuildSkillTree m_ParentTree;

	private string[] gemNames = new string[]{
		string.Empty,																									// None = 0,
		string.Empty,																									// Stat = 1,
		"SkillGem_v2",																									// QuestBonus = 2
	};
	
	private string[] parameterGemNames = new string[]{															// TreeType : Stat
		string.Empty,
		"AtkGem_v2",																									// ATK = 1,
		"HitGem_v2",																									// HIT = 2,
		"AgiGem_v2",																									// AGI = 3,
		"SPGem_v2",																										// MDF = 4,
		"HPGem_v2",																										// MHP = 5,
		"DefGem_v2",																									// DEF = 6
	};

	public GameObject openLight;
	private float palseBlight;



	public void Setup(GuildSkillTreeListModel.Skill skill, Camera cam){
		m_Skill = skill;
		parentCamera = cam;
		string gemName = string.Empty;

		// Type 0 gets no gem name; type 1 indexes parameterGemNames by effectType, and any other
		// type indexes gemNames by type.
		if (skill.type != 0) {
			if (skill.type == 1) {
				gemName = parameterGemNames[skill.effectType];
			} else {
				gemName = gemNames[skill.type];
			}
		}
		
		// The gem is created only once, so running Setup again from SetUpTreeItems only rebinds
		// the skill.
		if (this.m_Gem == null &&  !string.IsNullOrEmpty(gemName)) {
			var obj = (GameObject)GameObject.Instantiate(Singleton<ResourceManager>.I.Load( AssetModel.SoulBoard.GetAssetPath(gemName) ) );
			this.m_Gem = obj.AddComponent<GuildSoulBoardGem>();
			m_Gem.transform.parent = this.transform;
			m_Gem.transform.localPosition = Vector3.zero;
			m_Gem.transform.localRotation = Quaternion.Euler(0, 90, 270);
			m_Gem.transform.localScale = Vector3.one;
		}

		if (m_Gem != null) {
			m_Gem.Setup (m_Skill, m_ParentTree);
		}
		UpdateView();
	}
	
	public void UpdateView () {
		bool locked = m_Skill.learnStatus == 0;
		m_LockIcon.gameObject.SetActive(locked);
	}

	public void SetPrevItem(UI_GuildSkillTreeItem prevItem) {
		m_PrevItem = prevItem;
		SetPrevPoint(prevItem.transform);
		if (m_Gem != null) {
			m_Gem.SetPrev (m_PrevItem.m_Skill);
		}
		UpdateView ();
	}

	public void SetPrevPoint(Transform point) {
		m_SimpleLine.m_PointEnd = point;
	}

	/// <summary>
	/// The line is grey when the prerequisite is not at learnStatus 2, white when it is and this
	/// node's status is 0 or 1, and green with the glow on otherwise. Without a prerequisite item,
	/// only prevNo 0 counts as available.
	/// </summary>
	void Update() {
		bool prevAvailable = false;
		if (m_PrevItem != null) {
			prevAvailable = m_PrevItem.m_Skill.learnStatus == 2;
		} else if(m_Skill.prevNo == 0) {
			prevAvailable = true;
		}
		if (prevAvailable) {
			if (m_Skill.learnStatus == 0 || m_Skill.learnStatus == 1) {
				m_SimpleLine.m_UITexture.color = new Color (1f, 1f, 1f, 0.8f);
				openLight.gameObject.SetActive (false);
			} else {
				m_SimpleLine.m_UITexture.color = new Color (0f, 0.75f, 0f, 1f);
				openLight.gameObject.SetActive (true);
				openLight.renderer.material.SetColor ("_TintColor", new Color (0.5f, 0.5f, 0.5f, palseBlight));
			}
		} else {
			m_SimpleLine.m_UITexture.color = new Color (0.5f, 0.5f, 0.5f, 0.8f);
			openLight.gameObject.SetActive (false);
		}

	}

	void OnCompleteAppear(){
		// Runs on the item after its appear tween and grows the line's y scale from the 0 that the
		// tree set to 1 over 0.5s.
		iTween.ScaleTo (m_SimpleLine.gameObject, iTween.Hash ("y", 1f, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteLineAppear", "oncompletetarget", this.gameObject));
	}

	void OnCompleteLineAppear(){
		m_SimpleLine.transform.localScale = Vector3.one;
	}

	void OnButton(GameObject buttonObj) {
		if (m_OnClick != null) {
			m_OnClick(this);
		}
	}

	public UI_GuildSkillTreeMenu.MenuType GetMenuType(){
		var result = UI_GuildSkillTreeMenu.MenuType.Unknown;

		switch( (Refer.GuildTreeType)m_Skill.type ){
		case Refer.GuildTreeType.StatusUp:	
			result = UI_GuildSkillTreeMenu.MenuType.Parameter; 
			break;
		case Refer.GuildTreeType.QuestBonus:	
			result = UI_GuildSkillTreeMenu.MenuType.Skill; 
			break;
		default: 
			break;
		}
		return result;

	}

	protected void OnDestroy(){
		// Destroy on m_Gem removes the GuildSoulBoardGem component; the gem's GameObject is a
		// child of this node and goes with it.
		if (m_Gem != null) {
			GameObject.Destroy(m_Gem);
			m_Gem = null;
		}
	}
	
	/// <summary>
	/// distance is the node's x-z distance from its parent's origin, and palse is its gap from rate
	/// in units of 512. For example, a node at (300,0,400) is 500 away, so with rate 2048 palse is
	/// about 3.02 and the glow alpha about 0.60.
	/// </summary>
	public void SetDistancePalse(float rate){
		Vector3 pos = this.transform.localPosition;
		float distance = Mathf.Sqrt (pos.x * this.transform.localPosition.x + this.transform.localPosition.z * this.transform.localPosition.z);
		float palse = Mathf.Abs(distance - rate) / 512;
		this.palseBlight = palse * 0.2f;

		this.m_Gem.SetPalse (palse);
	}
}

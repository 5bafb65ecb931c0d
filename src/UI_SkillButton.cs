/*
 * Shows one action-skill button. Awake caches the button's exSprite. Setup looks up the skill's
 * category and updates the icon and the state overlays for low SP and for a banned skill. Each
 * value is compared with the one cached from the previous call, and only changes are applied.
 */
using UnityEngine;
using System;

[Serializable]
public class UI_SkillButton : MonoBehaviour
{
	private UIButton button;
	private exSprite sprite;
	[SerializeField]
	private GameObject notEnoughSpIcon;
	public GameObject NotEnoughSpIcon
	{
		get { return notEnoughSpIcon; }
	}
	[SerializeField]
	private GameObject notAvailableSkill;
	public GameObject NotAvailableSkill
	{
		get { return notAvailableSkill; }
	}
	[SerializeField]
	private GameObject skillInvalidBan;
	public GameObject SkillInvalidBan
	{
		get { return skillInvalidBan; }
	}
	/// <summary>
	/// The cached values start at NonAlert, -1, true and false. A first Setup that matches them
	/// leaves the icon or overlay as the prefab has it.
	/// </summary>
	private bool m_isBanned = false;
	
	private Refer.ActionSkillCategory m_Category = Refer.ActionSkillCategory.NonAlert;
	private int m_SlotNo = -1;
	private bool m_hasSp = true;

	void Awake()
	{
		button = this.GetComponent<UIButton>();
		sprite = this.GetComponent<exSprite>();
	}
	
	/// <summary>
	/// Passing true shows the notAvailableSkill object.
	/// </summary>
	public void SetUnlockSkill(bool isUnlock)
	{
		notAvailableSkill.SetActive(isUnlock);
	}

	public void Setup(int skId,int slotNo,bool hasSp,bool isBanned)
	{
		// Datas is indexed directly by skId, so the id must exist in the table.
		Refer.ActionSkillCategory tvCategory = ActionSkillTable.Datas[skId].category;

		if( tvCategory != m_Category )
		{
			SetupSkillCategoryIcon( tvCategory );
			m_Category = tvCategory;
		}

		if( slotNo != m_SlotNo )
		{
			m_SlotNo = slotNo;
		}

		// The low-SP overlay is shown when hasSp is false.
		if( hasSp != m_hasSp )
		{
			notEnoughSpIcon.SetActive( hasSp == false );
			m_hasSp = hasSp;
		}
		if( isBanned != m_isBanned )
		{
			skillInvalidBan.SetActive( isBanned );
			m_isBanned = isBanned;
		}
	}

	/// <summary>
	/// Maps a category to an atlas sprite name; any category not listed leaves the name empty.
	/// </summary>
	private void SetupSkillCategoryIcon( Refer.ActionSkillCategory category )
	{
		string spriteName = string.Empty;
		switch( category )
		{
			case Refer.ActionSkillCategory.NearAttack:  spriteName = "btn_skill_nearattack";  break;
			case Refer.ActionSkillCategory.FarAttack:   spriteName = "btn_skill_farattack";   break;
			case Refer.ActionSkillCategory.Reinforcement: spriteName = "btn_skill_reinforcement"; break;
			case Refer.ActionSkillCategory.Heal:        spriteName = "btn_skill_heal";break;
			case Refer.ActionSkillCategory.OperationAttack:  spriteName = "btn_skill_operation"; break;
		}
		

		// The sprite is reassigned only when the atlas index actually differs from the current
		// one.
		int idx = this.sprite.atlas.GetIndexByName(spriteName);
		if (this.sprite.index != idx)
		{
			this.sprite.SetSprite(this.sprite.atlas, idx, false);
		}
	}
}

/*
 * Fills a gacha weapon preview window from one WeaponAd record. Setup writes the maximum stats
 * into four labels and the skill names into a list of labels, then spaces that list vertically. It
 * also writes an element effect line and a status effect line, each of which falls back to a
 * "none" message.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_GachaWeaponParameterWindow : MonoBehaviour {

	[SerializeField] UILabel atk;
	[SerializeField] UILabel def;
	[SerializeField] UILabel hit;
	[SerializeField] UILabel agi;

	[SerializeField] List<UILabel> m_LabelsWeaponSkill;
	[SerializeField] UILabel effect1Sprite;
	[SerializeField] UILabel effect1;
	[SerializeField] UILabel effect1None;
	[SerializeField] UILabel effect2Sprite;
	[SerializeField] UILabel effect2;
	[SerializeField] UILabel effect2None;

	public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon) {
		if (atk != null) {
			atk.text = weapon.maxAtk.ToString();
		}
		if (def != null) {
			def.text = weapon.maxDef.ToString();
		}
		if (hit != null) {
			hit.text = weapon.maxHit.ToString();
		}
		if (agi != null) {
			agi.text = weapon.maxAgi.ToString();
		}

		// 技
		if (m_LabelsWeaponSkill != null && m_LabelsWeaponSkill.Count > 0) {
			int skillCount = weapon.SkillCount;
			// With no skills every label is cleared and only the first shows the no-skill message,
			// so exactly one label counts as filled in the spacing below.
			if (skillCount == 0) {
				// なし.
				m_LabelsWeaponSkill.ForEach(x => x.text = string.Empty);
				m_LabelsWeaponSkill[0].text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
			
			} else {
				foreach (var t in m_LabelsWeaponSkill.Select((v, i) => new { v, i })) {
					int i = t.i;
					UILabel v = t.v;
					// Only indexes 0 to 3 have names to copy; a label past index 3 that is still
					// below skillCount keeps whatever text it had.
					if (i < skillCount) {
						switch (i) {
						case 0:
							v.text = weapon.wsName1;
							break;
						case 1:
							v.text = weapon.wsName2;
							break;
						case 2:
							v.text = weapon.wsName3;
							break;
						case 3:
							v.text = weapon.wsName4;
							break;
						}
					} else {
						v.text = string.Empty;
					}
				}
			}

			// Spreads the labels over a 30-unit band with gap = (30 -
			// height*filledCount)/(filledCount+1), truncated to int. With height 10 and two filled
			// labels the gap is 10/3 = 3, so labels sit at y -3, -16, -29 and so on. Empty labels
			// are stepped over too, the divisor is never zero, and zero filled labels give a gap
			// of 30.
			float labelHeight = 30.0f;
			float fontSize = m_LabelsWeaponSkill[0].height;
			int validCnt = m_LabelsWeaponSkill.Count(label => !string.IsNullOrEmpty(label.text));
			int posY = (int)((labelHeight - fontSize*(float)validCnt) / (float)(validCnt + 1));
			int tmpPosY = posY;
			foreach(var label in m_LabelsWeaponSkill) {
				label.transform.localPosition = Vector3.down * (float)tmpPosY;
				tmpPosY += (int)(fontSize + posY);
			}
		}
		// 攻撃効果.
		if (WeaponModel.Param.HasElementDamage(weapon.elem)) {
			// Element effect: shows the element name and the element attack value, or hides the
			// name label and shows the none message.
			effect1Sprite.gameObject.SetActive(true);
			effect1Sprite.text = WeaponModel.Param.GetElementName(weapon.elem);
			effect1.text = weapon.elemAtk.ToString();
			effect1None.text = string.Empty;
		} else {
			effect1Sprite.gameObject.SetActive(false);
			effect1None.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
			effect1.text = string.Empty;
		}
		// 追撃効果.
		if (WeaponModel.Param.HasBadStatus(weapon.stat)) {
			// Same pattern for the status effect, with its level turned into text by the weapon
			// parameter helper.
			effect2Sprite.gameObject.SetActive(true);
			effect2Sprite.text = WeaponModel.Param.GetBadStatusName(weapon.stat);
			effect2.text = WeaponModel.Param.GetBadStatusLvText(weapon.statLv);
			effect2None.text = string.Empty;
		} else {
			effect2Sprite.gameObject.SetActive(false);
			effect2None.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ADDEFFECT_NONE);
			effect2.text = string.Empty;
		}
	}
	
	void Start() {
	
	}

	void Update() {
	
	}
}

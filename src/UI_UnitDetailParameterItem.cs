/*
 * Shows one stat row split into base, weapon, town, skill and total columns. Base and total print
 * as plain numbers, while weapon, town and skill go through GetParam with an explicit sign. The
 * skill and total labels share one sign-based color, and SetTotalValue reads the skill value
 * cached by SetSkillValue, so SetSkillValue must be called first. Every label is optional and
 * skipped when unassigned.
 */
using UnityEngine;

public class UI_UnitDetailParameterItem : MonoBehaviour {

	public UILabel baseValue;
	public UILabel weaponValue;
	public UILabel townValue;
	public UILabel skillValue;
	public UILabel totalValue;

	public Color SkillBoostColor = new Color(0, 0.18039216f, 1);
	public Color SkillBoostMinusColor = new Color(1, 0.18039216f, 0);
	public Color DefaultColor = new Color(0.47058824f, 0.06666667f, 0.06666667f);

	private int m_nSkillValue;

	private string GetParam( int val ) {
		string str = string.Empty;
		// Zero counts as positive: 0 gives "+0", 12 gives "+12" and -5 gives "-5".
		str += val < 0 ? "-" : "+";
		str += Mathf.Abs( val ).ToString();
		return str;
	}

	Color GetColor( int val ) {
		if(val > 0) {
			return SkillBoostColor;
		} else if (val < 0 ) {
			return SkillBoostMinusColor;
		} else {
			return DefaultColor;
		}
	}

	public void SetBaseValue( int val ) {
		if(baseValue != null) {
			baseValue.text = val.ToString();
		}
	}

	public void SetWeaponValue( int val ) {
		if(weaponValue != null) {
			weaponValue.text = GetParam( val );
		}
	}

	public void SetTownValue( int val ) {
		if(townValue != null) {
			townValue.text = GetParam( val );
		}
	}

	public void SetSkillValue( int val ) {
		if(skillValue != null) {
			skillValue.text = GetParam( val );
			skillValue.color = GetColor( val );
		}
		// Stored even when skillValue is unassigned, so the total can still take the matching
		// color.
		m_nSkillValue = val;
	}

	public void SetTotalValue( int val ) {
		if(totalValue != null) {
			totalValue.text = val.ToString();
			// SkillValueと色を合わせる
			totalValue.color = GetColor( m_nSkillValue );
		}
	}

	public void InitParam() {
        if(baseValue != null) baseValue.text = string.Empty;
		if(weaponValue != null) weaponValue.text   = string.Empty;
		if(townValue != null) townValue.text     = string.Empty;
        if(skillValue != null) skillValue.text    = string.Empty;
        if(totalValue != null) totalValue.text    = string.Empty;
        m_nSkillValue      = 0;
    }
}

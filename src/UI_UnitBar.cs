/*
 * Shows one unit's bar. Open writes name, weapon and level, marks the unit as leader or member by
 * comparing its ueId with the current deck's hand leader, and replaces any previous icon with a
 * newly made UI_UnitListItem. Tutorial progress decides whether the icon opens the unit detail and
 * whether the weapon-change and soul-board buttons show. Presses are routed by button name to
 * m_OnClickWeaponChange or m_OnClickShowEnhanceTree, which receive this bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_UnitBar : MonoBehaviour
{
	[SerializeField]
	private GameObject m_ParentUnitListItem;

	[SerializeField]
	private UILabel m_NameLabel;

	[SerializeField]
	private UILabel m_WeaponLabel;

	[SerializeField]
	private UILabel m_LvLabel;

	public UILabel LvLabel
	{
		get
		{
			return this.m_LvLabel;
		}
	}

	[SerializeField]
	private GameObject m_ObjectLeaderMark;

	[SerializeField]
	private GameObject m_ObjectMemberMark;

	[SerializeField]
	public UIButton m_ButtonChangeWeapon;

	[SerializeField]
	public UIButton m_ButtonSoulBoard;

	[SerializeField]
	private UILabel m_LabelTribe;

	[SerializeField]
	private UISprite m_SpriteEvoPotential;

	public Action<UI_UnitBar> m_OnClickWeaponChange;

	public Action<UI_UnitBar> m_OnClickShowEnhanceTree;

	public UnitModel.Param m_Unit;

	private UI_UnitListItem m_UnitListItem;

	public void Open(UnitModel.Param unit)
	{
		this.m_Unit = unit;
		this.m_NameLabel.text = this.m_Unit.Name;
		this.m_WeaponLabel.text = this.m_Unit.Weapon.name;
		this.m_LvLabel.text = this.m_Unit.Level.ToString();
		// Exactly one of the two marks is active.
		bool isLeader = this.m_Unit.ueId == Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.ueId;
		this.m_ObjectLeaderMark.SetActive(isLeader);
		this.m_ObjectMemberMark.SetActive(!isLeader);
		// Destroying the previous icon lets Open run again on the same bar without stacking icons.
		if (this.m_UnitListItem != null)
		{
			UnityEngine.Object.Destroy(this.m_UnitListItem.gameObject);
			this.m_UnitListItem = null;
		}
		GameObject iconObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		iconObject.transform.parent = this.m_ParentUnitListItem.transform;
		iconObject.transform.localScale = Vector3.one;
		iconObject.transform.localPosition = Vector3.zero;
		this.m_UnitListItem = iconObject.GetComponent<UI_UnitListItem>();
		this.m_UnitListItem.Open(this.m_Unit, UI_UnitListItem.ParamShowType.None, false, false, 0);
		// Until this tutorial step is done, the icon gets no click handler.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd())
		{
			this.m_UnitListItem.m_OnClick = delegate(UI_UnitListItem item)
			{
				Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
			};
		}
		this.m_ButtonChangeWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponChange());
		this.m_ButtonSoulBoard.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnUnitEnhance());
	}

	private void SetupTribe(UnitModel.Param unit, UILabel label)
	{
		List<string> tribeNames = unit.Card.TribeNames;
		label.text = string.Empty;
		if (tribeNames.Count > 0)
		{
			// Pairs each name with its index so a newline goes between names but not before the
			// first: ["A","B"] gives "A\nB", and an empty list leaves the label empty.
			foreach (var tribe in tribeNames.Select((string v, int i) => new
			{
				v,
				i
			}))
			{
				if (tribe.i != 0)
				{
					label.text += "\n";
				}
				label.text += tribe.v;
			}
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		if (name != null)
		{
			if (name == "Button Weapon Change")
			{
				if (this.m_OnClickWeaponChange != null)
				{
					this.m_OnClickWeaponChange(this);
				}
			}
			else if (name == "Button Show Enhance Tree")
			{
				if (this.m_OnClickShowEnhanceTree != null)
				{
					// Before the soul-board tutorial ends, the unit icon's BoxCollider is switched
					// on before the callback runs.
					if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd())
					{
						this.SetUnitIconCollider(true);
					}
					this.m_OnClickShowEnhanceTree(this);
				}
			}
		}
	}

	private void SetUnitIconCollider(bool state)
	{
		// Needs the icon that Open created, and its prefab must carry a BoxCollider.
		this.m_UnitListItem.gameObject.GetComponent<BoxCollider>().enabled = state;
	}
}

/*
 * Builds and lays out a skill list panel for a weapon and, optionally, the unit's accessory. Open
 * stores the weapon, unit, accessory, close callback and no-detail flag, then Setup hides every
 * row, turns the weapon's four numbered skill fields and the accessory's three into Skill records,
 * binds them to the row items by index, and stacks the visible rows top-down so they spread over a
 * fixed height. A given unit supplies the SP reduction flag and ratio and adjusts each weapon
 * skill's SP cost. Closing only invokes the stored callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UI_WeaponSkillDetail : MonoBehaviour 
{
    [SerializeField] private UISprite m_SpriteBG;

    private WeaponModel.Param m_Weapon = null;          // 武器情報
    private AccessoryModel.Param m_Accessory = null;    // 装飾品情報
    private UnitModel.Param m_Unit = null;
    private System.Action m_OnClose = null;
    /// <summary>
    /// Plain data for one row: Type picks the row layout in UI_WeaponSkillDetailItem (1 action, 2
    /// auto, anything else none), ColorType indexes the item's auto-skill colours, and Sp is filled
    /// only for weapon skills, so accessory skills keep 0.
    /// </summary>
    public class Skill
    {
        public int Type;
        public int Id;
        public string Name;
        public string Desc;
        public  int Sp;
        public bool IsSpReduction;
        public float ReductRatio;
        public int ColorType;
    }
    /// <summary>
    /// Weapon skills in slot order; entry i is shown by m_SKillDetailItems[i].
    /// </summary>
    private List<Skill> m_Skills = new List<Skill>();
    [SerializeField] private List<UI_WeaponSkillDetailItem> m_SKillDetailItems = new List<UI_WeaponSkillDetailItem>();

    // 装飾品スキルUI用
    private List<Skill> m_AccessorySkills = new List<Skill>();                                  // 装飾品スキル
    [SerializeField] private List<UI_WeaponSkillDetailItem> m_AccessorySkillDetailItems = new List<UI_WeaponSkillDetailItem>();    // 装飾品スキルUI

    /// <summary>
    /// Passed to every row's Setup; when set, action skills use the short layout without a
    /// description.
    /// </summary>
    private bool m_ForceNoDetailFlag = false;

    //--------------------------------------------------------
    public void Open(WeaponModel.Param weapon, UnitModel.Param unit = null , bool forceNoDetail = false, System.Action onComplete = null, bool isShowAccessory = false)
    {
        m_Unit = unit;
        m_Weapon = weapon;
        // The accessory is taken from the unit only when the caller asks for it and a unit is
        // given.
        if (isShowAccessory && unit != null) 
        {
            m_Accessory = unit.Accessory;    // 装飾品を取得
        }

        m_OnClose = onComplete;
        m_ForceNoDetailFlag = forceNoDetail;
        Setup();
    }

    /// <summary>
    /// Order matters: rows are reset and hidden first so ItemHeight and activeSelf reflect only
    /// this call, the Skill lists are rebuilt before binding, and each layout pass measures the
    /// rows its binding step just activated.
    /// </summary>
    private void Setup()
    {
        ///実際のセットアップ
        InitSkillDetailItems();

        SetupSkills();
        SetupSkillDetailItems();
        SetupAccessorySkillDetailItems();
    }
    /// <summary>
    /// Does not hide this object; closing is left to the callback given to Open, and with none
    /// nothing happens.
    /// </summary>
    private void Close()
    {
        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }

    ///外から明示的に閉じる
    public void ForceClose()
    {
        Close();
    }

    /// キャラ詳細　スキルパネルの武器スキル情報処理
    private void InitSkillDetailItems()
    {
        // Setup(null) puts each row in the empty 48-high layout, and hiding it means later layout
        // passes skip rows that get no skill this time.
        foreach(UI_WeaponSkillDetailItem item in m_SKillDetailItems)
        {
            if ((item != null))
            {
                item.Setup(null);
                item.gameObject.SetActive(false);
            }
        }

        foreach (UI_WeaponSkillDetailItem item in m_AccessorySkillDetailItems)
        {
            if ((item != null))
            {
                item.Setup(null);
                item.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// 生成したSkil一覧を表示
    /// </summary>
    private void SetupSkillDetailItems()
    {
        foreach (var x in m_Skills.Select((v, i) => new { v, i }))
        {
            // Skills past the number of rows are dropped, and a null row leaves its skill unshown
            // while later skills still go to their own indices.
            if (m_SKillDetailItems.Count <= x.i)
            {
                continue;
            }
            var detailItem = m_SKillDetailItems[x.i];
            if ((detailItem == null))
            {
                continue;
            }
            detailItem.gameObject.SetActive(true);
            detailItem.Setup(x.v, m_ForceNoDetailFlag);
        }

        // Spreads the visible rows over 270 units by splitting the leftover height evenly into
        // gaps. Example: one detail row (100) and three short rows (48) use 244, so baseSpace =
        // (270 - 244) / 4 = 6 by integer division and the rows sit at 0, 106, 160 and 214 down.
        int listHeight = 270;
        int itemSpace = 0;
        int itemCount = 0;
        m_SKillDetailItems.ForEach( x => 
        {
            if ((x != null)  && x.gameObject.activeSelf ) {
                itemSpace += x.ItemHeight;
                itemCount++;
            }
        });
        int baseSpace = ((listHeight) - itemSpace) / itemCount-0;
        int pos = 0;

        /// 上詰めで再設置
        foreach (UI_WeaponSkillDetailItem detailItem in m_SKillDetailItems)
        {
            if ((detailItem != null) && (detailItem.gameObject.activeSelf))
            {
                detailItem.gameObject.transform.localPosition = Vector3.down * pos;
                pos += detailItem.ItemHeight + baseSpace;
            }
        }
    }

    /// <summary>
    /// 生成した装飾品スキル一覧を表示
    /// </summary>
    private void SetupAccessorySkillDetailItems()
    {
        if (!Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory)
        {
            return;    // 装飾品欄解放フラグが無効なら処理しない
        }

        if (m_Accessory == null)    // 装飾品がなければ処理しない
        {
            return;
        }

        // Same index pairing as the weapon rows: skill i goes to m_AccessorySkillDetailItems[i].
        for(int i = 0; i < m_AccessorySkills.Count; ++i)  // UI表示
        {
            Skill skill = m_AccessorySkills[i];
            if (m_AccessorySkillDetailItems.Count <= i)
            {
                continue;
            }
            var detailItem = m_AccessorySkillDetailItems[i];
            if ((detailItem == null))
            {
                continue;
            }
            detailItem.gameObject.SetActive(true);
            detailItem.Setup(skill, m_ForceNoDetailFlag);
        }

        // Same spreading over 180 units: three short rows use 144, giving gaps of (180 - 144) / 3
        // = 12 and positions 0, 60 and 120.
        int listHeight = 180;
        int itemSpace = 0;
        int itemCount = 0;
        // 間隔スペースの計算
        m_AccessorySkillDetailItems.ForEach( x => 
        {
            if ((x != null)  && x.gameObject.activeSelf ) {
                itemSpace += x.ItemHeight;
                itemCount++;
            }
        });
        if(itemCount <= 0)
        {
            return;
        }
        int baseSpace = (listHeight - itemSpace) / itemCount;
        int pos = 0;

        /// 上詰めで再設置
        foreach (UI_WeaponSkillDetailItem detailItem in m_AccessorySkillDetailItems)
        {
            if ((detailItem != null) && (detailItem.gameObject.activeSelf))
            {
                detailItem.gameObject.transform.localPosition = Vector3.down * pos;
                pos += detailItem.ItemHeight + baseSpace;
            }
        }
    }

    /// <summary>
    /// Rebuilds both lists from the current weapon, unit and accessory; every m_Weapon field is
    /// read without a check. Without a unit, costs are the raw wsSp values and no reduction is
    /// marked; with one, GetSPCostWithPassiveSkill supplies each cost.
    /// </summary>
    private void SetupSkills()
    {
        if (m_Skills == null)
        {
            m_Skills = new List<Skill>();
        }
        m_Skills.Clear();

        if (m_AccessorySkills == null)
        {
            m_AccessorySkills = new List<Skill>();
        }
        m_AccessorySkills.Clear();

        Skill weaponSkill1 = new Skill();
        weaponSkill1.IsSpReduction = m_Unit != null ? m_Unit.SkillIsSpCostResuction : false;
        weaponSkill1.ReductRatio = m_Unit != null ? m_Unit.SkillSpCostReductionRate : 0f;
        weaponSkill1.Type = m_Weapon.wsType1;
        weaponSkill1.Id = m_Weapon.wsId1;
        weaponSkill1.Name = m_Weapon.wsName1;
        weaponSkill1.Desc = m_Weapon.wsDesc1;
        weaponSkill1.Sp = m_Unit != null ? m_Unit.GetSPCostWithPassiveSkill(m_Weapon.wsSp1) : (m_Weapon.wsSp1);
        weaponSkill1.ColorType = m_Weapon.wsDType1;
        m_Skills.Add(weaponSkill1);

        Skill weaponSkill2 = new Skill();
        weaponSkill2.IsSpReduction = m_Unit != null ? m_Unit.SkillIsSpCostResuction : false;
        weaponSkill2.ReductRatio = m_Unit != null ? m_Unit.SkillSpCostReductionRate : 0f;
        weaponSkill2.Type = m_Weapon.wsType2;
        weaponSkill2.Id = m_Weapon.wsId2;
        weaponSkill2.Name = m_Weapon.wsName2;
        weaponSkill2.Desc = m_Weapon.wsDesc2;
        weaponSkill2.Sp = m_Unit != null ? m_Unit.GetSPCostWithPassiveSkill(m_Weapon.wsSp2) : (m_Weapon.wsSp2);
        weaponSkill2.ColorType = m_Weapon.wsDType2;
        m_Skills.Add(weaponSkill2);

        Skill weaponSkill3 = new Skill();
        weaponSkill3.IsSpReduction = m_Unit != null ? m_Unit.SkillIsSpCostResuction : false;
        weaponSkill3.ReductRatio = m_Unit != null ? m_Unit.SkillSpCostReductionRate : 0f;
        weaponSkill3.Type = m_Weapon.wsType3;
        weaponSkill3.Id = (int)m_Weapon.wsId3;
        weaponSkill3.Name = m_Weapon.wsName3;
        weaponSkill3.Desc = m_Weapon.wsDesc3;
        weaponSkill3.Sp = m_Unit != null ? m_Unit.GetSPCostWithPassiveSkill(m_Weapon.wsSp3) : (m_Weapon.wsSp3);
        weaponSkill3.ColorType = m_Weapon.wsDType3;
        m_Skills.Add(weaponSkill3);

        Skill weaponSkill4 = new Skill();
        weaponSkill4.IsSpReduction = m_Unit != null ? m_Unit.SkillIsSpCostResuction : false;
        weaponSkill4.ReductRatio = m_Unit != null ? m_Unit.SkillSpCostReductionRate : 0f;
        weaponSkill4.Type = m_Weapon.wsType4;
        weaponSkill4.Id = (int)m_Weapon.wsId4;
        weaponSkill4.Name = m_Weapon.wsName4;
        weaponSkill4.Desc = m_Weapon.wsDesc4;
        weaponSkill4.Sp = m_Unit != null ? m_Unit.GetSPCostWithPassiveSkill(m_Weapon.wsSp4) : (m_Weapon.wsSp4);
        weaponSkill4.ColorType = m_Weapon.wsDType4;
        m_Skills.Add(weaponSkill4);

        // Accessory skills are built only when the player has the accessory slot enabled and an
        // accessory is stored; otherwise m_AccessorySkills stays empty.
        if (Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory)
        {
            if (m_Accessory == null)    // 装飾品がなければ処理しない
            {
                return;
            }
            // This runs before binding, so with an accessory the first weapon row uses the action
            // layout even when that slot has no skill.
            if (m_Skills[0].Type == 0) { m_Skills[0].Type = 1; } // 武器スキルが0(スキルなし)なら、１(アクションスキル)に変更する
            Skill accessorySkill1 = new Skill();
            accessorySkill1.IsSpReduction = m_Unit != null ? m_Unit.SkillIsSpCostResuction : false;
            accessorySkill1.ReductRatio = m_Unit != null ? m_Unit.SkillSpCostReductionRate : 0f;
            accessorySkill1.Type = m_Accessory.sType1;
            accessorySkill1.Id = m_Accessory.sId1;
            accessorySkill1.Name = m_Accessory.sName1;
            accessorySkill1.Desc = m_Accessory.sDesc1;
            accessorySkill1.ColorType = m_Accessory.sDType1;
            m_AccessorySkills.Add(accessorySkill1);

            Skill accessorySkill2 = new Skill();
            accessorySkill2.IsSpReduction = m_Unit != null ? m_Unit.SkillIsSpCostResuction : false;
            accessorySkill2.ReductRatio = m_Unit != null ? m_Unit.SkillSpCostReductionRate : 0f;
            accessorySkill2.Type = m_Accessory.sType2;
            accessorySkill2.Id = m_Accessory.sId2;
            accessorySkill2.Name = m_Accessory.sName2;
            accessorySkill2.Desc = m_Accessory.sDesc2;
            accessorySkill2.ColorType = m_Accessory.sDType2;
            m_AccessorySkills.Add(accessorySkill2);

            Skill accessorySkill3 = new Skill();
            accessorySkill3.IsSpReduction = m_Unit != null ? m_Unit.SkillIsSpCostResuction : false;
            accessorySkill3.ReductRatio = m_Unit != null ? m_Unit.SkillSpCostReductionRate : 0f;
            accessorySkill3.Type = m_Accessory.sType3;
            accessorySkill3.Id = m_Accessory.sId3;
            accessorySkill3.Name = m_Accessory.sName3;
            accessorySkill3.Desc = m_Accessory.sDesc3;
            accessorySkill3.ColorType = m_Accessory.sDType3;
            m_AccessorySkills.Add(accessorySkill3);
        }
    }

	#region BUTTON
	/// <summary>
	/// Any button wired to this handler closes the panel; the button object is not inspected.
	/// </summary>
	public void OnButton(GameObject buttonObj) {
		this.Close();

	}
    #endregion

}

/*
 * Fills a deck panel from a deck and an optional helper: one pooled unit item per hand unit, one
 * helper item, and the leader and helper skill texts. Unit items are created from a prefab the
 * first time a slot needs one and are reused on later calls, so Open can be called again to
 * refresh the panel. Every item, hand or helper, gets the same click handler, which opens the unit
 * detail menu for that item's unit. Hand slots are also marked when the current quest's
 * restriction rejects their unit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_DeckListItem : MonoBehaviour
{
    /// <summary>
    /// Slot parents for hand unit items, indexed like the deck's hand units; a unit whose index has
    /// no parent gets no item.
    /// </summary>
    [SerializeField] private List<GameObject> m_HandUnitListItemParents = null;
    [SerializeField] private GameObject m_FriendUnitListItemParents = null;
    /// <summary>
    /// Restriction markers, one per hand slot, indexed the same way as the hand units.
    /// </summary>
    [SerializeField] private List<UISprite> m_HandUnitSpriteRestrictIcons = null;
    [SerializeField] private UISprite m_FriendUnitSpriteRestrictIcon = null;
    [SerializeField] private Color m_RestrictIconColor;
    [SerializeField] private UILabel m_LeaderSkillName = null;
    [SerializeField] private UILabel m_LeaderSkillDescription = null;
    [SerializeField] private UILabel m_FriendSkillName = null;
    [SerializeField] private UILabel m_FriendSkillDescription = null;
    [SerializeField] private UILabel m_FriendSkillCaution;
    [SerializeField] private GameObject m_ObjIconNoHelper = null;

    /// <summary>
    /// Pool of created hand items. Entry i always belongs to slot i, because indexes are walked in
    /// order from zero and an item is appended only when the index equals the pool size.
    /// </summary>
    private List<UI_UnitListItem> m_HandUnitListItems = new List<UI_UnitListItem>();
    /// <summary>
    /// Helper item, created on the first call that has a helper and afterwards only shown or
    /// hidden.
    /// </summary>
    private UI_UnitListItem m_FriendUnitListItems = null;

    public void Open(DeckModel.Param deck, HelperInfo helperInfo, GameObject unitDetailParent)
    {
        var select = new System.Action<UI_UnitListItem>((item) =>
        {
            Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
        });
        {
            // Pairs each hand unit with its position; for example, the third unit gets i = 2,
            // which picks its slot parent, pooled item and restriction icon.
            var indexedHandUnits = deck.HandUnits.Select((v, i) => new { v = v, i = i });
            foreach (var set in indexedHandUnits)
            {
                UI_UnitListItem item = null;
                if (set.i >= m_HandUnitListItems.Count)
                {
                    if (set.i < m_HandUnitListItemParents.Count)
                    {
                        // Setting transform.parent keeps the world transform, so scale and
                        // position are reset afterwards to put the new item at its slot origin at
                        // unit scale.
                        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
                        obj.transform.parent = m_HandUnitListItemParents[set.i].transform;
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localPosition = Vector3.zero;
                        item = obj.GetComponent<UI_UnitListItem>();
                        m_HandUnitListItems.Add(item);
                    }
                }
                else
                {
                    item = m_HandUnitListItems[set.i];
                }
                if (item != null)
                {
                    // A reused item is opened again with the new unit, which replaces what an
                    // earlier deck left in it.
                    item.Open(set.v, UI_UnitListItem.ParamShowType.None, false, false, 0);
                    item.m_OnClick = select;
                }

                bool isRestricted = false;
                // The quest is read from global state on each pass, so the markers follow
                // whichever quest is current when Open runs.
                var quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
                // Only a quest whose restriction main type is above NONE can mark units; otherwise
                // every unit shows as unrestricted.
                if (quest.restrict != null && quest.restrict.MainType > QuestRestrict.RestrictMainType.NONE)
                {
                    if (quest.restrict.IsUnitRestricted(set.v, deck))
                    {
                        isRestricted = true;
                    }
                }
                // Colour and visibility are set on every call, so a slot marked on an earlier call
                // is cleared when its new unit passes.
                m_HandUnitSpriteRestrictIcons[set.i].color = m_RestrictIconColor;
                m_HandUnitSpriteRestrictIcons[set.i].gameObject.SetActive(isRestricted);
                if (item != null)
                {
                    item.SetColorEnable(!isRestricted);
                }
            }
        }
        // With a helper, the no-helper icon is hidden if one is assigned, and the helper item is
        // created once or reactivated, then opened with the helper's unit.
        if (helperInfo != null)
        {
            if (m_ObjIconNoHelper != null)
            {
                m_ObjIconNoHelper.SetActive(false);
            }
            if (m_FriendUnitListItems == null)
            {
                GameObject helperItemObject = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
                helperItemObject.transform.parent = m_FriendUnitListItemParents.transform;
                helperItemObject.transform.localScale = Vector3.one;
                helperItemObject.transform.localPosition = Vector3.zero;
                m_FriendUnitListItems = helperItemObject.GetComponent<UI_UnitListItem>();
            }
            else
            {
                m_FriendUnitListItems.gameObject.SetActive(true);
            }
            m_FriendUnitListItems.Open(helperInfo.Unit, UI_UnitListItem.ParamShowType.None, false, false, 0);
            m_FriendUnitListItems.m_OnClick = select;
        }
        else
        {
            // Without a helper, the placeholder icon shows and any existing helper item is hidden
            // rather than destroyed, so it can be reused.
            if (m_ObjIconNoHelper != null)
            {
                m_ObjIconNoHelper.SetActive(true);
            }
            if (m_FriendUnitListItems != null)
            {
                m_FriendUnitListItems.gameObject.SetActive(false);
            }
        }

        {
            UnitModel.Param leader = deck.HandLeaderUnit;
            // With no leader, the leader labels keep whatever text an earlier call left in them.
            if (leader != null)
            {
                m_LeaderSkillName.text = leader.Card.LeaderSkillName;
                m_LeaderSkillDescription.text = leader.Card.LeaderSkillDescription;
            }
            if (helperInfo != null)
            {
                // The helper's leader skill appears only when the helper is followed or the skill
                // is forced. Otherwise, as with no helper at all, the name label is hidden and the
                // caution label is shown; the description label's active state is not changed.
                if (helperInfo.following || helperInfo.ForceLeaderSkill)
                {
                    m_FriendSkillName.text = helperInfo.Unit.Card.LeaderSkillName;
                    m_FriendSkillDescription.text = helperInfo.Unit.Card.LeaderSkillDescription;
                    m_FriendSkillName.gameObject.SetActive(true);
                    m_FriendSkillCaution.gameObject.SetActive(false);
                }
                else
                {
                    m_FriendSkillName.gameObject.SetActive(false);
                    m_FriendSkillCaution.gameObject.SetActive(true);
                }
            }
            else
            {
                m_FriendSkillName.gameObject.SetActive(false);
                m_FriendSkillCaution.gameObject.SetActive(true);
            }
        }
    }
}

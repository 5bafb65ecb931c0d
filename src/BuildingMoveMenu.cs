/*
 * Shows the confirm and cancel buttons that follow a building while it is being moved or placed
 * from storage. Open picks the button set for the move mode, and LateUpdate then repositions,
 * rescales and enables the buttons every frame until Close clears the target. Decide checks
 * crystals, and for moves that are not from storage also builders and materials, before ending the
 * move. selectType records which button closed the menu.
 */
using System;
using UnityEngine;

public class BuildingMoveMenu : MonoBehaviour
{
    #region exported to editor
    [SerializeField]
    private GameObject buttons        = null;
    [SerializeField]
    private GameObject constructButtons = null;
    [SerializeField]
    private GameObject moveButtons    = null;
    [SerializeField]
    private UIButton   decisionButton = null;
    #endregion

    private Building targetBuilding = null;
    public enum SelectType
    {
        Decide,
        Cancel,
    }

    /// <summary>
    /// After Close, targetBuilding is null and LateUpdate stops resetting this field. It therefore
    /// keeps the value set by the click that closed the menu: Decide after a confirm, Cancel
    /// otherwise.
    /// </summary>
    public SelectType selectType = SelectType.Cancel;

    void LateUpdate()
    {
        if( null == targetBuilding)
        {
            return;
        }

        selectType = SelectType.Cancel;
        
        UpdateButton();
    }
    public void Open( Building build )
    {
        targetBuilding = build;
        gameObject.SetActive( true);

        buttons.SetActive( true );
        // BuildingMove shows the move button set; every other mode, including StorageMove, shows
        // the construct set.
        if( build.MoveStateMode == Building.MoveMode.BuildingMove )
        {
            constructButtons.SetActive( false );
            moveButtons.SetActive( true );
        }
        else
        {
            constructButtons.SetActive( true );
            moveButtons.SetActive( false );
        }
    }

    public void Close()
    {
        targetBuilding = null;
        gameObject.SetActive( false);
    }

    void UpdateButton()
    {
        // The button is touched only when the placement result differs from its current enabled
        // state. Collider and visual state are switched together, so a disabled button also
        // ignores clicks.
        if( decisionButton.isEnabled != Singleton<TownManager>.I.IsEnablePlacement( targetBuilding ) )
        {
            bool enabled = Singleton<TownManager>.I.IsEnablePlacement( targetBuilding );
            decisionButton.collider.enabled = enabled;
            decisionButton.isEnabled        = enabled;
        }

        var camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
        var polar  = camera.GetCurrentModePolar();
        // Past half the camera's maximum distance, the buttons shrink in proportion. With a half
        // distance of 50 and a distance of 100 the scale is 0.5; nearer than the half distance
        // they stay at full size.
        if( TownCamera.kMaxDistance / 2.0f < polar.d)
        {
            var f = TownCamera.kMaxDistance / 2.0f / polar.d;
            buttons.transform.localScale = new Vector3( f, f);
        }
        else
        {
            buttons.transform.localScale = Vector3.one;
        }
        Vector3 base_position = targetBuilding.transform.position;
        float center_sx = (float)(targetBuilding.GridX *2)*.5f ;
        float center_sz = (float)(targetBuilding.GridX *2)*.5f;
        Vector3 new_position = base_position;
        new_position.x += center_sx;
        new_position.y += 4.0f;
        new_position.z += center_sz;

        // The anchor point 4 units above the building is projected through the 3D camera into
        // viewport space, then back out through the 2D UI camera. z is flattened to 0 so the
        // buttons sit on the UI plane.
        var a_viewpoint = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(new_position );
        var a_spoint = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(a_viewpoint);
        a_spoint.z = 0;
        buttons.transform.position = a_spoint;

    }
    void OnClickCancel()
    {
        // A building placed from storage is removed from the town on a confirmed cancel; on No,
        // nothing changes and the menu stays open. Other moves just end, and the menu closes at
        // once.
        if( targetBuilding.MoveStateMode == Building.MoveMode.StorageMove )
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo,
                                                 Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_CANCEL_BUILDING),
                                                 (Dialog.Result result) =>
            {
                if( result == Dialog.Result.Yes )
                {
                    selectType = SelectType.Cancel;

                    Singleton<TownManager>.I.DestroyBuilding( targetBuilding );
                    Close();
                }
            }, false);
        }
        else
        {
            selectType = SelectType.Cancel;
            targetBuilding.OnMovingEnd();
            Close();
        }
    }

    void OnClickDecide()
    {
        // Takes the crystal cost from the level entry at the building's current level. A shortage
        // only offers the purchase screen: the placement is not finished and the menu stays open.
        var nextInfo = targetBuilding.Data.cityBuildlingLevelMasterArr.Find( o=>(o.bLevel == targetBuilding.Level) );
        if( nextInfo.crystal > Singleton<GlobalDataManager>.I.m_Player.status.crystal )
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo,
                                                 Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
                                                 (Dialog.Result result) =>
                                                 {
                if( result == Dialog.Result.Yes )
                {
                    var buyShopDialog = Instantiate(Resources.Load<GameObject>("UI/Prefabs/UI_Purchase")) as GameObject;
                    buyShopDialog.transform.parent        = Singleton<UIManager>.I.SystemGUICamera.transform;
                    buyShopDialog.transform.localScale    = Vector3.one;
                    buyShopDialog.transform.localPosition = Vector3.zero;

                    var purchase = buyShopDialog.GetComponent<UI_Purchase>();
                    purchase.m_OnClose = ((bool bPurchased) =>
                                          {
                        Destroy( purchase.gameObject);
                    });
                }
            }, false);
        }
        else
        {
            // Placing from storage skips the builder and material checks. Other moves need both,
            // and a failed check returns with the menu still open.
            if( targetBuilding.MoveStateMode != Building.MoveMode.StorageMove )
            {
                if( !Singleton<TownManager>.I.CheckCarpentersFree() )
                {
                    return;
                }
                if ( !Singleton<TownManager>.I.CheckBuildingMaterial( targetBuilding.Data, targetBuilding.Level ) )
                {
                    return;
                }
            }
            selectType = SelectType.Decide;
            targetBuilding.OnMovingEnd();
            Close();
        }
    }
}

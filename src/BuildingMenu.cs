/*
 * Shows a pop-up menu for a selected town building with only the action buttons that suit its
 * category and build state, then lays the visible buttons out in a centred row and slides them in
 * one after another. Show must run first: it stores the target building and the direction it was
 * facing. The click handlers use that stored target. Close compares the current direction with the
 * stored one and sends at most one rotate request. Most handlers close the menu before handing the
 * building on to TownManager, a sub-menu or a dialog. Nearly every finishing path ends in
 * TownManager.CancelSelectBuilding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingMenu : MonoBehaviour
{
    #region exported to editor

    /// <summary>
    /// Set by Show and read by every click handler. It is left in place after Close, so callbacks
    /// that fire later still see the same building.
    /// </summary>
    public Building targetBuilding = null;

    [SerializeField]
    private UILabel       buildingNameLabel = null;
    [SerializeField]
    private UIButton      actionButton      = null;
    [SerializeField]
    private UIButton      levelUpButton     = null;
    [SerializeField]
    private UIButton      completeButton    = null;
    [SerializeField]
    private UIButton      cancelButton      = null;
    [SerializeField]
    private UIButton      infoButton        = null;
    [SerializeField]
    private UIButton      moveButton        = null;
    [SerializeField]
    private UIButton      rotateButton      = null;
    [SerializeField]
    private UIButton      destroyButton     = null;
    [SerializeField]
    private UIButton      composeButton     = null;
    [SerializeField]
    private UIButton      changetimeButton  = null;
    [SerializeField]
    private UIButton      exploreButton     = null;
    [SerializeField]
    private UIButton      tradeShopButton   = null;
    [SerializeField]
    private GameObject    baseObject        = null;
    [SerializeField]
    private BuildingSkipMenu skipMenu       = null;
    #endregion

    /// <summary>
    /// The building's direction when Show ran. Close compares the current direction with this value
    /// to decide whether a rotate request is needed.
    /// </summary>
    private Refer.TownDirectionType directionType;

    #region Callback

    /// <summary>
    /// Holds the children of baseObject that are active once Show has toggled the buttons, sorted
    /// by GameObject name. It is rebuilt on each Show and read by ShowMenuTween.
    /// </summary>
    private List<Transform> buttonList = new List<Transform>();

    #endregion Callback

    public void Show( Building target)
    {
        // Every branch below sets all twelve buttons, so no button keeps a state left over from an
        // earlier Show.
        targetBuilding = target;
        directionType  = target.DirectionType;

        gameObject.SetActive( true);

        // ボタンの有効無効判定
        if( target.Data.category == (int)Building.BuildType.WALL)
        {
            // Wall under construction offers only finish-now and cancel. A finished wall offers
            // demolish, plus merge, the time-change button and trade when their checks pass.
            buildingNameLabel.text = target.Data.name;

            if( target.isStartup)
            {
                actionButton.gameObject.SetActive(   false);
                levelUpButton.gameObject.SetActive(  false);
                completeButton.gameObject.SetActive( true);
                cancelButton.gameObject.SetActive(   true);
                infoButton.gameObject.SetActive(     false);
                moveButton.gameObject.SetActive(     false);
                rotateButton.gameObject.SetActive(   false);
                destroyButton.gameObject.SetActive(  false);
                composeButton.gameObject.SetActive(  false);
                changetimeButton.gameObject.SetActive(  false);
                exploreButton.gameObject.SetActive( false);
                tradeShopButton.gameObject.SetActive( false);
            }
            else
            {
                actionButton.gameObject.SetActive(   false);
                levelUpButton.gameObject.SetActive(  false);
                completeButton.gameObject.SetActive( false);
                cancelButton.gameObject.SetActive(   false);
                infoButton.gameObject.SetActive(     false);
                moveButton.gameObject.SetActive(     false);
                rotateButton.gameObject.SetActive(   false);
                destroyButton.gameObject.SetActive(  true);
                composeButton.gameObject.SetActive(  target.IsComposeEnable());
                changetimeButton.gameObject.SetActive(  (0 == target.Data.bId) && Singleton<TownManager>.I.Data.IsVariation);
                exploreButton.gameObject.SetActive( false);
                tradeShopButton.gameObject.SetActive( target.IsTradeShop() );
            }
        }
        else if( target.Data.category == (int)Building.BuildType.GATE)
        {
            // Gate under construction offers finish-now, cancel and info. A finished gate offers
            // info, move and rotate, and rotate appears only in this branch.
            buildingNameLabel.text = target.Data.name;

            if( target.isStartup)
            {
                actionButton.gameObject.SetActive(   false);
                levelUpButton.gameObject.SetActive(  false);
                completeButton.gameObject.SetActive( true);
                cancelButton.gameObject.SetActive(   true);
                infoButton.gameObject.SetActive(     true);
                moveButton.gameObject.SetActive(     false);
                rotateButton.gameObject.SetActive(   false);
                destroyButton.gameObject.SetActive(  false);
                composeButton.gameObject.SetActive(  false);
                changetimeButton.gameObject.SetActive(  false);
                exploreButton.gameObject.SetActive( false);
                tradeShopButton.gameObject.SetActive( false);
            }
            else
            {
                actionButton.gameObject.SetActive(   false);
                levelUpButton.gameObject.SetActive(  false);
                completeButton.gameObject.SetActive( false);
                cancelButton.gameObject.SetActive(   false);
                infoButton.gameObject.SetActive(     true);
                moveButton.gameObject.SetActive(     true);
                rotateButton.gameObject.SetActive(   true);
                destroyButton.gameObject.SetActive(  false);
                composeButton.gameObject.SetActive(  target.IsComposeEnable() );
                changetimeButton.gameObject.SetActive(  (0 == target.Data.bId) && Singleton<TownManager>.I.Data.IsVariation);
                exploreButton.gameObject.SetActive( false);
                tradeShopButton.gameObject.SetActive( target.IsTradeShop() );
            }
        }
        else if ( target.IsExploreEntrance() ) {
            buildingNameLabel.text = target.Data.name;

            actionButton.gameObject.SetActive(   false);
            levelUpButton.gameObject.SetActive(  false);
            completeButton.gameObject.SetActive( false);
            cancelButton.gameObject.SetActive(   false);
            infoButton.gameObject.SetActive(     false);
            moveButton.gameObject.SetActive(     false);
            rotateButton.gameObject.SetActive(   false);
            destroyButton.gameObject.SetActive(  false);
            composeButton.gameObject.SetActive(  false);
            changetimeButton.gameObject.SetActive(  false);
            exploreButton.gameObject.SetActive( true );
            tradeShopButton.gameObject.SetActive( false);
        }
        else if( target.isStartup)
        {
            // Other buildings under construction: the name carries the level text. Finish-now and
            // info appear only when target.Info is not null.
            buildingNameLabel.text = target.Data.name + "(" + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_LV ) + target.Level.ToString() + ")";

            actionButton.gameObject.SetActive(   false);
            levelUpButton.gameObject.SetActive(  false);
            completeButton.gameObject.SetActive( (null != target.Info));
            cancelButton.gameObject.SetActive(   true);
            infoButton.gameObject.SetActive(     (null != target.Info));
            moveButton.gameObject.SetActive(     false);
            rotateButton.gameObject.SetActive(   false);
            destroyButton.gameObject.SetActive(  false);
            composeButton.gameObject.SetActive(  false);
            changetimeButton.gameObject.SetActive(  (0 == target.Data.bId) && Singleton<TownManager>.I.Data.IsVariation);
            exploreButton.gameObject.SetActive( false);
            tradeShopButton.gameObject.SetActive( target.IsTradeShop() );
        }
        else
        {
            // Level-up and merge are driven by the same IsComposeEnable test with opposite signs,
            // so exactly one of the two is shown. Action and move depend on nonzero actionMode and
            // move values in the building data.
            buildingNameLabel.text = target.Data.name + "(" + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_LV ) + target.Level.ToString() + ")";

            levelUpButton.gameObject.SetActive(  !target.IsComposeEnable());
            actionButton.gameObject.SetActive(   0 != target.Data.actionMode);
            completeButton.gameObject.SetActive( false);
            cancelButton.gameObject.SetActive(   false);
            infoButton.gameObject.SetActive(     (null != target.Info ));
            moveButton.gameObject.SetActive(     0 != target.Data.move);
            rotateButton.gameObject.SetActive(   false);
            destroyButton.gameObject.SetActive(  false);
            composeButton.gameObject.SetActive(  target.IsComposeEnable());
            changetimeButton.gameObject.SetActive(  (0 == target.Data.bId) && Singleton<TownManager>.I.Data.IsVariation);
            exploreButton.gameObject.SetActive( false);
            tradeShopButton.gameObject.SetActive( target.IsTradeShop() );
        }

        buttonList.Clear();

        float baseWidth = 0;
        // 有効ボタンの把握
        for(var i = 0; i< baseObject.transform.childCount; i++)
        {
            // Width adds each active child's collider width, plus 10 for every active child after
            // the first. Example: three active children, each 80 wide, give 80 + 90 + 90 = 260.
            var button = baseObject.transform.GetChild(i);
            if (!NGUITools.GetActive(button.gameObject))
            {
                continue;
            }

            buttonList.Add( button);

            var col = button.GetComponent<BoxCollider>();
            baseWidth += col.size.x;
            if (buttonList.Count > 1)
            {
                baseWidth += 10f;
            }
        }

        // Shifting the row left by half its width centres it on the menu origin; for 260 the row
        // starts at x = -130, raised to y = 200.
        baseObject.transform.localPosition = new Vector3((-(baseWidth * 0.5f)),
                                                         100 + 100);

        // Screen order comes from the children's GameObject names, not their order in the
        // hierarchy, so renaming a button prefab moves it in the row.
        buttonList.Sort( SortByName );

        var offset = 0.0f;
        foreach(var t in buttonList)
        {
            // Each button sits at the running sum of the widths before it plus a 10 gap per
            // earlier button. Three 80-wide buttons land at x = 0, 90 and 180.
            t.localPosition = new Vector3( offset, 0);
            offset += t.GetComponent<BoxCollider>().size.x + 10f;
        }

        // 解体ボタンの表示
        if ( target.Data.category == (int)Building.BuildType.WALL )
        {
            // Only walls show a demolish value. The label shows the money of the level entry whose
            // bLevel equals the current level, and it expects the ValueItem/ValueLabel children
            // under the demolish button.
            var valueObj = destroyButton.transform.FindChild( "ValueItem");
            var buildingValueLabel = valueObj.FindChild( "ValueLabel").GetComponent<UILabel>();

            var buildingInfo = target.Data.cityBuildlingLevelMasterArr.Find( o => (o.bLevel == target.Level) );
            buildingValueLabel.text = buildingInfo.money.ToString();
        }

        foreach( var t in buttonList )
        {
            // Stopping any ShowMenu tween still running from an earlier Show keeps it from moving
            // the buttons while the new tween starts.
            iTween.StopByName( t.transform.gameObject, "ShowMenu");
        }

        StartCoroutine( ShowMenuTween());
    }

    IEnumerator ShowMenuTween()
    {
        // Waits until the end of the frame before starting the tweens; the x positions set in Show
        // are reused unchanged.
        yield return new WaitForEndOfFrame();

        float delay = 0.0f;
        foreach(var t in buttonList)
        {
            // Each button starts 300 below the row and moves up to y = 0 in 0.05 s. Every start is
            // 0.05 s after the previous one, so the fourth button starts at 0.15 s and the row is
            // done after 0.2 s.
            t.transform.localPosition = new Vector3( t.transform.localPosition.x, -300);
            iTween.MoveTo( t.transform.gameObject,
                           iTween.Hash( "name",     "ShowMenu",
                                        "y",        0.0f,
                                        "islocal",  true,
                                        "time",     0.05f,
                                        "delay",    delay,
                                        "easetype", iTween.EaseType.linear ) );
            delay += 0.05f;
        }
    }

    static int SortByName(Transform a, Transform b)
    {
        return string.Compare(a.gameObject.name, b.gameObject.name);
    }

    public void Close()
    {
        // Rotations only change the model while the menu is open. The server hears of them here,
        // once, and only when the final direction differs from the one stored in Show. No request
        // is sent while TownManager is suspended.
        if( null != targetBuilding && !Singleton<TownManager>.I.IsSuspend)
        {
            // 向きが変わったものに対してサーバーリクエストをだす
            if( directionType != targetBuilding.DirectionType)
            {
                Singleton<TownManager>.I.RequestServerRotateBuilding( targetBuilding, (int)targetBuilding.DirectionType);
                // Storing the sent direction means a second Close without a new Show sends
                // nothing.
                directionType = targetBuilding.DirectionType;
            }
            targetBuilding.IsUpdateDirectionType = false;
        }

        // The skip menu is closed too, so it never stays open after this menu hides.
        skipMenu.Close();
        gameObject.SetActive( false);
    }

    void OnClickMove()
    {
        Close();

        targetBuilding.OnMoving( Building.MoveMode.BuildingMove);
    }

    void OnClickRotate()
    {
        // 見た目の変形
        switch( targetBuilding.DirectionType)
        {
            // Each click advances the direction Type0 to Type1 to Type2 to Type3 and back to
            // Type0. Four clicks return to the starting direction, and Close then sends no
            // request.
            case Refer.TownDirectionType.Type0:
                targetBuilding.DirectionType = Refer.TownDirectionType.Type1;
                break;
            case Refer.TownDirectionType.Type1:
                targetBuilding.DirectionType = Refer.TownDirectionType.Type2;
                break;
            case Refer.TownDirectionType.Type2:
                targetBuilding.DirectionType = Refer.TownDirectionType.Type3;
                break;
            case Refer.TownDirectionType.Type3:
                targetBuilding.DirectionType = Refer.TownDirectionType.Type0;
                break;
        }
        // The model turns at once. The flag marks that the direction still has to reach the
        // server, and Close clears it again.
        targetBuilding.RotateModelObject();

        // サーバーに向きを送る必要がある
        targetBuilding.IsUpdateDirectionType = true;
    }

    void OnClickAction()
    {
        Close();

        Singleton<TownManager>.I.OnAction( targetBuilding );
    }

    void OnClickInfo()
    {
        Close();

        Singleton<TownManager>.I.BuildingInfoMenu.Open( targetBuilding,
        ( (bool result) => {
            Singleton<TownManager>.I.CancelSelectBuilding();
        } ));
    }

    void OnClickCancel()
    {
        // Cancel is only meaningful while the building is under construction. Otherwise the click
        // is ignored and the menu stays open.
        if( !targetBuilding.isStartup)
        {
            return;
        }
        Close();

        Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo,
                                             Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_CANCEL_MSG),
                                             (Dialog.Result sel) =>
        {
            // The building's state may change while the dialog is open, so the target, its startup
            // flag and its construction state are checked again. Those early returns exit before
            // CancelSelectBuilding, so the selection stays; the No answer always reaches it.
            if (sel == Dialog.Result.Yes) {
                if (null == targetBuilding)
                {
                    return;
                }

                if( !targetBuilding.isStartup)
                {
                    return;
                }

                var stateConstruction = targetBuilding.StateContext.CurrentState as BuildingStateConstruction;
                if( null == stateConstruction)
                {
                    return;
                }
                stateConstruction.CancelConstruct();
            }
            Singleton<TownManager>.I.CancelSelectBuilding();
        }, false);
    }

    void OnClickComplete()
    {
        if( !targetBuilding.isStartup)
        {
            return;
        }
        Close();

        // When the skip menu reports true, construction finishes at once and this callback leaves
        // the selection alone. On false the selection is cancelled.
        skipMenu.Open( targetBuilding,
        (( bool result, int count ) => {
            if (result) {
                if (null == targetBuilding)
                {
                    return;
                }

                if( !targetBuilding.isStartup)
                {
                    return;
                }

                var stateConstruction = targetBuilding.StateContext.CurrentState as BuildingStateConstruction;
                if( null == stateConstruction)
                {
                    return;
                }
                stateConstruction.ComplateNow();
            }
            else
            {
                Singleton<TownManager>.I.CancelSelectBuilding();
            }
        } ));
    }

    void OnClickDestroy()
    {
        Close();

        // Demolishing needs a free builder and the materials for the current level. If either
        // check fails the selection is cancelled and no request is sent.
        if ( !Singleton<TownManager>.I.CheckCarpentersFree() )
        {
            Singleton<TownManager>.I.CancelSelectBuilding();
            return;
        }

        if ( !Singleton<TownManager>.I.CheckBuildingMaterial(targetBuilding.Data, targetBuilding.Level) )
        {
            Singleton<TownManager>.I.CancelSelectBuilding();
            return;
        }

        Singleton<TownManager>.I.RequestServerDestroyBuilding( targetBuilding );
        Singleton<TownManager>.I.CancelSelectBuilding();
    }

    void OnClickLevelUp()
    {
        Close();

        // Looks for the entry at current level + 1. FindIndex gives -1 when none exists, for
        // example a level 5 building with entries only up to 5, and the max-level dialog is shown
        // instead.
        var nextInfoIndex = targetBuilding.Data.cityBuildlingLevelMasterArr.FindIndex( o=>(o.bLevel == targetBuilding.Level+1) );
        if( -1 == nextInfoIndex )
        {
            Singleton<TownManager>.I.CancelSelectBuilding();
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK,
                                                 Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_MAXLEVEL_MSG),
                                                 (Dialog.Result ret) =>
            {
            }, false);
            return;
        }

        // Opens the confirm menu for the next level. Builders, the next-level entry, crystals and
        // materials are only checked after the player confirms, because any of them may change
        // while the menu is open.
        Singleton<TownManager>.I.BuildingConfirmMenu.Open( targetBuilding.Data.bId, targetBuilding.Level+1, true,
        (( bool result ) => {
            if (result) {
                if( !Singleton<TownManager>.I.CheckCarpentersFree())
                {
                    Singleton<TownManager>.I.CancelSelectBuilding();
                    return;
                }

                var nextInfo = targetBuilding.Data.cityBuildlingLevelMasterArr.Find( o=>(o.bLevel == targetBuilding.Level+1) );
                if( null == nextInfo )
                {
                    Singleton<TownManager>.I.CancelSelectBuilding();
                    return;
                }

                // When crystals fall short, the player may open the purchase screen. Closing it
                // destroys that screen and cancels the selection, and the level-up is not retried
                // after a purchase.
                if( Singleton<GlobalDataManager>.I.m_Player.status.crystal < nextInfo.crystal)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo,
                                                         Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
                                                         (Dialog.Result ret) =>
                    {
                        if( ret == Dialog.Result.Yes)
                        {
                            var buyShopDialog = Instantiate(Resources.Load<GameObject>("UI/Prefabs/UI_Purchase")) as GameObject;
                            buyShopDialog.transform.parent        = Singleton<UIManager>.I.SystemGUICamera.transform;
                            buyShopDialog.transform.localScale    = Vector3.one;
                            buyShopDialog.transform.localPosition = Vector3.zero;

                            var purchase = buyShopDialog.GetComponent<UI_Purchase>();
                            purchase.m_OnClose = ((bool bPurchased) =>
                            {
                                Destroy( purchase.gameObject);
                                Singleton<TownManager>.I.CancelSelectBuilding();
                            });
                        }
                        else
                        {
                            Singleton<TownManager>.I.CancelSelectBuilding();
                        }
                    }, false);
                    return;
                }
                else
                {
                    // Materials are checked against the next level, unlike demolish, which checks
                    // the current level.
                    if ( !Singleton<TownManager>.I.CheckBuildingMaterial( targetBuilding.Data, targetBuilding.Level + 1 ) )
                    {
                        Singleton<TownManager>.I.CancelSelectBuilding();
                        return;
                    }
                }

                Singleton<TownManager>.I.RequestServerLevelupBuilding( targetBuilding );
                Singleton<TownManager>.I.CancelSelectBuilding();
            }
            else
            {
                Singleton<TownManager>.I.CancelSelectBuilding();
            }
        } ));

        // Runs right after Open, so the confirm menu just opened is marked as not part of the
        // tutorial.
        Singleton<TownManager>.I.BuildingConfirmMenu.SetTutorial( false);
    }

    void OnClickCompose()
    {
        // While isOpenUnion is 0, merging is refused with a warning formatted with unionOpenLv,
        // and this menu stays open.
        if( 0 == Singleton<TownManager>.I.Data.isOpenUnion) {
            var message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WARNING_COMPOSE_RANK), Singleton<TownManager>.I.Data.unionOpenLv );
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message, null, false );
            return;
        }

        Close();

        // The compose callback always cancels the selection first. ComposeBuilding runs only when
        // a building comes back; null means nothing was chosen.
        Singleton<TownManager>.I.BuildingComposeMenu.Open(targetBuilding,
        (( Building target ) => {
            Singleton<TownManager>.I.CancelSelectBuilding();
            if (target != null)
            {
                Singleton<TownManager>.I.ComposeBuilding(target);
            }
        }));
    }

    void OnClickChangeDaytime()
    {
        Close();

        // The flag is set before the town scene is reloaded, so the flag is already set when the
        // new scene loads.
        Singleton<GlobalDataManager>.I.IsChangeTheme = true;

        Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.Town, true);  
    }

    void OnClickExploreEntrance()
    {
        Close();

        Singleton<TownManager>.I.ExploreEntrance( targetBuilding );
    }

    void OnClickTradeShop()
    {
        // Unlike most handlers, this one does not close the menu. The selection is cancelled only
        // when the trade shop's close callback runs, and the shop is opened with the bId from
        // target.Info.
        if ( targetBuilding != null ) {
            Singleton<OutGameManager>.I.Menu.OpenTradeShop( targetBuilding.Info.bId, () => {
                Singleton<TownManager>.I.CancelSelectBuilding();
            } );
        }
    }
}

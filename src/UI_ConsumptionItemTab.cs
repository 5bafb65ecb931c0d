/*
 * Narrows the base item tab to consumption-category items and handles the tab's buttons. One
 * button opens the item shop on the system GUI camera and refreshes this tab with the items the
 * shop reports after a purchase. Three others open agreement pages through the notification
 * manager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ConsumptionItemTab : UI_ItemTab
{
	protected override List<ItemModel.Param> getDisplayItems()
	{
		return m_Items.Where(w => w.CategoryGroup_ == ItemModel.Param.CategoryGroup.Consumption).ToList();
	}

    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Items":
                GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
                // Setting the parent keeps the world transform, so the scale and position are
                // reset afterwards to place the shop at the camera's origin at unit scale.
                obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;

                UI_ItemShop shop = obj.GetComponent<UI_ItemShop>();
                shop.m_OnRequestBuyComplete = (resultItems) =>
                {
                    RefreshItems(resultItems);
                };
                break;
            case "Terms1":
                Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Crystal, null);
                break;
            case "Terms2":
                Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Syotori, null);
                break;
            case "Terms3":
                Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Kessai, null);
                break;
        }
    }
}

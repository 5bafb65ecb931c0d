/*
 * Shows and hides a defeat dialog whose buttons either move to another out-game scene or close the
 * dialog and report to a callback set by the caller. The Inn buttons also set the static
 * m_OnNewSceneUIOpening hook to choose the Inn's starting state.
 */
using UnityEngine;
public class UI_DefeatedDialog : MonoBehaviour
{
    public System.Action<Dialog.Result> OnButtonClose;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        // The callback is dropped here, so it must be set again for each Open.
        OnButtonClose = null;
        gameObject.SetActive(false);
    }

    private void OnClickButtonShop(GameObject btn)
    {
        SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
    }
    private void OnClickButtonParty(GameObject btn)
    {
        ChangeSceneToInn(UI_Inn.State.InnCardEdit);
    }
    private void OnClickButtonBlacksmith(GameObject btn)
    {
        ChangeSceneToInn(UI_Inn.State.WeaponEnter);
    }
    private void OnClickButtonClose(GameObject btn)
    {
        // The callback runs before Close because Close clears it.
        if (OnButtonClose != null)
        {
            OnButtonClose(Dialog.Result.None);
        }
        Close();
    }
    private void ChangeSceneToInn(UI_Inn.State innState)
    {
        SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
        // The hook sets the Inn's initial state and then clears itself, so it runs only once.
        OutGameManager.m_OnNewSceneUIOpening = () =>
        {
            Singleton<OutGameManager>.I.Inn.initialState = innState;
            OutGameManager.m_OnNewSceneUIOpening = null;
        };
    }
}

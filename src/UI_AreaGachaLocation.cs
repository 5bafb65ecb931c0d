/*
 * Binds a gacha location to its button: Open stores the location data and an optional callback,
 * and a button press passes this component to that callback, doing nothing when none was given.
 */
using UnityEngine;


public class UI_AreaGachaLocation : MonoBehaviour
{

    [SerializeField]
    public Transform m_Locator;
    [SerializeField]
    public Transform m_EffectLocator;
    public LocationGachaModel.Param m_Location;

    System.Action<UI_AreaGachaLocation> m_OnButton;

    [HideInInspector]
    public bool isLock;

    public bool isAvailable
    {
        get
        {
            return true;
        }
    }

    void OnEnable()
    {

    }


    public void Open(
        LocationGachaModel.Param location,
        System.Action<UI_AreaGachaLocation> onButton = null)
    {
        m_Location = location;
        m_OnButton = onButton;
    }


    private void OnButton(GameObject buttonObj)
    {
        if (m_OnButton != null)
        {
            m_OnButton(this);
        }
    }


}

/*
 * Runs the explore tutorial talk and points at a target building. Start looks for the building
 * whose Data.bId is 43 and goes straight to Idle if there is none. Otherwise it hides the UI
 * camera and opens the tutorial talk. When the talk closes, it places a finger over the building,
 * restores the UI camera, saves the tutorial key, zooms the camera out and switches to Idle.
 */
using UnityEngine;
using ID = TownManager.StateID;

public class TownStateExploreAppear : StateBase<TownManager> 
{
    private GameObject m_FingerObj = null;

    public TownStateExploreAppear(TownManager b):base(b)
    {
        
    }
    
    public override int GetID()
    {
        return (int)ID.ExploreAppear;
    }
    
    public override void Start ()
    {
        Building targetBuilding = owner.Buildings.Find( v => v.Data.bId == 43 );

        // With no matching building, no talk opens and nothing is recorded, so the tutorial can
        // show again on a later visit.
        if( targetBuilding == null )
        {
            owner.State.SetState( new TownStateIdle( owner ), true );
            return;
        }

        Singleton<UIManager>.I.UICamera.camera.enabled = false;

        string talkName = GlobalDataManager.EXPLORE_TUTORIAL_TOWN_TALK;
        owner.m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk( talkName , owner.gameObject,
        () =>
        {
            CreateTutorialFinger( targetBuilding.gameObject );

            owner.m_Talk.Destroy();
            Singleton<UIManager>.I.UICamera.camera.enabled = true;
            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( talkName );

            owner.MainCamera.SetDistance( 230.0f );
            owner.State.SetState( new TownStateIdle( owner ), true );
        }
        );

        // The talk must outlive its own callback, which destroys it after creating the finger.
        owner.m_Talk.m_AutoDestroy = false;
    }

    // 対象の建物指さし
    public void CreateTutorialFinger( GameObject targetObj ) 
    {
        // Replaces any earlier finger. This one uses the flat UI_Finger prefab at a fixed offset
        // and depth, and it does not lock other buttons.
        if (null != m_FingerObj)
        {
            GameObject.Destroy( m_FingerObj );
            m_FingerObj = null;
        }

        m_FingerObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        m_FingerObj.transform.parent		= targetObj.transform;
        m_FingerObj.transform.localScale	= Vector3.one * 0.05f;

        UI_Finger uiFinger = m_FingerObj.GetComponent<UI_Finger>();
        uiFinger.m_ConstTarget				= targetObj;
		uiFinger.m_ConstPrevOffset			= new Vector3(0, 12);
        uiFinger.m_ConstTargetCamera		= Singleton<TownManager>.I.PlayerCanera;
        uiFinger.m_IsAutoDestroy			= true;
        uiFinger.Depth						= 8;
    }
}	

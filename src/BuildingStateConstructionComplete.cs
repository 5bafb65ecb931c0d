/*
 * Shows a finished building and waits for a tap before it confirms completion with the server.
 * Start refreshes town info and picks a model from the building's status and grid footprint: a
 * Fukuro model when the status is ComplatedFukuro, otherwise a completion model. It then sets
 * bInit. During the town build-wait tutorial, a GoldMine also gets a pointing finger, and all
 * buttons except the target's are disabled. OnSelect only raises a flag, and the next Update acts
 * on it. OnExit re-enables the buttons and removes the finger.
 */
using UnityEngine;

public class BuildingStateConstructionComplete : BuildingStateBase
{
    /// <summary>
    /// Update ignores input until Start has created the model.
    /// </summary>
    private bool bInit = false;
    /// <summary>
    /// Set by OnSelect and cleared by the next Update that sees it, so each tap is processed once
    /// in the Update loop.
    /// </summary>
    private bool bSelect = false;
    private GameObject m_FingerObj = null;

    /// <summary>
    /// Passed to both completion requests sent to the server in Update.
    /// </summary>
    bool bSkip = false;
    public bool Skip
    {
        get { return bSkip; }
        set { bSkip = value; }
    }

    public BuildingStateConstructionComplete(Building b):base(b)
    {
        
    }
    
    public override int GetID()
    {
        return (int)ID.ConstructionComplete;
    }
    
    public override void Start ()
    {
        //稼働しているかもしれないし、サーバーが正なので一応
        Singleton<TownManager>.I.RefreshTownInfo();

        string _modelname = string.Empty;
        // Fukuro models use lower bounds, checked from largest to smallest. A 3x4 footprint fails
        // the 4x4 test, passes 3x3 and uses Fukuro_N3xN3. Anything below 2x2 gets N1xN1.
        if(Building.Status.ComplatedFukuro == owner.Info.status)
        {
            if(4 <= owner.GridX && 4 <= owner.GridZ)
            {                
                _modelname = TownManager.fukuroModelNames[(int)Building.FukuroType.Fukuro_N5xN4];
            }else
            if(3 <= owner.GridX && 3 <= owner.GridZ)
            {                
                _modelname = TownManager.fukuroModelNames[(int)Building.FukuroType.Fukuro_N3xN3];
            }else
            if(2 <= owner.GridX && 2 <= owner.GridZ)
            {
                _modelname = TownManager.fukuroModelNames[(int)Building.FukuroType.Fukuro_N2xN2];
            }else                     
            {
                _modelname = TownManager.fukuroModelNames[(int)Building.FukuroType.Fukuro_N1xN1];                            
            }
        }else
        {                       
            // Completion models use upper bounds, checked from smallest to largest. A 3x2
            // footprint fails 1x1 and 2x2 and matches N3xN2. A 4x4 footprint fails 4x3 because Z
            // is over 3, so it falls to N5xN4.
            if(1 >= owner.GridX && 1 >= owner.GridZ)
            {
                _modelname = TownManager.completeModelNames[(int)Building.CompleteType.Complete_N1xN1];
            }else
            if(2 >= owner.GridX && 2 >= owner.GridZ)
            {
                _modelname = TownManager.completeModelNames[(int)Building.CompleteType.Complete_N2xN2];
            }else 
            if(3 >= owner.GridX && 2 >= owner.GridZ)
            {
                _modelname = TownManager.completeModelNames[(int)Building.CompleteType.Complete_N3xN2];
            }else
            if(3 >= owner.GridX && 3 >= owner.GridZ)
            {
                _modelname = TownManager.completeModelNames[(int)Building.CompleteType.Complete_N3xN3];
            }else
            if(4 >= owner.GridX && 3 >= owner.GridZ)
            {
                _modelname = TownManager.completeModelNames[(int)Building.CompleteType.Complete_N4xN3];
            }else                     
            {                
                _modelname = TownManager.completeModelNames[(int)Building.CompleteType.Complete_N5xN4];
            }
        }

        owner.CreateModelObject(_modelname);
        bInit = true;

        // 建築直後はその建物だけタップをさせるためUI指さし表示   
        if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildWaitTutorial())
        {
            // Only GoldMine gets a finger here; any other building type leaves the switch without
            // doing anything.
            Building.Type _type = (Building.Type)owner.Info.bId;
            switch(_type)
            {
            case Building.Type.GoldMine:
                CreateTutorialFinger(owner.gameObject, 8);
                break;
            }
        }
    }

    public GameObject CreateTutorialFinger(GameObject parent,int depth) 
    {
        // 対象以外のボタンを押せないように設定する
        Singleton<UIManager>.I.CacheButtonsEnable();
        // The button states are cached first so that RestoreButtonsEnable in OnExit can bring them
        // back after everything except the parent is disabled.
        Singleton<UIManager>.I.DisableButtonsExceptTarget(parent);

        // Removes any earlier finger, so at most one finger belongs to this state.
        if (null != m_FingerObj)
        {
            GameObject.Destroy(m_FingerObj);
            m_FingerObj = null;
        }

        m_FingerObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Finger3D")) as GameObject;
        m_FingerObj.transform.parent = parent.transform;
        m_FingerObj.transform.localScale = Vector3.one * 0.035f;

        UI_Finger uiFinger = m_FingerObj.GetComponent<UI_Finger>();
        uiFinger.m_ConstTarget				= owner.ModelObject;
        // The finger is lifted by the height of the model's BoxCollider, so it sits above the
        // model. This needs a BoxCollider on ModelObject.
        uiFinger.m_ConstPrevOffset			= new Vector3( 0 , owner.ModelObject.GetComponent<BoxCollider>().size.y );
        uiFinger.m_ConstTargetCamera		= Singleton<TownManager>.I.PlayerCanera;
        uiFinger.m_IsAutoDestroy			= true;

        return m_FingerObj;
    }

    public override void OnExit(IState next_state)
    {
        // 押せるボタンを戻す
        Singleton<UIManager>.I.RestoreButtonsEnable();
        if (null != m_FingerObj)
        {
            GameObject.Destroy(m_FingerObj);
            m_FingerObj = null;
        }
    }

    public override IState Update ()
    {
        if(!bInit)
            return this;

        if(null == owner.ModelObject)
            return this;

        // The building is deselected before any completion work. A Fukuro building asks to have
        // its obstruction removed and sends the completion request at once.
        if(bSelect)
        {
            bSelect = false;

            Singleton<TownManager>.I.CancelSelectBuilding(owner);            

            if(Building.Status.ComplatedFukuro == owner.Info.status)
            {
                Singleton<TownManager>.I.DestroyObstructBuilding(owner);
                Singleton<TownManager>.I.RequestServerConstructCompleteBuilding(owner,Skip);
            }else
            {                          
                // Picks the level-master entry whose bLevel matches the building's current Level.
                // The model id from it depends on the town's shipThemeOrder.
                BuildingModel.BuildingInfo _info = owner.Data.cityBuildlingLevelMasterArr.Find(o => (o.bLevel == owner.Level));

                // The server completion request is sent only after the async model load returns.
                // Before that, isStartup is cleared, the building goes idle and the effect plays.
                owner.CreateModelObjectAsync(_info.GetModelId(Singleton<TownManager>.I.Data.shipThemeOrder), true, (GameObject retObj) => 
                {
                    owner.isStartup = false;
                    owner.OnIdle();
                    
                    owner.PlayCompleteEffect();

                    Singleton<TownManager>.I.RequestServerConstructCompleteBuilding(owner, Skip);
                });
            }
        }

        return this;
    }

    public override void OnSelect ()
    {
        bSelect = true;
    }
}

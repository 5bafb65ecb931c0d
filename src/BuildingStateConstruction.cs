/*
 * Keeps a building in its under-construction phase: Start sets up the carpenter and a scaffold
 * model, and Update counts down the build time every frame until it hands the building on to
 * completion. Start has two paths. If the server already reports the building as ComplatedFukuro,
 * Start skips the scaffold, assigns the carpenter and requests a town refresh. Otherwise it builds
 * a scaffold model sized to the grid footprint and assigns the carpenter. Update does nothing
 * until owner.isStartup is set, which both Start paths do, and it needs Info with a rest time
 * before the progress bar is shown.
 */
using UnityEngine;

public class BuildingStateConstruction : BuildingStateBase
{
    /// <summary>
    /// Set by the first CancelConstruct call, so later calls return early and only one cancel
    /// request per state instance reaches TownManager.
    /// </summary>
    private bool bCancel = false;

    public BuildingStateConstruction(Building b):base(b)
    {
        
    }

    public override int GetID()
    {
        return (int)ID.Construction;
    }

    //取得中の職人を作業中かどうか
    public bool IsWorking { get; set; }

    public override void Start ()
    {
        //サーバーと状態が食い違う、リロードが必要
        bool _bReloadNeed = false;
        // With no Info the reload check stays false and the normal scaffold path below runs.
        if(null != owner.Info)
        {
            _bReloadNeed = (Building.Status.ComplatedFukuro == owner.Info.status);
        }

        // This path builds no scaffold model and never calls StartWorking. It only marks startup,
        // assigns the carpenter, resets the slider and asks TownManager to refresh.
        if(_bReloadNeed)
        {
            //WebAPI再取得まで時間がかかるものを復帰させる方法が分からないので、ホーム組を仕方なく登録しておく
            owner.isStartup = true;

            owner.SetCharacter(Singleton<TownManager>.I.GetCarpenter(owner));
            owner.ProgressSlider.value = 0.0f;

            Singleton<TownManager>.I.RefreshTownInfo();
        }else
        {
            string _modelname = string.Empty;
            // Only the exact footprints 1x1, 2x2, 3x2, 3x3 and 4x3 get their own scaffold. Any
            // other size, for example 2x1 or 5x4, falls to the final else and uses the N5xN4
            // model.
            if(1 == owner.GridX && 1 == owner.GridZ)
            {
                _modelname = TownManager.constructModelNames[(int)Building.ConstructionType.Construct_N1xN1];
            }else
            if(2 == owner.GridX && 2 == owner.GridZ)
            {
                _modelname = TownManager.constructModelNames[(int)Building.ConstructionType.Construct_N2xN2];
            }else 
            if(3 == owner.GridX && 2 == owner.GridZ)
            {
                _modelname = TownManager.constructModelNames[(int)Building.ConstructionType.Construct_N3xN2];
            }else
            if(3 == owner.GridX && 3 == owner.GridZ)
            {
                _modelname = TownManager.constructModelNames[(int)Building.ConstructionType.Construct_N3xN3];
            }else
            if(4 == owner.GridX && 3 == owner.GridZ)
            {
                _modelname = TownManager.constructModelNames[(int)Building.ConstructionType.Construct_N4xN3];
            }else                     
            {
                _modelname = TownManager.constructModelNames[(int)Building.ConstructionType.Construct_N5xN4];                            
            }

            owner.CreateModelObject(_modelname);

            owner.isStartup = true;

            Character _character = Singleton<TownManager>.I.GetCarpenter(owner);
            owner.SetCharacter(_character);

            // IsWorking must be set before Start runs. When true, the carpenter's controller is
            // cast to TownCarpenterController, which throws if it is another type.
            if(IsWorking)
            {
                TownCarpenterController _controller = (TownCarpenterController)_character.controller;
                _controller.StartWorking();
            }
            
            owner.ProgressSlider.value = 0.0f;        
            Singleton<TownManager>.I.RefreshTownInfo();
        }
    }

    public override IState Update ()
    {
        if(!owner.isStartup)
            return this;

        if(null == owner.Info)
        {
            if(owner.ProgressObject.activeInHierarchy)
                owner.ProgressObject.SetActive(false);

            return this;
        }

        // A null or empty rest time hides the progress object and leaves the building waiting in
        // this state without completing.
        if(string.IsNullOrEmpty(owner.Info.buildRestTime))
        {
            if(owner.ProgressObject.activeInHierarchy)
                owner.ProgressObject.SetActive(false);

            return this;
        }

        if(!owner.ProgressObject.activeInHierarchy)
            owner.ProgressObject.SetActive(true);


        // Remaining time is the server rest time minus the wall-clock time since
        // ConstructStartTime. Example: rest "00:10:00" and 4 minutes elapsed gives 6 minutes; with
        // GetBuildingInfo().time of 600 the slider is 1 - 360/600 = 0.4.
        System.TimeSpan _timespan = System.TimeSpan.Parse(owner.Info.buildRestTime);
        System.TimeSpan _time = _timespan - new System.TimeSpan(System.DateTime.Now.Ticks - owner.ConstructStartTime.Ticks);            
        owner.ProgressSlider.value = 1 - (float)(_time.TotalSeconds / owner.GetBuildingInfo().time);    
        owner.ProgressLabel.text = TownManager.GetRemainingTimeString(_time);

        // Completion fires once the remaining ticks reach zero or go negative, so a late frame
        // still completes.
        if(0 >= _time.Ticks)
            ComplateConstruct();

        return this;
    }

    public void CancelConstruct()
    {
        if(bCancel)
            return;

        bCancel = true;
        Singleton<TownManager>.I.RequestServerConstructCancelBuilding(owner);   
    }

    public void ComplateNow()
    {
        ComplateConstruct(true);
    }

    /// <summary>
    /// Deselects the building and hides the bar before passing to OnConstructionComplete. Update
    /// passes bNow false and ComplateNow passes true.
    /// </summary>
    private void ComplateConstruct(bool bNow = false)
    {
        Singleton<TownManager>.I.CancelSelectBuilding(owner);        
        owner.ProgressObject.SetActive( false);      
        owner.OnConstructionComplete(bNow);      
    }

    public override void OnSelect ()
    {
        owner.SetSelect(true);
    }

    public override void OnUnselect ()
    {
        owner.SetSelect(false);
    }
}

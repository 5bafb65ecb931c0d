/*
 * Moves the town camera to a building for an action, then hands control back to TownManager. Start
 * freezes camera move and zoom, records the current drag position and polar angles, sets the
 * target angles from the building's yaw, and starts a fade out. Each Update eases the camera
 * toward a point 1.5 units above the building. After one second of DeltaTime3D it fades in, calls
 * OnActionComplete and returns null.
 */
using UnityEngine;
using ID = TownManager.StateID;

public class TownStateActionMove : StateBase<TownManager> 
{
    private const float time = 1.0f;
    public TownManager.ActionMode actionMode;
    private float timer;
    Vector3 startPos = Vector3.zero;
    Polar startPolar = new Polar();	
    Polar endPolar = new Polar();

    public TownStateActionMove(TownManager b):base(b)
    {
        
    }
    
    public override int GetID()
    {
        return (int)ID.ActionMove;
    }

    public Building ActionBuilding { get; set; }

    public override void Start ()
    {
        base.Start();

        timer = 0;

        owner.MainCamera.IsEnableMove 			= false;
        owner.MainCamera.IsEnableZoom 			= false;
        startPos                                = owner.MainCamera.DragEndPos;
        startPolar                              = owner.MainCamera.EditPolar;
        endPolar.d                              = 0.0f;
        endPolar.h                              = ActionBuilding.ModelObject.transform.rotation.eulerAngles.y + 90.0f;
        endPolar.v                              = 75.0f;

        // The two fade arguments add up to 1.0, the same as the move's time constant.
        Singleton<TransitionManager>.I.FadeOut(0.5f,0.5f);
    }
    
    public override IState Update ()
    {
        base.Update();

        if(time <= timer)
        {           
            Singleton<TransitionManager>.I.FadeIn();

            Singleton<TownManager>.I.OnActionComplete(ActionBuilding);                
            return null;
        }

        float _per = timer / time;
        // A cosine ease: at half time the progress is 1 - cos(45°) ≈ 0.29, so the camera starts
        // slowly and speeds up toward the end.
        _per = 1 - Mathf.Cos(Mathf.Deg2Rad * _per * 90);

        owner.MainCamera.DragEndPos = Vector3.Lerp(startPos, ActionBuilding.ModelObject.transform.position + new Vector3(0,1.5f,0),_per);
        owner.MainCamera.EditPolar  = Polar.Lerp(startPolar, endPolar,_per);

        timer += Singleton<TimeManager>.I.DeltaTime3D;
        return this;
    }
}

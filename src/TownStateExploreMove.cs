/*
 * Flies the town camera into a tapped building over 1.7 seconds and then opens the Explore scene.
 * It works like the action move: Start freezes camera input, records the start position and
 * angles, sets the target yaw to the building's yaw plus 60 and narrows endFovY to 30. Each Update
 * eases toward the building position plus cameraOffset. When the time is up it fades in and asks
 * OutGameManager to change scene.
 */
using UnityEngine;
using ID = TownManager.StateID;

public class TownStateExploreMove : StateBase<TownManager> 
{
    private const float time = 1.7f;
    public Building tapBuilding { get; set; }
    private float timer;
    /// <summary>
    /// Added to the building position to give the camera's end point.
    /// </summary>
    Vector3 cameraOffset = new Vector3( 1 , 7 , 0 );
    Vector3 startPos = Vector3.zero;
    Polar startPolar = new Polar();	
    Polar endPolar = new Polar();
    
    public TownStateExploreMove(TownManager b):base(b)
    {
        
    }
    
    public override int GetID()
    {
        return (int)ID.ExploreMove;
    }
    
    public override void Start ()
    {
        base.Start();

        timer = 0;
        owner.MainCamera.IsEnableMove 			= false;
        owner.MainCamera.IsEnableZoom 			= false;
        startPos                                = owner.MainCamera.DragEndPos;
        startPolar                              = owner.MainCamera.EditPolar;
        endPolar.d                              = 0.0f;
        endPolar.h                              = tapBuilding.ModelObject.transform.rotation.eulerAngles.y + 60.0f;
		endPolar.v                              = 70.0f;
        owner.MainCamera.endFovY = 30.0f;
        // 1.19 + 0.51 = 1.7, which matches the time constant of the move.
        Singleton<TransitionManager>.I.FadeOut(1.19f,0.51f);
    }
    
    public override IState Update ()
    {
        base.Update();

        if(time <= timer)
        {                
            Singleton<TransitionManager>.I.FadeIn();

            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Explore);
            return null;
        }

        float _per =  timer / time;
        _per = 1 - Mathf.Cos(Mathf.Deg2Rad * _per * 90);

        // Uses the same cosine ease as the action move: at 0.85 s the progress is about 0.29 of
        // the way.
        owner.MainCamera.DragEndPos =  Vector3.Lerp(startPos, tapBuilding.ModelObject.transform.position + cameraOffset,_per);
        owner.MainCamera.EditPolar  = Polar.Lerp(startPolar, endPolar,_per);

        timer += Singleton<TimeManager>.I.DeltaTime3D;
        return this;
    }
}  	

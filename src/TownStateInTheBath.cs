/*
 * Runs the bath scene for a building through a small step machine. Start attaches an invisible
 * collider under the building's model and calls SetupBath. Once the colour-in finishes, the talk
 * opens and the step becomes Talk, and closing the talk sets Idle. In Idle a mouse press fades
 * out, switches to the town Idle state and fades back in. OnExit undoes the setup and gives camera
 * control back.
 */
using UnityEngine;
using ID = TownManager.StateID;

public class TownStateInTheBath : StateBase<TownManager> 
{
    public Building targetBuilding;
    enum Step
    {
        SceneIn,
        Talk,
        Idle,
        FadeOut,
    }

    private Step step;
    private GameObject bathSole;

    public TownStateInTheBath(TownManager b):base(b)
    {
    }

    public override int GetID()
    {
        return (int)ID.InTheBath;
    }

    public override void Start ()
    {
        // A 4x1x4 box collider on the Stage layer, placed just above the model's origin. It is
        // removed in OnExit.
        bathSole = new GameObject("BathSole");
        bathSole.AddComponent<BoxCollider>();
        bathSole.transform.parent = targetBuilding.ModelObject.transform;
        bathSole.transform.localPosition = new Vector3(1, 0.2f, -1);
        bathSole.transform.localScale = new Vector3(4, 1f, 4);
        bathSole.layer = LayerMask.NameToLayer("Stage");
        owner.SetupBath(targetBuilding);

        Singleton<TransitionManager>.I.ColorIn(Color.white, 0.0f, 1.0f, null, () => {

            Singleton<UIManager>.I.CommonUI.OpenTalk("test",owner.gameObject,
                delegate ()
            {
                step = Step.Idle;
            }
            );
            step = Step.Talk;
        });
        
        // The step stays SceneIn until the colour-in callback moves it to Talk.
        step = Step.SceneIn;
    }

    public override IState Update()
    {
        switch (step) {
        case Step.SceneIn:
            break;
        case Step.Talk:
            break;
        case Step.Idle:
            if (Input.GetMouseButtonDown(0)) {
                // The step moves to FadeOut before the fade starts, so later clicks do not start a
                // second fade.
                step = Step.FadeOut;
                Singleton<TransitionManager>.I.ColorOut(Color.white, 0.0f, 1.0f, null, () => {
                    owner.State.SetState(new TownStateIdle(owner),true);
                    Singleton<TransitionManager>.I.ColorIn(Color.white, 0.0f, 1.0f, null, null);
                });
            }
            break;
        case Step.FadeOut:
            break;
        }
    
        return this;
    }

    /// <summary>
    /// Runs on any exit. It clears the bath setup, destroys the collider, resets the camera and
    /// turns move and zoom back on.
    /// </summary>
    public override void OnExit(IState next_state)
    {
        base.OnExit(next_state);
        owner.CleanupBath();
        Object.Destroy(bathSole);
        owner.MainCamera.SetDefault();
        owner.MainCamera.IsEnableMove = true;
        owner.MainCamera.IsEnableZoom = true;
    }
}

/*
 * Plays the area-clear talk and then leaves for the Area scene. Start hides the main and UI
 * cameras and opens the talk. When the talk finishes, it fades to white over 2 seconds and then
 * waits a further 2 seconds. After that it restores the cameras, records the talk as seen and
 * changes scene.
 */
using UnityEngine;
using ID = TownManager.StateID;

public class TownStateAppearEvent : StateBase<TownManager> 
{
    public TownStateAppearEvent(TownManager b):base(b)
    {
    }

    public override int GetID()
    {
        return (int)ID.AppearEvent;
    }

    public override void Start ()
    {
        owner.MainCamera.gameObject.SetActive( false );
        Singleton<UIManager>.I.UICamera.camera.enabled = false;
        Singleton<TransitionManager>.I.ColorIn( new TransitionManager.TransitionInfo() );

        owner.m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk( "talk_area_01_clear", owner.gameObject,
        delegate()
        {
            Singleton<TransitionManager>.I.ColorOut(new TransitionManager.TransitionInfo(){ color = Color.white, time = 2.0f, onComplete = delegate()
            {
                // The empty onupdate makes this tween a 2-second wait before the oncomplete
                // cleanup runs.
                iTween.ValueTo( owner.gameObject, iTween.Hash( "from", 0, "to", 1, "time", 2, "onupdate", (System.Action<float>)delegate(float v)
                {

                },
                "oncomplete",(System.Action)delegate()
                {
                    owner.m_Talk.Destroy();
                    owner.MainCamera.gameObject.SetActive( true );
                    Singleton<UIManager>.I.UICamera.camera.enabled = true;
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk( "talk_area_01_clear" );
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                }
                ) );
            }});
        }
        );

        // Auto-destroy is switched off so the talk stays alive until the oncomplete handler
        // destroys it explicitly.
        owner.m_Talk.m_AutoDestroy = false;
    }
}	

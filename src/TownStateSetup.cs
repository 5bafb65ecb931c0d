/*
 * Prepares the town when it loads. Start sets a global shader colour and plays the town's BGM.
 * Update begins in the Setup step, which is the enum's first value. It places the camera at the
 * origin, or offset by (6,0,1) when IsTutorial reports "town_build_start" as false, fades in from
 * white and switches to the Idle state. The FadeIn and Next steps stop a polar tween on a mouse
 * press and hand over the end polar. They then go to ExploreAppear when the explore tutorial is
 * enabled, and to Idle otherwise.
 */
using UnityEngine;
using ID = TownManager.StateID;

public class TownStateSetup : StateBase<TownManager>
{
	private enum Step
	{
		Setup,
		FadeIn,
		Next,
		Max,
	}
	private Step step;
	private Polar endPolar = new Polar();
	private Polar startPolar = new Polar();
    
    public TownStateSetup(TownManager b):base(b)
    {
        
    }
    
    public override int GetID()
    {
        return (int)ID.Setup;
    }
	
    public override void Start ()
    {       
		Shader.SetGlobalColor("_BackGroundMulColor", Color.white);
		try
		{
			// Enum.Parse throws on a null or unknown bgmName; the catch below covers both.
			SoundManager.BGM bgm = (SoundManager.BGM) System.Enum.Parse(typeof(SoundManager.BGM), owner.Data.bgmName);
			Singleton<SoundManager>.I.Play(bgm, true, null, false);
		}
		catch
		{
			// Any failure to parse or play falls back to the default Town BGM.
			Singleton<SoundManager>.I.Play(SoundManager.BGM.Town, true, null, false);
		}
    }

    
    public override IState Update ()
    {
	    switch(step)
	    {
			case Step.Setup:
				if(true == Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_start"))
				{
					owner.MainCamera.DragEndPos = owner.MainCamera.lookPosition = owner.MainCamera.lookPositionEnd = Vector3.zero;
				}
				else
				{
					Vector3 vsub = new Vector3(6,0,1);
					owner.MainCamera.DragEndPos = owner.MainCamera.lookPosition = owner.MainCamera.lookPositionEnd = Vector3.zero + vsub;
				}

				Singleton<TransitionManager>.I.ColorIn(Color.white,0,1.0f,null,null);
				{
                // The switch to Idle goes through SetState directly, while this Update still
                // returns this afterwards.
                owner.State.SetState(new TownStateIdle(owner),true);
                }
				
				break;
			case Step.FadeIn:
				if(Input.GetMouseButton(0))
				{
					iTween.StopByName(owner.gameObject,"ValueToPolar");	
					step = Step.Next;
				}
				break;
			case Step.Next:
			      owner.MainCamera.IsPolarDirect = false;
			      // endPolar is assigned through Clone rather than as the field itself.
			      owner.MainCamera.endPolar = (Polar)endPolar.Clone();
                  if( Singleton<GlobalDataManager>.I.EnableExploreTutorialTown )
                  {
                      return new TownStateExploreAppear( owner );
                  }

				return new TownStateIdle(owner);
		}
		
	    return this;
    }
	
    private void OnCompleteFadeIn()
    {
    }
}

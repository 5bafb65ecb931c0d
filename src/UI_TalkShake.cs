/*
 * Moves its own GameObject with one named iTween according to a Mode, using the ShakeInfo set up
 * for that mode. Each SetShakeMode first stops the current motion and puts the object back at
 * local zero. QUAKE_H, QUAKE_V and FURY loop until the next SetShakeMode or StopShake; COLD plays
 * once and then resets itself; FUWA ping-pongs toward a position with easing; NONE only stops.
 */
using System;
using UnityEngine;

public class UI_TalkShake : MonoBehaviour
{
	/// <summary>
	/// unitVector is the shake amount for the shake modes and the target local position for FUWA;
	/// easeType is read only by FUWA.
	/// </summary>
	[Serializable]
	public class ShakeInfo
	{
		public float duration;
		public Vector3 unitVector;
		public iTween.EaseType easeType;
	}

	[SerializeField]
	public ShakeInfo ShakeQuake_H;
	
	[SerializeField]
	public ShakeInfo ShakeQUake_V;
	
	[SerializeField]
	public ShakeInfo ShakeFury;
	
	[SerializeField]
	public ShakeInfo ShakeCOLD;
	
	[SerializeField]
	public ShakeInfo ShakeFUWA;

	/// <summary>
	/// Every mode uses this one tween name, so a single StopByName cancels whichever motion is
	/// running.
	/// </summary>
	private string mEaseNameShake = "shake";

	public enum Mode
	{
		NONE = 0,
		QUAKE_H,
		QUAKE_V,
		FURY,
		COLD,
		FUWA,
	}

	public void SetShakeMode(Mode mode)
	{
		this.StopShake();
		
		ShakeInfo info = null;
		
		// Used only by COLD, whose one-shot shake would otherwise leave the object where the shake
		// ended.
		Action onComplete = delegate()
		{
			this.StopShake();
		};
		
		switch (mode)
		{
        case Mode.QUAKE_H:
			{
				info = this.ShakeQuake_H;
				
				iTween.ShakePosition(this.gameObject, 
				                     iTween.Hash("name", mEaseNameShake,
				                     			 "time", info.duration,
				                     			 "amount", info.unitVector,
				                     			 "islocal", true,
				                     			 "looptype", iTween.LoopType.loop));
			}
			break;
		case Mode.QUAKE_V:
			{
				info = this.ShakeQUake_V;
				
				iTween.ShakePosition(this.gameObject, 
				                     iTween.Hash("name", mEaseNameShake,
				                     			 "time", info.duration,
				                     			 "amount", info.unitVector,
				                     			 "islocal", true,
				                     			 "looptype", iTween.LoopType.loop));
			}
			break;
		case Mode.FURY:
			{
				info = this.ShakeFury;
				
				iTween.ShakePosition(this.gameObject, 
				                     iTween.Hash("name", mEaseNameShake,
				                     			 "time", info.duration,
				                     			 "amount", info.unitVector,
				                     			 "islocal", true,
				                     			 "looptype", iTween.LoopType.loop));
			}
			break;
        case Mode.COLD:
            {
                info = this.ShakeCOLD;

                iTween.ShakePosition(this.gameObject,
                                     iTween.Hash("name", mEaseNameShake,
                                                 "time", info.duration,
                                                 "amount", info.unitVector,
                                                 "islocal", true,
                                                 "oncomplete", onComplete));
            }
            break;
		case Mode.FUWA:
			{
				info = this.ShakeFUWA;

				iTween.MoveTo(this.gameObject,
                              iTween.Hash("name", mEaseNameShake,
                                          "position", info.unitVector,
                                          "time", info.duration,
                                          "islocal", true,
                                          "looptype", iTween.LoopType.pingPong,
                                          "easetype", info.easeType));
			}
			break;
        default:
			break;
		}
	}
	
	/// <summary>
	/// Resets the position to local zero, so the object is expected to rest at its parent's origin.
	/// </summary>
	public void StopShake()
	{
		iTween.StopByName(this.gameObject, mEaseNameShake);

        this.gameObject.transform.localPosition = Vector3.zero;
	}
}

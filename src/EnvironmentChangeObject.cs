/*
 * Shows the object's env_night child when the current stage map's time zone is evening, night,
 * dark or Fushigi. In any other time zone the object is left as placed.
 */
using UnityEngine;

public class EnvironmentChangeObject : PlacementObject {

	[SerializeField]
	private Refer.TimeZone timeZone = Refer.TimeZone.Mid_daytime;

	protected override void Start()
	{
		base.Start();
		timeZone = Singleton<StageManager>.I.CurrentStage.map.TimeZone1;
		if (Singleton<InGameManager>.I.IsHardMode ()) {
			timeZone = Singleton<StageManager>.I.CurrentStage.map.TimeZone1;
		}
		switch (timeZone) {
		case Refer.TimeZone.Evening:
		case Refer.TimeZone.Night:
		case Refer.TimeZone.Dark:
		case Refer.TimeZone.Fushigi:
			var enviroment = myTransform.Find ("env_night");
			if (enviroment != null) {
				enviroment.gameObject.SetActive (true);
			}
			break;
		}
	}
}

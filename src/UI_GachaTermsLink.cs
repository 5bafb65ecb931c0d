/*
 * Opens one of three agreement notification pages, chosen by the pressed object's name, unless the
 * tutorial is running.
 */
using UnityEngine;

public class UI_GachaTermsLink : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	private void OnButton(GameObject pressedObj)
	{
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			// チュートリアル中は外部に飛ばさないようにする
			return;
		}

		// Names other than Terms1 to Terms3 open nothing.
		switch(pressedObj.name)
		{
		case "Terms1":
			Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_Agreement_Play );
			break;
		case "Terms2":
			Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_Agreement_Syotori );
			break;
		case "Terms3":
			Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_Agreement_Kessai );
			break;
		}
	}
}

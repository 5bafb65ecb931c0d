/*
 * Plays a region upgrade in stages through coroutines, each ending with an optional callback. Open
 * shows the "before" animation, waits 1.5 seconds, plays a sound, waits 2 more seconds, then calls
 * back. Close switches to the "after" animation, waits 2 seconds, plays a sound, pops the dialog
 * up from zero scale, keeps it for 2 seconds, hides everything and calls back. CloseNotInformation
 * runs the same animation and sound but shows no dialog and leaves this object active.
 */
using UnityEngine;
using System.Collections;

public class UI_RegionUpgrade : MonoBehaviour 
{
	[SerializeField]
	private Animator regionupBeforAnimator;
	[SerializeField]
	private Animator regionupAfterAnimation;
	
	[SerializeField]
	private GameObject dialogObject;


	public void Open(System.Action onComplete)
	{
		// The dialog is hidden here so it appears only during Close.
		dialogObject.SetActive(false);
		gameObject.SetActive(true);
		StartCoroutine(OpenImp(onComplete));
	}
	
	IEnumerator OpenImp(System.Action onComplete)
	{
		regionupBeforAnimator.gameObject.SetActive(true);
		regionupAfterAnimation.gameObject.SetActive(false);
		regionupBeforAnimator.Play("scale_before");
		
		//movie再生前待ち
		yield return new WaitForSeconds(1.5f);
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.get1, false, 0.0f);

		yield return new WaitForSeconds(2.0f);

		if(onComplete != null)
		{
			onComplete();
		}
	}
	
	public void Close(System.Action onComplete)
	{
		StartCoroutine(CloseImp(onComplete));
	}
	
	IEnumerator CloseImp(System.Action onComplete)
	{
		regionupBeforAnimator.gameObject.SetActive(false);
		regionupAfterAnimation.gameObject.SetActive(true);
		regionupAfterAnimation.Play("scale_after");
		
		//movie再生前待ち
		yield return new WaitForSeconds(2.0f);
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.build, false, 0.0f);

		dialogObject.transform.localScale = Vector3.zero;
		dialogObject.SetActive(true);
		// When the scale tween ends, the child panels are refreshed. The dialog is reset to full
		// scale and hidden 2 seconds later, whether or not the tween finished.
		iTween.ScaleTo( dialogObject, iTween.Hash( "scale", Vector3.one, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", (System.Action)(()=>
        {
            UIPanel[] panels = dialogObject.GetComponentsInChildren<UIPanel>();
            foreach( UIPanel p in panels )
            {
                p.Refresh();
            }
        }) ) );

		yield return new WaitForSeconds(2.0f);
		dialogObject.transform.localScale = Vector3.one;
		dialogObject.SetActive(false);
		gameObject.SetActive(false);

		if(onComplete != null)
		{
			onComplete();
		}

	}
	
	public void CloseNotInformation(System.Action onComplete)
	{
		StartCoroutine(CloseNotInformationImp(onComplete));
	}
	
	IEnumerator CloseNotInformationImp(System.Action onComplete)
	{
		regionupBeforAnimator.gameObject.SetActive(false);
		regionupAfterAnimation.gameObject.SetActive(true);
		regionupAfterAnimation.Play("scale_after");
		
		//movie再生前待ち
		yield return new WaitForSeconds(2.0f);
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.build, false, 0.0f);

		if(onComplete != null)
		{
			onComplete();
		}

	}
	
}

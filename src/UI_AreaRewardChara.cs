/*
 * Shows a reward character. OpenImp loads the unit's card model, instantiates the logo prefab
 * under the out-game manager and spawns the character inside it. It then plays the logo's "IN"
 * animation and scales the message in. isOpen turns true only when that scale tween finishes, so
 * OnButton ignores presses until then. Close plays "OUT" and then calls the callback stored by
 * Open. The logo object is destroyed only in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 再探索のキャラドロップ
/// </summary>
public class UI_AreaRewardChara : MonoBehaviour
{
	[SerializeField]
	GameObject	messageObject		= null;
	[SerializeField]
	UILabel		messageLabel		= null;
	[SerializeField]
	float		delayTimeMessage	= 0.0f;

	/// <summary>
	/// Created by OpenImp and owned by this component. Close leaves it alive; only OnDestroy
	/// removes it.
	/// </summary>
	GameObject		logoObject		= null;
	Animation		logoAnimation	= null;
	System.Action	completeCallback= null;
	/// <summary>
	/// Gates OnButton. It is false from Open until the message tween completes, and false again
	/// from the start of Close.
	/// </summary>
	bool			isOpen			= false;


	void OnDestroy()
	{
		if(null != logoObject)
		{
			GameObject.Destroy(logoObject);
			logoObject = null;
		}
		completeCallback = null;
	}


	/// <summary>
	/// 開く
	/// </summary>
	public void Open(UnitModel.Param unit, string message, System.Action onComplete = null)
	{
		// Reset before the coroutine starts, so a button press during the whole opening sequence
		// is ignored.
		isOpen = false;
		StartCoroutine(OpenImp(unit, message, onComplete));
	}


	/// <summary>
	/// 開く
	/// </summary>
	IEnumerator OpenImp(UnitModel.Param unit, string message, System.Action onComplete)
	{
		// Raised while the card model loads and the character is spawned, and lowered again once
		// the character is in place.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		messageObject.SetActive(false);
		completeCallback = onComplete;

		List<CardModel.Param>	cards = new List<CardModel.Param>();
		cards.Add(unit.Card);
		// The card model must finish loading before PopJoinCharacter can build the character from
		// it.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards, null));

		logoObject = GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_chara_reward")) as GameObject;
		logoObject.transform.parent =  Singleton<OutGameManager>.I.transform;

		Transform	completeLogo	= logoObject.transform.FindChild("logo_chara_reward");
		Transform	positionChara	= completeLogo.FindChild("base").FindChild("posision");
		Player		chara			= Singleton<CharacterManager>.I.PopJoinCharacter(unit, Vector3.zero, Quaternion.identity, positionChara.gameObject.layer);
		chara.StateContext.SetState(null);
		chara.transform.parent			= positionChara;
		// The offset and 180 degree Y rotation are local to the "posision" child, so the character
		// faces back toward the logo's front.
		chara.transform.localPosition	= new Vector3(0.0f, 0.0f, -0.5f);
		chara.transform.localScale		= Vector3.one;
		chara.transform.localRotation	= Quaternion.Euler(0.0f, 180.0f, 0.0f);
		chara.HideWeapon();
		// The unlit shader is applied from the character's OnStart callback rather than
		// immediately.
		chara.OnStart = ()=>
		{
			chara.SetupUnlitShader();
		};
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Areaclear, false);

		logoAnimation = completeLogo.GetComponent<Animation>();
		logoAnimation.Play("IN");
		// Polls once per frame, so the message appears only after "IN" has finished.
		while(logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		// Trims the text and turns literal backslash-n pairs into line breaks, so "A\nB" stored as
		// text shows as two lines.
		messageLabel.text = message.Trim().Replace("\\n","\n");
		messageObject.SetActive(true);
		// Starts from zero scale and grows to one over delayTimeMessage seconds.
		messageObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(
			messageObject,
			iTween.Hash(new object[]{"scale",Vector3.one,"islocal",true,"time",delayTimeMessage,"oncomplete",(System.Action)(()=>
			{
				isOpen = true;
			})})
		);
	}

	
	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		StartCoroutine(CloseImp());
	}


	/// <summary>
	/// 閉じる
	/// </summary>
	IEnumerator CloseImp()
	{
		isOpen = false;
		messageObject.SetActive(false);
		logoAnimation.Play("OUT");
		while(logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		// Runs only after "OUT" finishes playing.
		if(null != completeCallback)
		{
			completeCallback();
		}
	}


	/// <summary>
	/// ボタンのイベント
	/// </summary>
	void OnButton()
	{
		if(false == isOpen)
		{
			return;
		}
		Close();
	}
}

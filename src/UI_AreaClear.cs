/*
 * Plays an area-clear presentation: Open loads the unit's card model, spawns a logo prefab with
 * the character posed inside it, plays its IN animation and then pops up a message naming the
 * card. isOpen becomes true only when the pop-up tween finishes, and OnButton ignores input until
 * then. Close plays the OUT animation, then runs the callback passed to Open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_AreaClear : MonoBehaviour
{
    [SerializeField]
    GameObject messageObject;
    GameObject logoObject;
    Animation logoAnimation;

    [SerializeField]
    UILabel messageLabel;

    System.Action completeCallback;

    bool isOpen;


    void OnDestroy()
    {
        if (null != logoObject)
        {
            Destroy(logoObject);
            logoObject = null;
        }
        completeCallback = null;
    }

    public void Open(UnitModel.Param unit, Action onComplete = null)
    {
        isOpen = false;
        StartCoroutine(OpenImp(unit, onComplete));
    }

    IEnumerator OpenImp(UnitModel.Param unit, Action onComplete)
    {
        // Held on while models load and the logo and character are set up, then released once the
        // character is placed.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // メッセージオブジェクトを最初非表示
        messageObject.SetActive(false);
        
        completeCallback = onComplete;

        List<CardModel.Param> cards = new List<CardModel.Param>();
        cards.Add(unit.Card);

        // 表示するものはロードしておく
        yield return StartCoroutine(
            Singleton<CharacterManager>.I.LoadJoinCardModels(
                cards,
                null)
            );

        logoObject = Instantiate(Resources.Load("Logo/Prefabs/logo_missioncomplete_island")) as GameObject;
        logoObject.transform.parent = Singleton<OutGameManager>.I.transform;

        // The character anchor is found by child names as spelled in the prefab, base then
        // posision.
        Transform completeLogo = logoObject.transform.FindChild("logo_missioncomplete_island");
        Transform positionChara = completeLogo.FindChild("base").FindChild("posision");

        // キャラクタ
        var chara = Singleton<CharacterManager>.I.PopJoinCharacter( unit, Vector3.zero, Quaternion.identity, positionChara.gameObject.layer );
        chara.StateContext.SetState( null, true );

        chara.transform.parent = positionChara;
        chara.transform.localPosition = new Vector3(0, 0, -0.5f);
        chara.transform.localScale = Vector3.one;
        chara.transform.localRotation = Quaternion.Euler(0, 180, 0);
        // The unlit shader setup is deferred to the character's OnStart callback.
        chara.OnStart = () =>
        {
            chara.SetupUnlitShader();
        };

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Areaclear, false);
        

        // イン！
        logoAnimation = completeLogo.GetComponent<Animation>();
        logoAnimation.Play("IN");

        // Polls at each end of frame until IN finishes, so the message appears only after the logo
        // animation is done.
        while (logoAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        messageLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_CLEAR_GET), unit.Card.FullName);
        messageObject.SetActive(true);

        //まとめてポップアップ
        messageObject.transform.localScale = Vector3.zero;
        // The message starts at zero scale and grows to full size over 0.5 s; only then is input
        // accepted.
        iTween.ScaleTo(messageObject, iTween.Hash(
            "scale", Vector3.one,
            "islocal", true,
            "time", 0.5f,
            "oncomplete", (Action)(() =>
            {
                isOpen = true;
            })
        ));
    }

    public void Close()
    {
        StartCoroutine(CloseImp());
    }

    IEnumerator CloseImp()
    {
        messageObject.SetActive(false);
        logoAnimation.Play("OUT");

        while (logoAnimation.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        // The callback is the one stored by Open; OnDestroy clears it.
        if (null != completeCallback)
        {
            completeCallback();
        }

        isOpen = false;
    }

    void OnButton()
    {
        if (!isOpen)
        {
            return;
        }

        Close();
    }
}

/*
 * Shows one featured card's details next to the 3D preview. Setup fills the name, stats and skill
 * windows, loads the bust image and starts a fade into 3D mode. Two display modes swap depth and
 * tint between the bust and the model view using NGUI TweenColor components; each new tween
 * replaces the previous one on the bust. Hide blanks the images while loading, SetupSimple hides
 * every detail part, and Close fades the bust out.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// ガチャ：キャラクター紹介ウィンドウ.
/// </summary>
public class UI_GachaCharaInformation : MonoBehaviour {
    /// <summary>
    /// 背景スプライト.
    /// </summary>
    [SerializeField]
    private UISprite bg = null;

    /// <summary>
    /// 紹介ボタン.
    /// </summary>
    public GameObject button = null;

    /// <summary>
    /// 呼び出し施設のパネル.
    /// </summary>
    public UIPanel panel = null;

    /// <summary>
    /// キャラクターバストアップ表示用.
    /// </summary>
    public UITexture bastup = null;

    /// <summary>
    /// キャラモデル表示用テクスチャ.
    /// </summary>
    public UITexture modelView = null;

    /// <summary>
    /// キャラモデル台座
    /// </summary>
    public UISprite modelBasePlate = null;

    /// <summary>
    /// キャラクター名ウィンドウ.
    /// </summary>
    public UI_GachaCharaNameWindow nameWindow = null;

    /// <summary>
    /// キャラクターパラメータウィンドウ.
    /// </summary>
    public UI_GachaCharaParameterWindow parameter = null;

    /// <summary>
    /// キャラクタースキルウィンドウ.
    /// </summary>
    public UI_GachaCharaSkillWindow skill = null;

    bool isSimple = false;
    /// <summary>
    /// Records which image is in front. Setup resets it to 3D and ChangeDispMode flips it.
    /// </summary>
    private bool is3D = true;

    /// <summary>
    /// セットアップ.
    /// </summary>
    public void Setup( GachaMaster.CardAd card )
    {
        // The name window receives this panel before its own setup.
        nameWindow.panel = panel;
        nameWindow.Setup( card );
        parameter.Setup( card );
        skill.Setup( card );

        // 汎用画像キャッシュからバストアップ用リソースを取得して表示を更新する
        // NOTE ガチャではバストアップはResourceManagerで読み込み済みのため、独立してセットアップも問題ない
        // NOTE 1秒程度見切れたタイミングで表示を行うので、コールバック待ちする必要もない
        bastup.mainTexture = Singleton<ResourceManager>.I.Load( CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Bust, card.cId ) ) as Texture2D;
        is3D = true;
        // A starting alpha of 0 lets the bust fade in from invisible to the dimmed 3D-mode tint.
        SetupDisp3D( new Color(1, 1, 1, 0));

        isSimple = false;
    }

    public void Hide()
    {
        // Only alpha is cleared here. Setup brings the bust back through its tween and the model
        // view by resetting its colour.
        bastup.alpha = 0.0f;
        modelView.alpha = 0.0f;

        nameWindow.Close();
    }

    public void SetupSimple()
    {
        nameWindow.Close();
        parameter.Close();
        skill.Close();

        bastup.gameObject.SetActive( false );
        modelView.gameObject.SetActive( false );
        modelBasePlate.gameObject.SetActive( false );

        // Moves the button up to y -84 for the compact layout.
        button.transform.localPosition = new Vector3( 0, -84, 0 );

        isSimple = true;
    }

    public void ChangeDispMode()
    {
        if ( is3D )
        {
            SetupDisp2D();
        }
        else
        {
            SetupDisp3D( new Color(1, 1, 1, 1));
        }
        is3D = !is3D;
    }

    private void SetupDisp3D(Color startColor)
	{
		// Any old TweenColor is destroyed before a new one is added, so a single tween drives the
		// bust's colour.
		TweenColor tweenColor = bastup.gameObject.GetComponent<TweenColor>();
        if ( tweenColor != null )
        {
            Destroy( tweenColor );
        }

        tweenColor = bastup.gameObject.AddComponent<TweenColor>();
        tweenColor.from = startColor;
        // The bust dims to 0.23 grey over half a second, while the model and plate are set to full
        // white.
        tweenColor.to = new Color( 0.23f, 0.23f, 0.23f, 1 );
        tweenColor.duration = 0.5f;
		bastup.color = startColor;
		tweenColor.SetStartToCurrentValue();
		tweenColor.PlayForward();
		
        modelView.color = new Color( 1, 1, 1, 1 );
        modelBasePlate.color = new Color( 1, 1, 1, 1 );

        // Model (6) is drawn above plate (5), which is above the bust (4).
        bastup.depth = 4;
        modelView.depth = 6;
        modelBasePlate.depth = 5;
    }

    private void SetupDisp2D()
    {
        TweenColor tweenColor = bastup.gameObject.GetComponent<TweenColor>();
        if ( tweenColor != null )
        {
            Destroy( tweenColor );
        }

        tweenColor = bastup.gameObject.AddComponent<TweenColor>();
        tweenColor.from =new Color( 0.23f, 0.23f, 0.23f, 1 );
        tweenColor.to = new Color( 1, 1, 1, 1 );
        tweenColor.duration = 0.5f;

        // 2D mode reverses this: the bust brightens to white at depth 6, while model and plate are
        // dimmed to 0.23 grey behind it.
        modelView.color = new Color( 0.23f, 0.23f, 0.23f, 1 );
        modelBasePlate.color = new Color( 0.23f, 0.23f, 0.23f, 1 );

        bastup.depth = 6;
        modelView.depth = 5;
        modelBasePlate.depth = 4;
    }


    /// <summary>
    /// 閉じる処理.
    /// </summary>
    public void Close( Action onComplete )
    {
        TweenColor tweenColor = bastup.gameObject.GetComponent<TweenColor>();
        if ( tweenColor != null )
        {
            Destroy( tweenColor );
        }

        tweenColor = bastup.gameObject.AddComponent<TweenColor>();
        tweenColor.from = new Color( 1, 1, 1, 0.5f );
        tweenColor.to = new Color( 1, 1, 1, 0 );
        tweenColor.duration = 0.5f;
        // onComplete runs right away, while the 0.5-second fade is still running.
        if ( onComplete != null )
        {
            onComplete();
        }
    }
}

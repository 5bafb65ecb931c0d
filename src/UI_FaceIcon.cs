/*
 * Builds a character portrait icon from NGUI widgets. Setup puts the character texture on the
 * portrait and the mask texture on both frame materials. SetEvol, SetRare, SetElite and SetBG each
 * switch a different decoration according to evolution count, rarity, rank or weapon type. These
 * calls are independent and can come in any order after Setup. The methods are virtual so that a
 * subclass can drive other renderers with the same calls.
 */
using Generic = System.Collections.Generic;
using UnityEngine;





/// <summary>
/// UnityのUIウィジェット、MmaterialのフィールドにInspectorから割り当てているマテリアル
///  - マテリアルを持っていないと差し替え時にマテリアル情報が内部的に初期化される
/// </summary>
public class UI_FaceIcon : MonoBehaviour
{
    [SerializeField] protected UISprite bg = null;
    /// <summary>
    /// Shown only for rarity 5 and above, pulsing its alpha.
    /// </summary>
    [SerializeField] protected UITexture kiraBG = null;
    [SerializeField] protected UITexture frame = null;
    /// <summary>
    /// Used in place of frame from evolution 2 upward.
    /// </summary>
    [SerializeField] protected UITexture frame2 = null;
    [SerializeField] public UISprite eliteFrame = null;
	[SerializeField] protected UITexture chara = null;
	[SerializeField] protected UISprite wingObj = null;
	[SerializeField] protected UISprite wingObj2 = null;
	[SerializeField] protected Material frameMaterial = null;
	[SerializeField] protected Material frameMaterial2 = null;
	[SerializeField] protected GameObject limitBreak = null;
	[SerializeField] protected UIButton btn = null;
	[SerializeField] protected UIButtonMessage btnMsg = null;
	[SerializeField] protected UIButtonScale btnScale = null;

	/// <summary>
	/// materialにキャッシュは内部処理で有るので生テクスチャも別途キャッシュ
	/// </summary>
	[HideInInspector]
	public Texture2D charaTex = null; 
	[HideInInspector]
	public Texture2D maskTex = null; 

	//1枚目設定フラグ
    private bool isFirstSetup = true;

	// Setup で複製したマテリアル
	private Material frameMaterialInstance = null;
	private Material frameMaterial2Instance = null;

	/// <summary>
	/// 顔アイコンのセットアップ
	/// 
	/// </summary>
	/// <param name="charaId">キャラID。非同期で使われます。</param>
	public virtual void Setup(Texture2D chara, Texture2D mask, int charaId = -1)
	{
		//前回のデータはuntilの時に必要なのでキャッシュする
		this.charaTex = chara;
		this.maskTex = mask;

		//インスペクターからMaterialが割り当てられている場合は
		//Instantiateして割り当てる
		if (isFirstSetup)
		{
			if (this.frameMaterial != null)
			{
				this.frameMaterialInstance = (Material)Instantiate(this.frameMaterial);
				this.frame.material = this.frameMaterialInstance;
			}

			if (this.frameMaterial2 != null)
			{
				this.frameMaterial2Instance = (Material)Instantiate(this.frameMaterial2);
				this.frame2.material = this.frameMaterial2Instance;
			}

			this.isFirstSetup = false;
        }

        this.chara.mainTexture = chara;

        if (this.frame != null)
		{
			// Both frames get the same mask, so switching between frame and frame2 in SetEvol
			// needs no new Setup.
			this.frame.material.SetTexture("_MaskTex", mask);
		}
		if (this.frame2 != null)
		{
			this.frame2.material.SetTexture("_MaskTex", mask);
		}
	}

	/// <summary>
	/// Example: evolNum 0 shows frame with no wings. 1 shows frame and wingObj. 2 or more shows
	/// frame2 and wingObj2. Each missing widget is skipped.
	/// </summary>
	public virtual void SetEvol(int evolNum)
	{
		if (this.frame != null)
		{
			this.frame.gameObject.SetActive(evolNum < 2);
		}
		if (this.frame2 != null)
		{
			this.frame2.gameObject.SetActive(evolNum >= 2);
		}
		if (this.wingObj != null)
		{
			this.wingObj.gameObject.SetActive(evolNum == 1);
		}
		if (this.wingObj2 != null)
		{
			this.wingObj2.gameObject.SetActive(evolNum >= 2);
		}
	}

	public virtual void SetRare(int rare)
	{
		// Below 5 the background is hidden, and its TweenAlpha is left in place.
		bool kiraFlg = rare >= 5;
		if (this.kiraBG != null)
		{
			this.kiraBG.gameObject.SetActive(kiraFlg);
			if (kiraFlg)
			{
				var tweenAlpha = this.kiraBG.GetComponent<TweenAlpha>();
				if (tweenAlpha == null)
				{
					tweenAlpha = this.kiraBG.gameObject.AddComponent<TweenAlpha>();
				}
				// Ping-pongs the alpha between 0 and 0.5, each way taking 0.5 s. The tween is
				// added only once and reused on later calls.
				tweenAlpha.from = 0f;
				tweenAlpha.to = 0.5f;
				tweenAlpha.duration = 0.5f;
				tweenAlpha.style = UITweener.Style.PingPong;
			}
		}
	}

    /// <summary>
    /// Ranks 1 to 4 pick one of four frame sprites. Any other rank hides the frame.
    /// </summary>
    public virtual void SetElite(int rank)
    {
        if (this.eliteFrame != null)
        {
            this.eliteFrame.enabled = true;
			switch (rank)
			{
				case 1:
					this.eliteFrame.spriteName = "icn_frame_copper";
					break;
				case 2:
					this.eliteFrame.spriteName = "icn_frame_silver";
					break;
				case 3:
					this.eliteFrame.spriteName = "icn_frame_gold";
					break;
				case 4:
					this.eliteFrame.spriteName = "icn_frame_diamond";
					break;
				default:
					this.eliteFrame.enabled = false;
					break;
			}
        }
    }

    /// <summary>
    /// A weapon type with no case keeps the sprite already set.
    /// </summary>
    public virtual void SetBG(Refer.WeaponType weapon)
	{
		switch (weapon)
		{
			case Refer.WeaponType.Axe:
				this.bg.spriteName = "icn_bg_axe";
				break;
			case Refer.WeaponType.Bow:
				this.bg.spriteName = "icn_bg_bow";
				break;
			case Refer.WeaponType.Glove:
				this.bg.spriteName = "icn_bg_glv";
				break;
			case Refer.WeaponType.Rod:
				this.bg.spriteName = "icn_bg_rod";
				break;
			case Refer.WeaponType.Spear:
				this.bg.spriteName = "icn_bg_lnc";
				break;
			case Refer.WeaponType.Sword:
				this.bg.spriteName = "icn_bg_swd";
				break;
			case Refer.WeaponType.DoubleSword:
				this.bg.spriteName = "icn_bg_wswd";
				break;
			case Refer.WeaponType.RiderLance:
				this.bg.spriteName = "icn_bg_ride";
				break;
		}
	}

	public virtual void SetCharaColor(Color color)
	{
		if (this.chara != null)
		{
			this.chara.color = color;
		}
	}

	public void SetButtonEnable(bool enable)
	{
		if (this.btn != null)
		{
			this.btn.enabled = enable;
		}

		if (this.btnMsg != null)
		{
			this.btnMsg.enabled = enable;
		}

		if (this.btnScale != null)
		{
			this.btnScale.enabled = enable;
		}
	}

	/// <summary>
	/// 覚醒スキルの数を設定する
	/// </summary>
	public void SetLimitBreakBar(int exceedCnt)
	{
		// Each index from 0 to exceedCnt - 1 is passed to SetupRainbow, so 3 sets up segments 0, 1
		// and 2. A count of zero or less leaves the bar exactly as it was.
		if (0 < exceedCnt)
		{
			limitBreak.gameObject.SetActive(true);
			var limitBreakButton = limitBreak.GetComponent<UI_UnitEnhanceTreeMenuLimitBreakButton>();
			for (int i = 0; i < exceedCnt; ++i)
			{
				limitBreakButton.SetupRainbow(i);
			}
		}
	}

    private void Start()
    {
    }

    private void OnDestroy()
    {
        if (this.frameMaterialInstance != null)
        {
            Destroy(this.frameMaterialInstance);
            this.frameMaterialInstance = null;
        }
        if (this.frameMaterial2Instance != null)
        {
            Destroy(this.frameMaterial2Instance);
            this.frameMaterial2Instance = null;
        }
    }

    public void UnloadResource()
    {
    }
}

/*
 * Builds one weapon gacha purchase item in one of two modes. Full mode renders a rotating 3D model
 * of each advertised weapon into a texture; simple mode shows only the button and cost. Setup
 * picks the mode, fills the cost and labels, and wraps the completion action as the button
 * handler. In full mode, Update spins the model and after ten seconds ChangeWeapon cleans it up
 * and builds the next one through the information panel's Close callback; the Prev and Next
 * buttons do the same on demand. Close is the only place the render texture is released.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// ガチャ画面の武器クリスタルアイテム.
/// </summary>
public class UI_GachaWeaponCrystal : UIController
{
	#region SerializeField
	[SerializeField]
	private UISprite bg;

	[SerializeField]
	private int m_SimpleBgHeight;

	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	private UISprite m_SpriteCost;

	[SerializeField]
	private UIButton m_ButtonExec;

	[SerializeField]
	private UI_GachaWeaponInformation information;

	[SerializeField]
	private GameObject modelRoot;

	[SerializeField]
	private GameObject buttonRoot;

	[SerializeField]
	private UISprite m_SpriteRenzokuTen;

	[SerializeField]
	private GameObject rotateNode;

	[SerializeField]
	private Camera modelCamera;

	[SerializeField]
	private UISprite m_SpriteTop;

	[SerializeField]
	private UISprite m_SpriteBottom;

	[SerializeField]
	private UILabel m_LabelDescription;

	[SerializeField]
	private UILabel m_ButtonLabel;

	[SerializeField]
	private UITexture m_TextureButtonOverlay;

	[SerializeField]
	private UI_GachaWeaponResultMulti.NumSprite m_NumJewel;
	#endregion

	public GachaWeaponInfoModel.Param.Info WeaponInfo { get; set; }
	private Weapon weapon;
	private enum Step
	{
		Open,
		Idle,
		Close
	}
	/// <summary>
	/// In Open and Close, Update does nothing; only Idle rotates the model and counts time.
	/// </summary>
	private Step step = Step.Open;
	public Action<UI_GachaWeaponCrystal> m_OnButton;
	private RenderTexture m_RenderTexWeaponModel;
	private float timer;
	/// <summary>
	/// Index into WeaponInfo.weaponAds of the weapon now displayed.
	/// </summary>
	private int dispWeaponInfoId;

	/// <summary>
	/// Set once SetupSimple has run; it stops rotation in Update and switches the Height formula.
	/// </summary>
	private bool isSimple = false;
	private bool m_IsSeparated = false;

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Setup(GachaWeaponInfoModel.Param.Info gm, Action<GachaWeaponInfoModel.Param.Info> onComplete)
	{
		WeaponInfo = gm;
		dispWeaponInfoId = 0;

		// 単発で武器情報がある場合のみ武器情報で設置、それ以外は簡易情報で設置
		if (WeaponInfo.num == 1)
		{
			if (WeaponInfo.weaponAds.Count > 0)
			{
				SetupWeaponInfo(dispWeaponInfoId);
			}
			else
			{
				SetupSimple();
			}
		}
		else
		{
			SetupSimple();
		}

		SetupInfoSprite();


		// The pressed item is ignored; the handler passes the stored WeaponInfo, which ties the
		// press to this item's data.
		m_OnButton = (item) =>
		{
			if(onComplete != null)
			{
				onComplete(WeaponInfo);
			}
		};
	}

	/// <summary>
	/// バナー情報のセットアップ.
	/// </summary>
	public void SetupButtonTexture(AssetModel asset)
	{
		if (m_TextureButtonOverlay != null)
		{
			// Hidden first, so a null asset leaves no overlay from an earlier call.
			m_TextureButtonOverlay.gameObject.SetActive(false);
			if (asset != null)
			{
				m_TextureButtonOverlay.gameObject.SetActive(true);
				m_TextureButtonOverlay.mainTexture = asset.asset as Texture2D;
			}
		}
	}

	/// <summary>
	/// 仕切り表示のセットアップ.
	/// </summary>
	public void SetupSpriteBottom(bool isDisplay)
	{
			m_IsSeparated = isDisplay;
			if (m_SpriteBottom != null)
			{
				m_SpriteBottom.gameObject.SetActive(m_IsSeparated);
			}
	}

	/// <summary>
	/// 武器情報のセットアップ.
	/// </summary>
	private void SetupWeaponInfo(int id)
	{
		step = Step.Open;

		// Created once (512 square, 24-bit depth) and reused across weapon changes; Close releases
		// it.
		if (m_RenderTexWeaponModel == null)
		{
			m_RenderTexWeaponModel = new RenderTexture(512, 512, 24);
			modelCamera.targetTexture = m_RenderTexWeaponModel;
			information.modelView.mainTexture = m_RenderTexWeaponModel;
		}

		weapon = new Weapon();
		weapon.SetupModel(WeaponInfo.weaponAds[id].wId);
		weapon.model.transform.parent = rotateNode.transform;
		weapon.model.transform.localScale = Vector3.one * 100;
		// The ten-thousands digit of the weapon id selects the type: id 123456 gives 123456 /
		// 10000 = 12, and 12 % 10 = 2. Each case places the rotate node and the model by hand.
		switch ((Refer.WeaponType)((WeaponInfo.weaponAds[id].wId / 10000) % 10))
		{
			case Refer.WeaponType.Sword:
			rotateNode.transform.localPosition = new Vector3(0, 65.8f, 5);
			weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
			weapon.model.transform.localPosition = new Vector3(0f, -43f, 00f);
				break;
			case Refer.WeaponType.Glove:
				rotateNode.transform.localPosition = new Vector3(0f, 0, -50);
				weapon.model.transform.localPosition = new Vector3(-18, 62, -8);
				weapon.model.transform.localRotation = Quaternion.Euler(288f, 246.5f, 128.6f);
				// Gloves and double swords have a second model that must be parented and layered
				// too; the -100 y scale mirrors this one vertically.
				weapon.model2.transform.parent = rotateNode.transform;
				weapon.model2.transform.localScale = new Vector3(100, -100, 100);
				weapon.model2.transform.localRotation = Quaternion.Euler(309f, 246.7f, 122.8f);
				weapon.model2.transform.localPosition = new Vector3(-13, 44.1f, 9.2f);
				weapon.model2.layer = LayerMask.NameToLayer("Player");
				break;
			case Refer.WeaponType.Axe:
			rotateNode.transform.localPosition = new Vector3(0, 0, 5);
			weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
			weapon.model.transform.localPosition = new Vector3(0f, 30f, 00f);
				break;
			case Refer.WeaponType.Bow:
			rotateNode.transform.localPosition = new Vector3(0, 0, 5);
			weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
			weapon.model.transform.localPosition = new Vector3(0, 55, 00);
				break;
			case Refer.WeaponType.Spear:
			rotateNode.transform.localPosition = new Vector3(0, -17.6f, 36);
			weapon.model.transform.rotation = Quaternion.Euler(281, 185, 350);
			weapon.model.transform.localPosition = new Vector3(0, 30, 00);
				break;
			case Refer.WeaponType.Rod:
				rotateNode.transform.localPosition = new Vector3(0f, 75f, -23f);
				weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
				weapon.model.transform.localPosition = new Vector3(0, -26, 00);
				break;
		case Refer.WeaponType.DoubleSword:
			rotateNode.transform.localPosition = new Vector3(-4, 27, 10f);
			weapon.model.transform.localPosition = new Vector3(3, -12, 00);
			weapon.model.transform.localRotation = Quaternion.Euler(36, 90, 270);
			weapon.model.transform.localScale = Vector3.one * 150;
			weapon.model2.transform.parent = rotateNode.transform;
			weapon.model2.transform.localPosition = new Vector3(15, 24, 12f);
			weapon.model2.transform.localRotation = Quaternion.Euler(60f, 90f, 270f);
			weapon.model2.transform.localScale = Vector3.one * 150;
			weapon.model2.layer = LayerMask.NameToLayer("Player");
			break;
		case Refer.WeaponType.RiderLance:
			rotateNode.transform.localPosition = new Vector3(0, -30, 120);
			weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
			weapon.model.transform.localPosition = new Vector3(0f, 30f, 00f);
			break;
		default:
			rotateNode.transform.localPosition = new Vector3(0f, 0, 5f);
			weapon.model.transform.rotation = Quaternion.Euler(300, 0, 15);
			weapon.model.transform.localPosition = new Vector3(0f, 0f, 00f);
			break;
		}
		// Only the first model's layer is set here; the cases with a second model set its layer
		// themselves.
		weapon.model.layer = LayerMask.NameToLayer("Player");

		// Starts the information panel's reveal tween for this weapon.
		information.Setup(WeaponInfo.weaponAds[id]);

		step = Step.Idle;

		isSimple = false;
		// Moves the bottom divider to just below the information panel, using the panel's height.
		Vector3 spriteTransform = m_SpriteBottom.transform.localPosition;
		spriteTransform.y = -information.Height;
		m_SpriteBottom.transform.localPosition = spriteTransform;
	}

	/// <summary>
	/// 簡易情報のセットアップ.
	/// </summary>
	private void SetupSimple()
	{
		weapon = null;
		step = Step.Idle;

		modelRoot.gameObject.SetActive(false);
		information.gameObject.SetActive(false);
		m_SpriteTop.gameObject.SetActive(false);
		isSimple = true;

		// ビジュアル上の調整
		float difTemp = bg.height - m_SimpleBgHeight;
		buttonRoot.transform.localPosition += new Vector3(0f, difTemp, 0f);
		m_SpriteBottom.transform.localPosition += new Vector3(0f, difTemp, 0f);
		bg.height = m_SimpleBgHeight;
	}


	/// <summary>
	/// テキスト画像情報のセットアップ.
	/// </summary>
	private void SetupInfoSprite()
	{
		GachaWeaponInfoModel.Param.Info gm = WeaponInfo;

		if(gm != null)
		{
			if(m_ButtonLabel != null)
			{
				m_ButtonLabel.gameObject.SetActive(true);
			}

			// ジュエル数をセット
			if (m_NumJewel != null)
			{
				m_NumJewel.Num = gm.crystalNum;
			}

			// 連続表示
			if (m_SpriteRenzokuTen != null)
			{
				m_SpriteRenzokuTen.gameObject.SetActive(true);

				// The continuous sprite stays visible only for an 11-pull count.
				switch(gm.num)
				{
				case 1:		m_SpriteRenzokuTen.gameObject.SetActive(false); break;
				case 11:	/* なにもしない */ break;
				default:	m_SpriteRenzokuTen.gameObject.SetActive(false); break;
				}
			}
		}

		if (m_LabelDescription != null)
		{
			m_LabelDescription.text = gm.description;
		}
	}


	/// <summary>
	/// UnInitialize.
	/// </summary>
	private void CloseCharaInfo(Action onComplete)
	{
		// The model is destroyed before the panel closes, so the next setup starts without it.
		if(weapon != null)
		{
			weapon.CleanupModel();
			weapon = null;
		}

		// The panel's Close calls back at once, so the next weapon is built within the same call.
		information.Close(()=>{
			if(onComplete != null)
			{
				onComplete();
			}
		});
	}

	#region Update
	//------------------------------------------------------------------------------------------------------------------
	// Update
	//------------------------------------------------------------------------------------------------------------------
	private void Update()
    {
		switch (step)
		{
		case Step.Open:
			break;
		case Step.Idle:

			if(isSimple)
			{
				break;
			}

			// Turns 90 degrees per second of accumulated time, which is one full turn every 4
			// seconds.
			rotateNode.transform.localRotation = Quaternion.Euler(0f, timer * 90.0f, 0f);
			// After more than 10 seconds the next weapon is shown; ChangeWeapon resets the timer
			// to 0.
			if (timer > 10.0F)
			{
				ChangeWeapon(true);
			}
			// Advances by the TimeManager's 3D delta time.
			timer += Singleton<TimeManager>.I.DeltaTime3D;

			break;
		case Step.Close:
			break;
		}
	}

	/// <summary>
	/// 武器切り替え.
	/// </summary>
	private void ChangeWeapon(bool isNext = false)
	{
		// Close stops Update from rotating or re-triggering while the swap happens;
		// SetupWeaponInfo returns the step to Idle.
		step = Step.Close;

		if (isNext)
		{
			dispWeaponInfoId++;
		}
		else
		{
			dispWeaponInfoId--;
		}

		// Wraps in both directions: with 3 ads, next from 2 gives 0 and prev from 0 gives 2. With
		// one ad, the same weapon is rebuilt.
		if (dispWeaponInfoId >= WeaponInfo.weaponAds.Count)
		{
			dispWeaponInfoId = 0;
		}
		else if (dispWeaponInfoId < 0)
		{
			dispWeaponInfoId = (WeaponInfo.weaponAds.Count - 1);
		}

		CloseCharaInfo(() =>
		{
			SetupWeaponInfo(dispWeaponInfoId);

			timer = 0.0f;
		});
	}
	//------------------------------------------------------------------------------------------------------------------




	public void Close()
	{
		// In simple mode the weapon and render texture are null, so nothing happens.
		if(weapon != null)
		{
			weapon.CleanupModel();
			weapon = null;
		}

		if (m_RenderTexWeaponModel != null)
		{
			// Detaches the texture from the camera and the view before releasing and destroying
			// it.
			modelCamera.targetTexture = null;
			information.modelView.mainTexture = null;
			m_RenderTexWeaponModel.Release();
			Destroy(m_RenderTexWeaponModel);
			m_RenderTexWeaponModel = null;
		}
	}
	#endregion

	#region call back
	//------------------------------------------------------------------------------------------------------------------
	// call back
	//------------------------------------------------------------------------------------------------------------------

	/// <summary>
	/// ボタン.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// Every name takes the default branch, so any button press runs the handler.
		switch (buttonObj.name)
		{
			default:
				if (m_OnButton != null) m_OnButton(this);
				break;
		}
	}

	public void SetFreeGacha(bool isFree)
	{
		// The cost sprite is hidden when the gacha is free.
		m_SpriteCost.gameObject.SetActive(!isFree);
	}

	/// <summary>
	/// 指を表示.
	/// </summary>
	public void CreateFinger()
	{
		// Points the base class finger helper at the execute button.
		CreateFinger(m_ButtonExec.gameObject);
	}

	public void SetButton( bool state )
	{
		m_ButtonExec.isEnabled = state;
	}

	/// <summary>
	/// 高さ取得.
	/// </summary>
	public float Height
	{
		get
		{
			// Simple mode adds the hidden top sprite's height to the simple background height;
			// full mode uses the background alone.
			return isSimple ? m_SimpleBgHeight + m_SpriteTop.height : bg.height;
		}
	}

	private void OnButtonPrev()
	{
		ChangeWeapon(false);
	}

	private void OnButtonNext()
	{
		ChangeWeapon(true);
	}

	//------------------------------------------------------------------------------------------------------------------
	#endregion
}

/*
 * Floating gauge that is placed over a stage object on the 2D UI every frame, with an optional
 * marker icon and a level number built from digit sprites. DispOn shows the gauge for a given
 * time, which Update counts down with the UI delta time; SetupIcon and SetupLevel set the extra
 * parts. While the gauge or the icon is shown, Update keeps following parent. It hides the gauge
 * once the time runs out or the parent becomes inactive.
 */
using UnityEngine;

public class UI_Life : MonoBehaviour
{
	public enum IconType {
		Boss,
		Warning,
		DeffenceObject,
		DestroyObject,
		Flag,
		FookTarget,
		Transport,
		Max,
		
		None = -1
	}
	
	/// <summary>
	/// Sprite names are in IconType order and are looked up by casting the enum to an index; Max
	/// and None have no entry.
	/// </summary>
	private static readonly string[] IconNames = new string[] {
			"icn_boss"      ,
			"icn_danger"    ,
			"icn_defense"   ,
			"icn_destruct"  ,
			"icn_flag"      ,
			"icn_fookshot"  ,
			"icn_transport",
	};

	[SerializeField]
	private GameObject	exGaugeRoot;
	[SerializeField]
	private exSprite	exGauge;
	[SerializeField]
	private exSprite    exIcon;
	[SerializeField]
	private exSprite    exLevel001;
	[SerializeField]
	private exSprite    exLevel010;
	[SerializeField]
	private exSprite    exLevel100;
	[SerializeField]
	private exSprite    exLevelLv;

	public StageObject parent;
	
	protected float displayTime = 0f;
	protected bool isDisplayGuage		= false;
	protected bool isDisplayIcon		= false;
	
	protected Vector3 labelOffset = Vector3.up * 1f;

	/// <summary>
	/// These fallback sizes are replaced in Start by the HP bars panel size, which is used to keep
	/// the gauge inside the panel.
	/// </summary>
	private float panelWidth = 600;
	private float panelHeight = 800;

	void Start() {
		panelWidth = UIManager.I.HPBarsPanelWidth;
		panelHeight = UIManager.I.HPBarsPanelHeight;
	}

	public void DispOn( float time )
	{
		isDisplayGuage		= true;
		exGaugeRoot.SetActive( true );
		displayTime = time;
	}

	public void DispOff()
	{
		isDisplayGuage		= false;
		exGaugeRoot.SetActive( false );
	}

	void Update() {
		if ( isDisplayGuage || isDisplayIcon )
		{
			// 本人が非アクティブだった場合HPゲージ非表示
			if ((parent != null) && !parent.gameObject.activeInHierarchy)
			{
				DispOff();
				return;
			}
			UpdatePosition();
			
			// DispOff hides only the gauge, so while an icon is shown Update keeps positioning it
			// every frame.
			if ( displayTime <= 0f ) {
				DispOff();
			}
			else {
				displayTime -= TimeManager.I.DeltaTimeUI;
			}
		}

		if (isDisplayIcon)
		{
			if (isDisplayGuage)
			{
				// While the gauge is shown the icon moves 53 units left so both fit; otherwise it
				// goes back to the centre.
				Vector2 offset = exIcon.offset;
				offset.x = -53f;
				exIcon.offset = offset;
			}
			else
			{
				Vector2 offset = exIcon.offset;
				offset.x = 0f;
				exIcon.offset = offset;
			}
		}
	}

	public void UpdatePosition()
	{
		if (!CameraManager.IsValid()) {
			return;
		}
		
		if (null == parent) {
			return;
		}

		// The anchor point is raised above the parent by its Height, because labelOffset is one
		// unit up.
		Vector3 iconPos = parent.myTransform.position + (labelOffset * parent.Height);

		Vector3 pos = CameraManager.I.root3D.camera.WorldToViewportPoint(iconPos);
		// A point behind the camera has negative depth and its viewport coordinates come out
		// mirrored, so x and y are flipped back to the correct side.
		if (pos.z < 0) {
			pos.x = 1f - pos.x;
			pos.y = 1f - pos.y;
		}
		
		if(CameraManager.I.root2D != null)
		{
			//ワールド座標へ変換
			pos = CameraManager.I.root2D.camera.ViewportToWorldPoint(pos);
			pos.z = 0;
			transform.position = pos;
			
			// ゲージがはみ出ないようにする
			float x = transform.localPosition.x;
			float y = transform.localPosition.y;
			// With the default 600 by 800 panel, the local position is clamped to x from -220 to
			// 260 and y from -150 to 360.
			float topY = (panelHeight * 0.5f) - 40f;
			float bottomY = -(panelHeight * 0.5f) + 250f;
			float rightX = (panelWidth * 0.5f) - 40;
			float leftX = -(panelWidth * 0.5f) + 80f;
			
			if(y > topY) {
				y = topY;
			} else if(y < bottomY) {
				y = bottomY;
			}
			if(x > rightX) {
				x = rightX;
			} else if(x < leftX) {
				x = leftX;
			}
			
			transform.localPosition = new Vector3 (x, y, 3.0f);
		}

		if(StageManager.IsValid())
		{
			transform.localScale = new Vector3(StageManager.I.HpBarScale, StageManager.I.HpBarScale, 1.0f);
		}
	}

	public float fillAmount
	{
		// The fill is the gauge's horizontal scale, so a value of 0.5 draws it at half width.
		get { return exGauge.scale.x; }
		set { exGauge.scale = new Vector2(value, exGauge.scale.y); }
	}

	public Color color
	{
		get { return exGauge.color; }
		set { SetGaugeColor(value); }
	}

	public void SetGaugeColor(Color col)
	{
		exGauge.color = col;
	}

	//ボスや警告や守るやぶち壊すのアイコン
	public void SetupIcon(IconType iconType)
	{
		// None, Max and any value outside that range hide the icon.
		if (iconType <= IconType.None || IconType.Max <= iconType)
		{
			exIcon.gameObject.SetActive(false);
			isDisplayIcon = false;
		}
		else
		{
			if (isDisplayIcon)
			{
				// An icon that already shows the same sprite is left unchanged.
				if (exIcon.index == exIcon.atlas.GetIndexByName(IconNames[(int)iconType]))
				{
					return;
				}
			}
			else
			{
				exIcon.gameObject.SetActive(true);
				isDisplayIcon = true;
			}

			exIcon.SetSprite(exIcon.atlas, exIcon.atlas.GetIndexByName(IconNames[(int)iconType]));
			if (iconType == IconType.FookTarget)
			{
				exIcon.gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			}
			else
			{
				exIcon.gameObject.transform.localScale = Vector3.one;
			}
		}
	}

	//ボスレベルを表示
	public void SetupLevel(bool isVisible, int level)
	{
		if (isVisible)
		{
			// The level is clamped to 0..999 so it fits the three digit sprites.
			level = Mathf.Clamp(level, 0, 999);

			// The Lv label sits 30 units left and moves 10 more for each extra digit. Level 123
			// shows the digits 1, 2 and 3 with an offset of -50; level 7 shows only 7, with an
			// offset of -30.
			float offsetX = -30f;

			//レベルの１の位
			exLevel001.gameObject.SetActive(true);
			int n1 = level % 10;			
			exLevel001.SetSprite(exLevel001.atlas, exLevel001.atlas.GetIndexByName("battle_font_" + n1));
			exLevel001.Commit();

			//レベルの１０の位
			if (10 <= level)
			{
				exLevel010.gameObject.SetActive(true);
				int n10 = level / 10 % 10;			
				exLevel010.SetSprite(exLevel010.atlas, exLevel010.atlas.GetIndexByName("battle_font_" + n10));
				exLevel010.Commit();
				offsetX -= 10f;
			}
			else
			{
				exLevel010.gameObject.SetActive(false);
			}
			
			//レベルの１００の位
			if (100 <= level)
			{
				exLevel100.gameObject.SetActive(true);
				int n100 = level / 100 % 10;
				exLevel100.SetSprite(exLevel100.atlas, exLevel100.atlas.GetIndexByName("battle_font_" + n100));
				exLevel100.Commit();
				offsetX -= 10f;
			}
			else
			{
				exLevel100.gameObject.SetActive(false);
			}

			//「Lv」
			exLevelLv.gameObject.SetActive(true);
			Vector2 offset = exLevelLv.offset;
			offset.x = offsetX; 
			exLevelLv.offset = offset;
			return;
		}

		exLevel001.gameObject.SetActive(false);
		exLevel010.gameObject.SetActive(false);
		exLevel100.gameObject.SetActive(false);
		exLevelLv.gameObject.SetActive(false);
	}
}

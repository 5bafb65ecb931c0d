/*
 * Shows a floating score label. Start builds digit sprites from scoreValue. Update then pops the
 * label out at a point projected from 3D, flies it to parentLabel and finally sets IsEnd. The
 * start point is reprojected every frame, so it follows camera motion. Callers set scoreValue,
 * startPosition and parentLabel before Start, then poll IsEnd, since nothing here destroys the
 * object.
 */
using UnityEngine;

using Refer;

public class TimeScoreSub : CachedObject {
	
	/// <summary>
	/// 展開したラベルオブジェクトの親(Star相当)
	/// </summary>
	public GameObject parentLabel {get;set;}
	
	/// <summary>
	/// 加算する秒数
	/// </summary>
	public float scoreValue {get;set;}
	
	/// <summary>
	/// 生成開始位置
	/// </summary>
	public Vector3 startPosition {get;set;}
    [SerializeField] private exSprite sprSign;
    [SerializeField] private exSprite sprV001;
    [SerializeField] private exSprite sprV010;
    [SerializeField] private exSprite sprV100;
    [SerializeField] private exSprite sprComma;
    [SerializeField] private exSprite sprC10;
    [SerializeField] private exSprite sprC01;
    [SerializeField] private exSprite sprSec;

    /// <summary>
    /// Popup progress, rising at 2 per second, so the popup phase lasts 0.5 s and shifts y by up to
    /// -100 units.
    /// </summary>
    private float timeDirection = 0.0f;
    private float eraseRate = 0.0f;

    /// <summary>
    /// Goes from 0 to 1 at 4 per second. The scale follows the sine of it over a half turn, so the
    /// label goes from 0.75 to 0.9 and back within 0.25 s.
    /// </summary>
    private float startScale = 0.0f;

	/// <summary>
	/// このイベントが終了したかどうか
	/// </summary>
	public bool IsEnd {get; private set;}

    private Vector3 startLocalPosition = Vector3.zero;

    /// <summary>
    /// Blend weight from the start point toward parentLabel. It rises at 4 per second once the
    /// popup ends, so the flight takes 0.25 s.
    /// </summary>
    private float rateGetMove = 0.0f;

    // Use this for initialization
    void Awake()
    {
        this.IsEnd = false;
    }

	// Use this for initialization
	void Start ()
    {
        startLocalPosition = this.transform.localPosition;

        this.timeDirection = 0f;
        this.eraseRate = 0f;

        // Digits come from the absolute value: 12.5 gives ones 2, tens 1, hundreds 0, tenths 5 and
        // hundredths 0. Only three integer digits are used, so 1234 shows as 234.
        float value = Mathf.Abs(scoreValue);

        int v001 = (int)value       % 10;
        int v010 = ((int)value/10)  % 10;
        int v100 = ((int)value/100) % 10;

        int c10   = (int)(value * 10f)  % 10;
        int c01   = (int)(value * 100f) % 10;

        this.sprV001.SetSprite(this.sprV001.atlas, this.sprV001.atlas.GetIndexByName("battle_font_" + v001), false);

        //0.xxの場合は、前置を非表示
        if(v010 > 0 || v100 > 0)
        {
            // Each extra leading digit moves the sign 35 units left. Tens is shown whenever
            // hundreds is nonzero, so 105 keeps its middle zero.
            float x = sprSign.transform.localPosition.x;

            sprV010.gameObject.SetActive(true);
            this.sprV010.SetSprite(this.sprV010.atlas, this.sprV010.atlas.GetIndexByName("battle_font_" + v010), false);
            x -= 35f;

            if (v100 > 0)
            {
                sprV100.gameObject.SetActive(true);
                this.sprV100.SetSprite(this.sprV100.atlas, this.sprV100.atlas.GetIndexByName("battle_font_" + v100), false);
                x -= 35f;
            }

            sprSign.transform.localPosition = new Vector3(x, sprSign.transform.localPosition.y, sprSign.transform.localPosition.z);
        }

        //.yyの場合は、後置を非表示
        if (c10 > 0 || c01 > 0)
        {
            // The comma and tenths appear together and push the seconds mark 15 + 35 to the right,
            // and hundredths add another 35. So 12.5 moves it 50 and 12.25 moves it 85.
            float x = sprSec.transform.localPosition.x;

            sprComma.gameObject.SetActive(true);
            x += 15f;

            sprC10.gameObject.SetActive(true);
            this.sprC10.SetSprite(this.sprC10.atlas, this.sprC10.atlas.GetIndexByName("battle_font_" + c10), false);
            x += 35f;

            if (c01 > 0)
            {
                sprC01.gameObject.SetActive(true);
                this.sprC01.SetSprite(this.sprC01.atlas, this.sprC01.atlas.GetIndexByName("battle_font_" + c01), false);
                x += 35f;
            }

            sprSec.transform.localPosition = new Vector3(x, sprSec.transform.localPosition.y, sprSec.transform.localPosition.z);
        }
	}
    
    public Vector3 Get2DStartPosition()
    {
        if (Singleton<CameraManager>.I.root3D != null && Singleton<CameraManager>.I.root2D != null)
        {
            Vector3 pos = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(this.startPosition);
            // A point behind the 3D camera gives a negative z and comes out mirrored, so x and y
            // are flipped back about the screen's centre.
            if (pos.z < 0)
            {
                pos.x = Screen.width - pos.x;
                pos.y = Screen.height - pos.y;
            }

            // z is zeroed so ScreenToWorldPoint returns a point at zero distance from the 2D
            // camera.
            pos.z = 0;

            return Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(pos);
        }

        // Without both cameras it falls back to the local position captured in Start.
        return this.startLocalPosition;
    }

    // Update is called once per frame
    void Update()
    {
        //終了しているときは何もしない
        if(IsEnd) return;
        
        if(this.startScale < 1f)
        {
            this.startScale += 4f * Singleton<TimeManager>.I.DeltaTimeUI;
            if(this.startScale >= 1f)
            {
                this.startScale = 1f;
            }
        }

        //ポップアップの時点
        if (this.timeDirection < 1f)
        {
            this.timeDirection += 2f * Singleton<TimeManager>.I.DeltaTimeUI;
        }
        //移動
        else
        {
            this.rateGetMove += 4f * Singleton<TimeManager>.I.DeltaTimeUI;

            if (this.rateGetMove >= 0.75f)
            {
                this.eraseRate += 16f * Singleton<TimeManager>.I.DeltaTimeUI;
            }

            //移動が終わりかけの頭を削除する
            if (this.rateGetMove >= 1f)
            {
                // This last frame returns before repositioning, so the label stays where the
                // previous frame placed it.
                this.IsEnd = true;
                return;//削除が終わったら抜ける
            }
        }

        if (this.parentLabel != null)
        {
            Vector4 v4 = (Vector4)this.Get2DStartPosition();
            Vector4 v4t = (this.parentLabel.transform.position);

            // Both ends are converted into the parent's local space so they can be blended and
            // assigned to localPosition; transform.parent must exist here.
            v4 = this.transform.parent.worldToLocalMatrix.MultiplyPoint3x4((Vector3)v4);
            v4t = this.transform.parent.worldToLocalMatrix.MultiplyPoint3x4((Vector3)v4t);
            
            // A linear blend by rateGetMove. During the popup it is 0, so only the start point
            // with its y offset counts; at 0.5 the label sits midway.
            v4.x = v4t.x * this.rateGetMove + (v4.x) * (1f - this.rateGetMove);
            v4.y = v4t.y * this.rateGetMove + (v4.y - this.timeDirection * 100f) * (1f - this.rateGetMove);
            v4.z = v4t.z * this.rateGetMove + (v4.z) * (1f - this.rateGetMove);

            this.transform.localPosition = new Vector3(v4.x, v4.y, v4.z);
        }

        //大きさを変更
        float targetScale = Mathf.Lerp(0.75f, 0.9f, Mathf.Sin(Mathf.Deg2Rad * this.startScale * 180f));
        this.transform.localScale = new Vector3(targetScale, targetScale, targetScale);
    }
}

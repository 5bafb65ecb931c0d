/*
 * Shows a floating score number with an optional decimal part, then flies it into parentLabel.
 * Start reads scoreValue once, turns on only the digit sprites it needs and shifts sprPlus and
 * sprSec to fit them. Each Update first raises the number from the projected startPosition, then
 * blends it toward parentLabel while it pulses in scale, cycles hue and fades out. At the end it
 * sets IsEnd and stops moving. scoreValue must be set before Start, and startPosition and
 * parentLabel before the first Update.
 */
using UnityEngine;

/// <summary>
/// スコア獲得UI
/// </summary>
public class AddTimeScore : CachedObject
{
	[SerializeField] exSprite sprPlus;
	[SerializeField] exSprite sprV001;
	[SerializeField] exSprite sprV010;
	[SerializeField] exSprite sprV100;
	[SerializeField] exSprite sprV1000;
	[SerializeField] exSprite sprComma;
	[SerializeField] exSprite sprC10;
	[SerializeField] exSprite sprC01;
	[SerializeField] exSprite sprSec;

	/// <summary>
	/// Progress values: timeDirection is the rise (0 to 1 at 2 per second), rateGetMove is the
	/// flight to the label (4 per second), eraseRate drives the fade, and startScale drives the
	/// pulse, starting from 0.
	/// </summary>
	float timeDirection;
	float colorCounter;
	float eraseRate;
	float startScale;
	float rateGetMove = 0.0f;

	// スタートの場所
	Vector3 startLocalPosition = Vector3.zero;
	public GameObject parentLabel { get; set; }
	public float scoreValue { get; set; }

	// Scoreのスタート地点
	public Vector3 startPosition { get; set; }

	// 終了しているかどうか
	public bool IsEnd { get; private set; }

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		IsEnd = false;
	}

	// Use this for initialization
	void Start()
	{
		startLocalPosition = transform.localPosition;
		timeDirection = 0.0f;
		colorCounter = 0.0f;
		eraseRate = 0.0f;

		// Worked example: scoreValue 12.5 gives v001=2, v010=1, v100=0, v1000=0, c10=5 and c01=0.
		// Only four whole digits and two decimals are read.
		int v001 = (int)scoreValue % 10;
		int v010 = ((int)scoreValue / 10) % 10;
		int v100 = ((int)scoreValue / 100) % 10;
		int v1000 = ((int)scoreValue / 1000) % 10;
		int c10 = ((int)(scoreValue * 10.0f)) % 10;
		int c01 = ((int)(scoreValue * 100.0f)) % 10;

		// 一の位は必ず置く
		sprV001.SetSprite(sprV001.atlas,
			sprV001.atlas.GetIndexByName("battle_font_" + v001), false);

		// プラスマークと十の位の位置
		float x = sprPlus.transform.localPosition.x;

		// The tens sprite is shown whenever any higher digit is non-zero, so 105 shows its middle
		// 0. The plus mark moves 35 left from its set position for each extra digit.
		if ((v010 > 0) || (v100 > 0) || (v1000 > 0))
		{
			x = sprPlus.transform.localPosition.x;

			// 十の位を置く
			sprV010.gameObject.SetActive(true);
			sprV010.SetSprite(sprV010.atlas,
				sprV010.atlas.GetIndexByName("battle_font_" + v010), false);
			x -= 35.0f;

			// 百の位を置く
			if ((v100 > 0) || (v1000 > 0))
			{
				sprV100.gameObject.SetActive(true);
				sprV100.SetSprite(sprV100.atlas,
					sprV100.atlas.GetIndexByName("battle_font_" + v100), false);
				x -= 35.0f;
			}

			// 千の位を置く
			if (v1000 > 0 && sprV1000 != null)
			{
				sprV1000.gameObject.SetActive(true);
				sprV1000.SetSprite(sprV1000.atlas,
					sprV1000.atlas.GetIndexByName("battle_font_" + v1000), false);
				x -= 35.0f;
			}

			Vector3 vecPlus = sprPlus.transform.localPosition;
			vecPlus.x = x;
			sprPlus.transform.localPosition = vecPlus;
		}

		// 小数の桁があれば
		if (((sprSec != null) && (c10 > 0)) || (c01 > 0))
		{
			// SEC文字の座標からスタート
			float xCom = sprSec.transform.localPosition.x;

			// ドット
			sprComma.gameObject.SetActive(true);
			xCom += 15;

			// 小数1桁目を置く
			sprC10.gameObject.SetActive(true);
			sprC10.SetSprite(sprC10.atlas,
				sprC10.atlas.GetIndexByName("battle_font_" + c10), false);
			xCom += 35.0f;

			// 小数２桁目を置く
			if (c01 > 0)
			{
				sprC01.gameObject.SetActive(true);
				sprC01.SetSprite(sprC01.atlas,
					sprC01.atlas.GetIndexByName("battle_font_" + c01), false);
				xCom += 35.0f;
			}

			Vector3 vecCom = sprSec.transform.localPosition;
			vecCom.x = xCom;
			sprSec.transform.localPosition = vecCom;
		}
	}

	// Scoreのスタート地点をUI座標に変換して取得
	public Vector3 Get2DStartPosition()
	{
		// Projects the 3D world point to the screen and back out through the 2D camera. A point
		// behind the camera (z < 0) comes out mirrored, so x and y are flipped back about the
		// screen's centre. If either camera is missing, the local position captured in Start is
		// used instead.
		if (Singleton<CameraManager>.I.root3D != null && Singleton<CameraManager>.I.root2D != null)
		{
			Vector3 ssp = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(startPosition);
			if (ssp.z < 0.0f) { ssp.x = Screen.width - ssp.x; ssp.y = Screen.height - ssp.y; }
			ssp.z = 0.0f;
			return Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(ssp);
		}
		return startLocalPosition;
	}

	// Update is called once per frame
	void Update()
	{
		if (IsEnd)
		{
			return;
		}

		// 経過の加算
		colorCounter += 720.0f * Singleton<TimeManager>.I.DeltaTimeUI;

		// サイズの拡大縮小
		if (startScale < 1.0f)
		{
			// The pulse lasts 0.25 s. Scale is Lerp(1, 3, sin(startScale·180°)), so it peaks at 3
			// when startScale is 0.5 and returns to 1 at 1.
			startScale += 4.0f * Singleton<TimeManager>.I.DeltaTimeUI;

			if (startScale >= 1.0f)
				startScale = 1.0f;
		}

		// 上に上がって、カウンター起動、消して終わり
		if (timeDirection < 1.0f)
		{
			timeDirection += 2.0f * Singleton<TimeManager>.I.DeltaTimeUI;
		}
		else
		{
			// The flight starts only after the 0.5 s rise. From rateGetMove 0.75 the fade runs at
			// 16 per second. Alpha falls once eraseRate passes 0.75 and reaches 0 at 1.0, about
			// when rateGetMove reaches 1.
			rateGetMove += 4.0f * Singleton<TimeManager>.I.DeltaTimeUI;

			if (rateGetMove >= 0.75f)
			{
				eraseRate += 16.0f * Singleton<TimeManager>.I.DeltaTimeUI;
			}
			if (rateGetMove >= 1.0f)
			{
				// The method returns before positioning, so the number stays where it was last
				// placed. Later Updates do nothing.
				IsEnd = true;
				return;
			}
		}

		// __________________________________
		// ■位置決定

		// 移動先のローカル座標取得
		Vector4 saLocal = base.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(Get2DStartPosition());
		Vector4 wpLocal = base.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(parentLabel.transform.position);

		// ローカル座標で移動後の座標を取る
		saLocal.x = (wpLocal.x * rateGetMove) + (saLocal.x * (1 - rateGetMove));
		// Only the start side gets the rise of up to 100 units, and it shrinks as rateGetMove
		// grows. For example, timeDirection 1 and rateGetMove 0.5 give 0.5·target.y + 0.5·(start.y
		// + 100).
		saLocal.y = (wpLocal.y * rateGetMove) + ((saLocal.y + (timeDirection * 100.0f)) * (1 - rateGetMove));
		saLocal.z = (wpLocal.z * rateGetMove) + (saLocal.z * (1 - rateGetMove));

		// ローカル位置適応
		base.transform.localPosition = new Vector3(saLocal.x, saLocal.y, saLocal.z);

		// スケールの反映
		float setScale = Mathf.Lerp(1.0f, 3.0f, Mathf.Sin(Mathf.Deg2Rad * startScale * 180.0f));
		base.transform.localScale = new Vector3(setScale, setScale, setScale);

		// 色の適応
		Color col = RainbowStarIcon.HsvToRgb(colorCounter, 0.25f, 1.0f, (eraseRate > 0.75f) ? 1.0f - (eraseRate - 0.75f) * 4.0f : 1.0f);
		if (sprPlus != null) sprPlus.color = col;
		if (sprV001 != null) sprV001.color = col;
		if (sprV010 != null) sprV010.color = col;
		if (sprV100 != null) sprV100.color = col;
		if (sprC10 != null) sprC10.color = col;
		if (sprC01 != null) sprC01.color = col;
		if (sprSec != null) sprSec.color = col;
		if (sprComma != null) sprComma.color = col;
		if (sprV1000 != null) sprV1000.color = col;
	}
}

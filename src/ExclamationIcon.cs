/*
 * Pop-up icon that hops above parent in screen space, stretching in vertically with overshoot,
 * then fading from the top of the hop. It destroys itself when parent is null, the parent is
 * behind the 3D camera, or the hop falls back to its start height.
 */
using UnityEngine;

public class ExclamationIcon : MonoBehaviour
{
	public Transform parent { get; set; }

	[SerializeField] exSprite spr;
	float velY;
	float jumpY;
	bool isAlpha;

	void Start()
	{
		velY = 200.0f;

		spr.scale = new Vector2(1.0f, 0.0f);

		// Scales spr vertically from (1, 0) to (1, 1) over 0.75 s. easeOutBack briefly overshoots
		// 1.
		iTween.ValueTo(spr.gameObject, iTween.Hash(
			"from", new Vector2(1.0f, 0.0f),
			"to", new Vector2(1.0f, 1.0f),
			"time", 0.75f,
			"easetype", iTween.EaseType.easeOutBack,
			"onupdate", (System.Action<Vector2>)((v) =>
			{
				spr.scale = v;
			})
		));

		transform.localScale = Vector3.one;
	}

	void Update()
	{
		if (!UpdatePosition())
		{
			OnCompleteExclamation();
		}
	}

	bool UpdatePosition()
	{
		if (parent == null) return false;

		Vector3 pos = Singleton<CameraManager>.I.root3D.GetComponent<Camera>().WorldToScreenPoint(parent.position);
		if (pos.z < 0.0f)
		{
			return false;
		}

		// With velY starting at 200 and losing 500 per second, the hop peaks after 0.4 s at 40
		// pixels and lands after 0.8 s. Both use DeltaTime3D, so the hop follows 3D time.
		velY += -500.0f * Singleton<TimeManager>.I.DeltaTime3D;

		//消えたりする処理
		if (!isAlpha && velY <= 0.0f)
		{
			System.Action<float> fn = _v => {
				Color v = spr.color;
				v.a = _v;
				spr.color = v;
			};
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", 1.0f,
				"to", 0.0f,
				"time", 0.5f,
				"onupdate", fn));
			isAlpha = true;
		}

		jumpY += velY * Singleton<TimeManager>.I.DeltaTime3D;

		if (jumpY < 0.0f)
		{
			jumpY = 0.0f;
			return false;
		}

		pos += new Vector3(0.0f, jumpY, 0.0f);
		float clampVal = 16.0f;
		// Keeps the icon at least 16 pixels inside every screen edge.
		if (pos.x < clampVal) pos.x = clampVal; else if (Screen.width - clampVal < pos.x) pos.x = Screen.width - clampVal;
		if (pos.y < clampVal) pos.y = clampVal; else if (Screen.height - clampVal < pos.y) pos.y = Screen.height - clampVal;

		pos.z = 0.0f;

		// UI座標だしてCanvasに落とし込む
		transform.position = Singleton<CameraManager>.I.root2D.GetComponent<Camera>().ScreenToWorldPoint(pos);
		transform.localScale = Vector3.one;

		return true;
	}

	void OnUpdateExclamation(float value)
	{
	}

	void OnCompleteExclamation()
	{
		Destroy(gameObject);
	}
}

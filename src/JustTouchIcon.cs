/*
 * Pop-up icon that hops above parent in screen space, growing its sprite's transform vertically
 * with overshoot and fading from the top of the hop. It is removed once parent is gone, falls
 * behind the 3D camera, or the hop comes back down to zero.
 */
using UnityEngine;

public class JustTouchIcon : MonoBehaviour
{
	public Transform parent { get; set; }

	[SerializeField] exSprite spr;
	float velY;
	float jumpY;
	bool isAlpha;

	void Start()
	{
		velY = 200.0f;

		spr.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		// The pop-in scales the sprite's transform with iTween.ScaleTo, from (1, 0, 1) to one over
		// 0.75 s with easeOutBack.
		iTween.ScaleTo(spr.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.75f, "easetype", iTween.EaseType.easeOutBack));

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

		// The hop rises at 200 and slows by 500 per second: it reaches 40 pixels at 0.4 s and
		// lands at 0.8 s, in 3D time.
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

		// Landing clamps jumpY to 0 and returns false, which makes Update destroy the icon.
		if (jumpY < 0.0f)
		{
			jumpY = 0.0f;
			return false;
		}

		pos += new Vector3(0.0f, jumpY, 0.0f);
		float clampVal = 16.0f;
		// The clamp holds the icon 16 pixels inside the screen, even when the parent's projection
		// falls outside it.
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

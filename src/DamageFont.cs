using UnityEngine;

/// <summary>
/// ダメージ数字の表示. Borrowed from the cache of Common/Prefabs/DamageFont, it shows the value
/// above the hit point in the colour of its kind for a short while and goes back to the cache.
/// </summary>
public class DamageFont : CachedObject
{
	public enum ColorType
	{
		ToEnemy,
		ToUser,
		Heal,
		Poison,
		Burning,
		Bee_Infest,
	}

	private const float LifeTime = 1.0f;

	public int value;
	public ColorType colorType;
	private float timer;

	public static DamageFont Create(int value, ColorType colorType, Vector3 position)
	{
		GameObject prefab = Resources.Load("Common/Prefabs/DamageFont") as GameObject;
		if (prefab == null)
		{
			return null;
		}
		DamageFont font = Singleton<CachedObjectManager>.I.BorrowObject(prefab) as DamageFont;
		if (font == null)
		{
			return null;
		}
		font.transform.position = position;
		font.value = value;
		font.colorType = colorType;
		return font;
	}

	public override void Init()
	{
		timer = LifeTime;
	}

	void Update()
	{
		timer -= Time.deltaTime;
		if (timer <= 0f)
		{
			Release();
		}
	}
}

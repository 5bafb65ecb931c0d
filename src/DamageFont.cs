using UnityEngine;

/// <summary>
/// ダメージ数字の表示. Shows the value above the hit point in the colour of its kind for a short
/// while, then removes itself.
/// </summary>
public class DamageFont : MonoBehaviour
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

	public static DamageFont Create(int value, ColorType colorType, Vector3 position)
	{
		GameObject obj = new GameObject("DamageFont");
		obj.transform.position = position;
		DamageFont font = obj.AddComponent<DamageFont>();
		font.value = value;
		font.colorType = colorType;
		return font;
	}

	void Start()
	{
		Destroy(gameObject, LifeTime);
	}
}

using UnityEngine;

/// <summary>
/// 仮想スティックのパワー表示
/// The charge shown around the virtual stick while it is held: the stick raises it as it is pushed,
/// EndController ends it (fired or not), SetSkillVisible shows or hides the skill mark on it.
/// </summary>
public class PowerController : MonoBehaviour
{
	[SerializeField]
	private UISprite m_SpritePower;
	[SerializeField]
	private GameObject m_SkillObject;

	/// <summary>
	/// 押し込み量 (0 to 1) を表示
	/// </summary>
	public void UpdateController(float power)
	{
		m_SpritePower.gameObject.SetActive(true);
		m_SpritePower.fillAmount = Mathf.Clamp01(power);
	}

	/// <summary>
	/// 終了. isFire is true when the charge was used.
	/// </summary>
	public void EndController(bool isFire)
	{
		m_SpritePower.fillAmount = 0f;
		m_SpritePower.gameObject.SetActive(false);
	}

	public void SetSkillVisible(bool visible)
	{
		m_SkillObject.SetActive(visible);
	}
}

/*
 * Fills the leader-skill and first action-skill labels from a gacha card ad, skipping unassigned
 * labels, and hides itself on Close.
 */
using UnityEngine;

public class UI_GachaCharaSkillWindow : MonoBehaviour {

	[SerializeField]
	private UILabel leader;

	[SerializeField]
	private UILabel action;

	public void Setup(GachaMaster.CardAd card)
	{
		if (leader != null)
		{
			leader.text = card.lsName;
		}
		if (action != null)
		{
			action.text = card.as1Name;
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}

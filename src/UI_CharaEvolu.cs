using UnityEngine;

/// <summary>
/// キャラ進化演出
/// The CharaEvolu and CharaSecondEvolu scenes between two visits to the town: it shows the card
/// that TownManager kept for the evolution, and a tap goes back to the town, whose idle state then
/// tells the result.
/// </summary>
public class UI_CharaEvolu : UIController
{
	[SerializeField]
	private UILabel m_NameLabel;

	public override void Open(System.Action<bool> onComplete)
	{
		TownManager town = Singleton<TownManager>.I;
		CardModel.Param card = town.IsSecondEvolu
			? town.EvolutionCardAfter
			: Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => (o.cId == town.EvoluCardId));
		m_NameLabel.text = card.name;

		base.Open(onComplete);
	}

	private void OnClick()
	{
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town);
	}
}

// Stand-in for the game's API server, the inn's part: the party a new player starts with (the player
// character's card, 10100000, a sword user, carrying its type's default weapon (uwId "0") and leading
// the deck) and the deck edit, which puts the sent units in the hand in the order sent and takes the others
// out of it, moves the tutorial's DeckEdit step on and answers the status with the stock.
using System;
using System.Linq;
using System.Text.Json.Nodes;

partial class GameServer
{
	// The numbers behind the game's App.Network.Error names of the deck routes.
	const int ErrDeckNotUpdate = 151;
	const int ErrDeckNoSetCard = 152;

	const int StarterCardId = 10100000;

	// The card carries what the deck edit shows besides the card's own values: its cost and tribes.
	static JsonObject StarterCard(string ucId)
	{
		JsonObject card = Card(ucId, StarterCardId);
		card["cost"] = 5;
		card["tribeName1"] = string.Empty;
		card["tribeName2"] = string.Empty;
		return card;
	}

	// A deck slot: order 0 is the leader, 0..3 the hand, -1 out of the hand.
	static JsonObject DeckUnit(string ueId, string ucId, string uwId, int order) => new()
	{
		["ueId"] = ueId,
		["ucId"] = ucId,
		["uwId"] = uwId,
		["uaId"] = "0",
		["order"] = order,
	};

	// dn: the deck; ueid0..ueid3: the hand's units by place, "-1" for an empty place.
	Reply UpdateDeck(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonArray decks = user["decks"].AsArray();
		int deckNo = (int?)send["dn"] ?? -1;
		if (deckNo < 0 || deckNo >= decks.Count)
		{
			return Fail(ErrDeckNotUpdate);
		}
		string[] hand = Enumerable.Range(0, 4).Select(i => (string)send["ueid" + i] ?? "-1").ToArray();
		JsonArray units = decks[deckNo]["units"].AsArray();
		string[] placed = hand.Where(ueId => ueId != "-1").ToArray();
		if (placed.Length == 0 || placed.Distinct().Count() != placed.Length || placed.Any(ueId => !units.Any(u => (string)u["ueId"] == ueId)))
		{
			return Fail(ErrDeckNoSetCard);
		}
		foreach (JsonNode unit in units)
		{
			unit["order"] = Array.IndexOf(hand, (string)unit["ueId"]);
		}
		user["userStatus"]["deckNo"] = deckNo;
		MoveTutorial(user, TutorialStep.DeckEdit, TutorialStep.DeckSelect);
		JsonObject stock = Stock(user);
		stock["userStatus"] = user["userStatus"].DeepClone();
		return Ok(stock);
	}
}

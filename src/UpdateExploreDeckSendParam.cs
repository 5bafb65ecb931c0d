/// <summary>
/// Saving an explore deck sends what saving a deck sends: the deck number and its four slots.
/// </summary>
public class UpdateExploreDeckSendParam : DeckUpdateDeckSendParam
{
}

/// <summary>
/// Marks where the player appears in a stage; StageEditor puts the player on it.
/// </summary>
public class PlayerStart : StageObject
{
}

/// <summary>
/// qt has no initializer and stays null if unset; the int fields default to 0.
/// </summary>
public class QuestSkipCompleteSendParam {
	// クエストトークン.
	public string qt;
	// クエストのID.
	public int qid;
	// クエストの難易度.
	public int hard;
	// 使用するチケットの個数.
	public int ticketNum;
}

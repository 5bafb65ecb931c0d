/// <summary>
/// Names the deck number and a cancel flag: 0 completes, 1 cancels.
/// </summary>
public class ExploreCompleteSendParam
{
	// デッキナンバー
	public int dn;

	// 0 :完了 1: キャンセル
	public int cancel;
}

/// <summary>
/// step is the only field sent; it is 0 unless set.
/// </summary>
public class TutorialStepLogSendParam
{

	//チュートリアル進捗送信用 新規実装
	//チュートリアルステップ
	public int step;

}

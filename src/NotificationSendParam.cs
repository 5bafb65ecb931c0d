/// <summary>
/// Carries the three token and version strings of a push notification send parameter.
/// </summary>
public class NotificationSendParam {
	/// <summary>導入するメインアプリケーション想定の任意の文字列</summary>
    public string mainToken;
	/// <summary>クライアントバージョン文字列</summary>
    public string clientVer;
	/// <summary>プッシュ通知用のデバイストークン</summary>
    public string deviceToken;
}

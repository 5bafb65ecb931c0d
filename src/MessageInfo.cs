using UnityEngine;

public class MessageInfo
{
	public int userId;		// ユーザーID
	public string name;		// 名前
	public int level;		// レベル
	public string message;	// メッセージ
	/// <summary>
	/// createdAt stays a raw string; nothing here parses it.
	/// </summary>
	public string createdAt; // メッセージが投稿された日時
}

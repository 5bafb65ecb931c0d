using UnityEngine;

using Refer;

/// <summary>
/// 感情を選択するボタン
/// </summary>
public class UI_EmotionButton : MonoBehaviour {

	/// <summary>
	/// ボタンに設定する感情タイプ
	/// </summary>
	public EmotionType emotionType;

	/// <summary>
	/// 感情の名前を表示
	/// </summary>
	public UILabel nameLabel;

	// Use this for initialization
	void Start() {
		// The order must follow the EmotionType values that index it. A value outside 0–5 throws.
		Message.Common_msg[] msgs = new Message.Common_msg[]{ 
			Message.Common_msg.EMOTION_HANDWAVE,
			Message.Common_msg.EMOTION_BOWING,
			Message.Common_msg.EMOTION_BANZAI,
			Message.Common_msg.EMOTION_HIGHFIVE,
			Message.Common_msg.EMOTION_DOGEZA,
			Message.Common_msg.EMOTION_DISTRESS
		};

		nameLabel.text = Singleton<MessageManager>.I.GetMessage(msgs[(int)emotionType]);
	}
	
	// Update is called once per frame
	void Update () {
	}
}

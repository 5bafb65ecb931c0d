/*
 * Fills a unit-detail text panel from a UnitModel.Param: the masked name and nickname, the card
 * description, and a voice line made of a localized prefix, a colon and the card's cvName. Setup
 * shows one of two labels, chosen by the card's excludeFlag. Zero shows the affection line with
 * the card's love value; any other value hides it and shows a special text picked by card id.
 * InitParam, Start and Update do nothing, so labels keep their previous text until Setup runs
 * again.
 */
using UnityEngine;
using Message;

public class UI_UnitDetailDescriptionWindow : MonoBehaviour {

	#region 定数
	#endregion

	#region パブリック変数
	#endregion

	#region プライベート変数
	[SerializeField]
	private UILabel m_LabelNameDescription;         // 名前のラベル

	[SerializeField]
	private UILabel m_LabelNickNameDescription;     // 呼び名のラベル

	[SerializeField]
	private UILabel m_LabelDescription;             // 説明のラベル

	[SerializeField]
	private UILabel m_SpecialText;             // 特殊ユニットの説明のラベル

	[SerializeField]
	private UILabel m_LabelLove;             // 親密度のラベル
	[SerializeField]
    private UILabel m_LabelCV; //声優情報のラベル
	#endregion

	/// <summary>
	/// パラメータの初期化
	/// </summary>
	public void InitParam() { }

	/// <summary>
	/// ユニット情報設定
	/// </summary>
	/// <param name="unit"></param>
	public void Setup( UnitModel.Param unit ) {

		m_LabelNameDescription.text = UserInfoModel.GetMaskedName(unit.Name); 
		m_LabelNickNameDescription.text = UserInfoModel.GetMaskedName(unit.Card.nickName);
		m_LabelDescription.text = unit.Card.desc;
		// Example: if CMN_CV resolved to "CV" and cvName were "A", the label reads "CV:A".
		m_LabelCV.text =  Singleton<MessageManager>.I.GetMessage( Common_msg.CMN_CV ) + ":" + unit.Card.cvName;
		// 通常
		if (unit.Card.excludeFlag == 0) {  // 親密度表示
			// The other label is hidden on each call, because the same window can be set up again
			// for a different kind of unit.
			m_SpecialText.gameObject.SetActive( false );
			m_LabelLove.gameObject.SetActive( true );
			m_LabelLove.text = Singleton<MessageManager>.I.GetMessage( Common_msg.CMN_LOVE ) + ":" + unit.Card.love;
		} else { // 親密度非表示  ヒーロー、ヒロイン
			m_LabelLove.gameObject.SetActive( false );
			m_SpecialText.gameObject.SetActive( true );
			// ハードコードはあまり良くない
			switch (unit.Card.cId) {
			case 10100000 : // ヒーロー
				m_SpecialText.text = Singleton<MessageManager>.I.GetMessage( Common_msg.CARD_DETAIL_HERO_TEXT );
				break;
			case 20600000 : // ヒロイン
				m_SpecialText.text = Singleton<MessageManager>.I.GetMessage( Common_msg.CARD_DETAIL_HEROINE_TEXT );
				break;
			default :
				// Excluded cards with any other id still show the special label, but empty, so no
				// earlier hero text stays visible.
				m_SpecialText.text = string.Empty;
				break;
			}
		}
	}

	#region MonoBehaviourメソッド
	/// <summary>
	/// 開始
	/// </summary>
	void Start () {
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update () {

	}
	#endregion
}

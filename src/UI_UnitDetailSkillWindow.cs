/*
 * Shows a unit card's skills: the leader skill, two action skills with their SP costs, and three
 * passive skill names. Setup runs SetupCharacter, which does all the writing, and then
 * SetupWeapon, which is empty. Every label is optional and skipped when unassigned. Missing names
 * fall back to the localized no-skill text. A missing action description blanks the description
 * and cost and hides the cost icon.
 */
using UnityEngine;
using Message;

/// <summary>
/// スキル詳細
/// </summary>
public class UI_UnitDetailSkillWindow : MonoBehaviour {

	[SerializeField] private UILabel leaderSkillName;
	[SerializeField] private UILabel leaderSkillDesc;

	[SerializeField] private UILabel actionSkillName1;
	[SerializeField] private UILabel actionSkillDesc1;
	[SerializeField] private UILabel actionSkillDescVal1;
	[SerializeField] private UISprite actionSkillDescIcon1;

	[SerializeField] private UILabel actionSkillName2;
	[SerializeField] private UILabel actionSkillDesc2;
	[SerializeField] private UILabel actionSkillDescVal2;
	[SerializeField] private UISprite actionSkillDescIcon2;

	[SerializeField] private UILabel autoSkillName1;
	[SerializeField] private UILabel autoSkillName2;
	[SerializeField] private UILabel autoSkillName3;

	/// <summary>
	/// Cost colors follow the sign of SkillSpCostReductionRate: enable when positive, minus when
	/// negative, desable when zero.
	/// </summary>
	private Color colorSkillDesable = new Color(0.47058824f, 0.32156864f, 0.22745098f);
	private Color colorSkillEnable = new Color(0, 0.18039216f, 1);
	public Color colorSkillMinus = new Color(1, 0.18039216f, 0);

	/// <summary>
	/// パラメータの初期化
	/// </summary>
	public void InitParam(){
		// Clears text only; cost values and cost icons are reset only by SetupCharacter.
		if(leaderSkillName != null) {
			leaderSkillName.text = string.Empty;
		}
		if(leaderSkillDesc != null) {
			leaderSkillDesc.text = string.Empty;
		}
		if(actionSkillName1 != null) {
			actionSkillName1.text = string.Empty;
		}
		if(actionSkillDesc1 != null) {
			actionSkillDesc1.text = string.Empty;
		}
		if(actionSkillName2 != null) {
			actionSkillName2.text = string.Empty;
		}
		if(actionSkillDesc2 != null) {
			actionSkillDesc2.text = string.Empty;
		}
		if(autoSkillName1 != null) {
			autoSkillName1.text = string.Empty;
		}
		if(autoSkillName2 != null) {
			autoSkillName2.text = string.Empty;
		}
		if(autoSkillName3 != null) {
			autoSkillName3.text = string.Empty;
		}
	}

	/// <summary>
	/// カードパラメータ情報を表示します
	/// </summary>
	/// <param name="param"></param>
	public void Setup( UnitModel.Param param ){
		SetupCharacter( param );
		SetupWeapon(param );
	}

	/// <summary>
	/// キャラカードのスキルを表示
	/// </summary>
	/// <param name="unit"></param>
	public void SetupCharacter( UnitModel.Param unit ){
		var param = unit.Card;
		string noskill = Singleton<MessageManager>.I.GetMessage(Common_msg.HUD_NOSKILL);
		// リーダースキル名
		if(leaderSkillName != null) {
			leaderSkillName.text = !string.IsNullOrEmpty(param.lsName) ? param.lsName : noskill;
		}
		// リーダースキル説明
		if(leaderSkillDesc != null) {
			// Unlike the name, the description has no fallback and shows lsDesc exactly as stored.
			leaderSkillDesc.text = param.lsDesc;
		}

		// アクション名１
		if(actionSkillName1 != null) {
			actionSkillName1.text = !string.IsNullOrEmpty(param.asName1) ? param.asName1 : noskill;
		}

		// Always writes the value, whether or not the cost changed; the color depends only on the
		// reduction rate. Example: a cost of 12.6 with rate 0.1 shows "12" in colorSkillEnable.
		System.Action<UILabel, float> applyChangedColorIfNotEqual = (UILabel label, float value) => {
			label.text = ((int)value).ToString();
			label.color = unit.SkillSpCostReductionRate > 0.0f ? colorSkillEnable : (unit.SkillSpCostReductionRate < 0.0f ? colorSkillMinus : colorSkillDesable);
		};

		// アクション説明１
		if( string.IsNullOrEmpty( param.asDesc1 ) ) {
			if(actionSkillDesc1 != null) {
				actionSkillDesc1.text = string.Empty;
			}
			if(actionSkillDescVal1 != null) {
				actionSkillDescVal1.text = string.Empty;
			}
			if(actionSkillDescIcon1 != null) {
				actionSkillDescIcon1.gameObject.SetActive(false);
			}
		} else {
			if(actionSkillDesc1 != null) {
				actionSkillDesc1.text = param.asDesc1;
			}
			// The displayed cost comes from GetSPCostWithPassiveSkill applied to asSp1, not from
			// asSp1 directly.
			float finalSpCost = unit.GetSPCostWithPassiveSkill( param.asSp1 );
			if(actionSkillDescVal1 != null) {
				// SP消費量表示
				applyChangedColorIfNotEqual( actionSkillDescVal1, finalSpCost );
			}
			if(actionSkillDescIcon1 != null) {
				actionSkillDescIcon1.gameObject.SetActive(true);
			}
		}

		// アクション名２
		if(actionSkillName2 != null) {
			// The second action skill repeats the first one's rules with asName2, asDesc2 and
			// asSp2.
			actionSkillName2.text = !string.IsNullOrEmpty(param.asName2) ? param.asName2 : noskill;
		}
		// アクション説明２
		if(string.IsNullOrEmpty(param.asDesc2) ){
			if(actionSkillDesc2 != null) {
				actionSkillDesc2.text = string.Empty;
			}
			if(actionSkillDescVal2 != null) {
				actionSkillDescVal2.text = string.Empty;
			}
			if(actionSkillDescIcon2 != null) {
				actionSkillDescIcon2.gameObject.SetActive(false);
			}
		} else {
			if(actionSkillDesc2 != null) {
				actionSkillDesc2.text = param.asDesc2;
			}
			float finalSpCost = unit.GetSPCostWithPassiveSkill( param.asSp2 );

			if(actionSkillDescVal2 != null) {
				applyChangedColorIfNotEqual( actionSkillDescVal2, finalSpCost );
			}
			if(actionSkillDescIcon2 != null) {
				actionSkillDescIcon2.gameObject.SetActive(true);
			}
		}

		// パッシブスキル起動条件リスト
		if(autoSkillName1 != null) {
			// Each passive slot falls back to the no-skill text on its own, so the three slots can
			// mix real names and fallbacks.
			autoSkillName1.text = !string.IsNullOrEmpty(param.ps1Name) ? param.ps1Name : noskill;
		}
		if(autoSkillName2 != null) {
			autoSkillName2.text = !string.IsNullOrEmpty(param.ps2Name) ? param.ps2Name : noskill;
		}
		if(autoSkillName3 != null) {
			autoSkillName3.text = !string.IsNullOrEmpty(param.ps3Name) ? param.ps3Name : noskill;
		}
	}

	public void SetupWeapon( UnitModel.Param unit ) {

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

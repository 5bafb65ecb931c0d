/*
 * Fills the unit status dialog in one of two layouts, chosen by Setup's isMine flag. For an owned
 * unit it moves and resizes the panel, shows the mine area and writes each of the six stat rows as
 * base, weapon, town, skill and total. For a helper it shows the helper area and writes only six
 * final stats, each colored by the sign of its skill bonus. Helper skills are filled through a
 * linked UI_UnitDetailSkillWindow when one is assigned, otherwise through this window's own
 * labels. InitParam clears the labels between uses, and Setup expects the serialized arrays, roots
 * and labels to be assigned.
 */
using UnityEngine;
using System.Linq;
using Message;

/// <summary>
/// ステータスダイアログ
/// </summary>
public class UI_UnitDetailParameterWindow : MonoBehaviour {

	/// <summary>
	/// ステータスの種類
	/// </summary>
	private enum ParameterType {
		/// <summary>
		/// The values double as indices into parameters; Max equals 6, the row count the arrays are
		/// sized for.
		/// </summary>
		HP = 0,
		SP,
		Atk,
		Def,
		Hit,
		Agi,
		Max
	}

	/// <summary>
	/// 各ステータスデータ
	/// </summary>
	[SerializeField] private UI_UnitDetailParameterItem[] parameters = new UI_UnitDetailParameterItem[6];

	/// <summary>
	/// 各ヘルパーステータスデータ
	/// </summary>
	[SerializeField] private UILabel[] helperValues = new UILabel[6];

	/// <summary>
	/// Not serialized: Setup reads it from this GameObject each time, and both layouts set its
	/// height.
	/// </summary>
	private UISprite bg;
	/// <summary>
	/// 所持者ユニット名ラベル
	/// </summary>
	[SerializeField] private UILabel m_LabelName;

	/// <summary>
	/// 所持者ユニットニックネームラベル
	/// </summary>
	[SerializeField] private UILabel m_LabelNickName;

	/// <summary>
	/// 親密度関係
	/// </summary>
	[SerializeField] public GameObject loveRoot;

	/// <summary>
	/// 本人用コスト表やリソースコスト表示エリア
	/// </summary>
	[SerializeField] private GameObject mineRoot;

	/// <summary>
	/// ヘルパー用コスト表やリソースコスト表示エリア
	/// </summary>
	[SerializeField] private GameObject helperRoot;

	/// <summary>
	/// コスト表示コンポーネント
	/// </summary>
	[SerializeField] private GameObject costRoot;

	/// <summary>
	/// スキル情報
	/// </summary>
	[SerializeField] private UI_UnitDetailSkillWindow m_HelperDetaillSkillWindow;

	/// <summary>
	/// 部族表示用スプライト
	/// </summary>
	[SerializeField] private UISprite m_SpriteTribe;

	/// <summary>
	/// 部族名ラベル
	/// </summary>
	[SerializeField] private UILabel  m_LabelTribe;

	/// <summary>
	/// Evolution Potential ラベル
	/// </summary>
	[SerializeField] private UISprite m_SpriteEvoPotential;

	/// <summary>
	/// ヘルパースキル
	/// </summary>
	[SerializeField] private UILabel helperLeaderSkillName;
	[SerializeField] private UILabel helperLeaderSkillDesc;
	[SerializeField] private UILabel helperActionSkillName1;
	[SerializeField] private UILabel helperActionSkillDesc1;
	[SerializeField] private UILabel helperActionSkillName2;
	[SerializeField] private UILabel helperActionSkillDesc2;

	/// <summary>
	/// Helper stat colors: enable for a positive skill bonus, desable for a zero or negative one.
	/// </summary>
	private Color colorSkillDesable = new Color(0.47058824f, 0.06666667f, 0.06666667f);
	private Color colorSkillEnable = new Color(0, 0.18039216f, 1);
    private Color colorSkillMinus = new Color(1, 0.18039216f, 0);

	/// <summary>
	/// パラメータの初期化
	/// </summary>
	public void InitParam() {
		// 名前
		m_LabelName.text = string.Empty;
		m_LabelNickName.text = string.Empty;
		// パラメータ初期化
		foreach( UI_UnitDetailParameterItem item in parameters ) {
			// Every element must be assigned, since there is no null check here, unlike the tribe
			// label below.
			item.InitParam();
		}
		foreach( UILabel item in helperValues ) {
			item.text = string.Empty;
		}
		// ヘルパースキル
		helperLeaderSkillName.text = string.Empty;
		helperLeaderSkillDesc.text = string.Empty;
		helperActionSkillName1.text = string.Empty;
		helperActionSkillDesc1.text = string.Empty;
		helperActionSkillName2.text = string.Empty;
		helperActionSkillDesc2.text = string.Empty;
		if (m_LabelTribe != null){
			m_LabelTribe.text = string.Empty;
		}
	}

	/// <summary>
	/// 部族情報表示
	/// </summary>
	/// <param name="unit"></param>
	/// <param name="label"></param>
	private void SetupTribe( UnitModel.Param unit, UILabel label){

		var tribeNames = unit.Card.TribeNames;
		// Cleared first because the loop appends with +=; otherwise a reused label would keep the
		// previous unit's tribes.
		label.text = string.Empty;
		if (tribeNames.Count > 0){
			// 使用スキーマの定義上,必ず名前が配列数合わせて入っているはず.
			var names = tribeNames.Select((v, i) => new {v, i});
			// Joins the names with ", ": ["A","B","C"] gives "A, B, C". An empty list leaves the
			// label empty.
			foreach( var item in names ) {
				if( item.i != 0) {
					label.text += ", ";
				}
				label.text += item.v;
			}
		}
	}

	/// <summary>
	/// ユニット情報設定
	/// </summary>
	/// <param name="unit"></param>
	public void Setup( UnitModel.Param unit, bool isMine , bool isSpecial ) {
		// Requires a UISprite on this same GameObject; both branches write bg.height.
		bg = GetComponent<UISprite>();
		// 名前
		m_LabelName.text = UserInfoModel.GetMaskedName(unit.Name);
		m_LabelNickName.text = UserInfoModel.GetMaskedName(unit.Card.nickName);
		// 出身情報表示
		if (m_LabelTribe != null){
			SetupTribe( unit , m_LabelTribe );
		}
		// 所有者
		if( isMine ){
			// Evolution Potential
			if (m_SpriteEvoPotential != null){
				// Owned units follow the card's own flag, while helpers always hide this marker.
				m_SpriteEvoPotential.gameObject.SetActive(unit.Card.IsEnableShowEvolvPotential);
			}
			// 自分のユニットの情報を見る
			transform.localPosition = new Vector3( transform.localPosition.x, 270, transform.localPosition.z );
			// Owned layout: y 270 and height 670. The helper layout uses y 320 and height 735.
			// Both keep the current x and z.
			bg.height = 670;
			mineRoot.SetActive( true );
			helperRoot.SetActive( false );
			// The cost area appears only when the player has weapon skills enabled, and never for
			// helpers.
			if (Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill ){
				costRoot.SetActive( true );
			} else {
				costRoot.SetActive( false );
			}

			// 基礎値
			var item = parameters[(int)ParameterType.HP];
			// Base is the card stat plus its add bonus; for example, hp 1000 with addHp 50 shows
			// 1050. The HP and SP rows get no weapon value, so their weapon labels keep whatever
			// InitParam or an earlier Setup left.
			item.SetBaseValue( unit.Card.hp + unit.Card.addHp );
			item.SetTownValue( unit.TownAddHP );
			// Within each row, SetSkillValue runs before SetTotalValue so the total copies this
			// row's skill color rather than the previous row's.
			item.SetSkillValue( unit.SkillAddHP );
			item.SetTotalValue( unit.SkilledHP );

			item = parameters[(int)ParameterType.SP];
			item.SetBaseValue( unit.Card.sp + unit.Card.addSp );
			item.SetTownValue( unit.TownAddSP );
			item.SetSkillValue( unit.SkillAddSP );
			item.SetTotalValue( unit.SkilledSP );

			item = parameters[(int)ParameterType.Atk];
			item.SetBaseValue( unit.Card.atk + unit.Card.addAtk );
			item.SetWeaponValue( unit.Weapon.atk );
			item.SetTownValue( unit.TownAddAtk );
			item.SetSkillValue( unit.SkillAddAtk );
			item.SetTotalValue( unit.SkilledAtk );

			item = parameters[(int)ParameterType.Def];
			item.SetBaseValue( unit.Card.def + unit.Card.addDef );
			item.SetWeaponValue( unit.Weapon.def );
			item.SetTownValue( unit.TownAddDef );
			item.SetSkillValue( unit.SkillAddDef );
			item.SetTotalValue( unit.SkilledDef );

			item = parameters[(int)ParameterType.Hit];
			item.SetBaseValue( unit.Card.hit + unit.Card.addHit );
			item.SetWeaponValue( unit.Weapon.hit );
			item.SetTownValue( unit.TownAddHit );
			item.SetSkillValue( unit.SkillAddHit );
			item.SetTotalValue( unit.SkilledHit );

			item = parameters[(int)ParameterType.Agi];
			item.SetBaseValue( unit.Card.agi + unit.Card.addAgi );
			item.SetWeaponValue( unit.Weapon.agi );
			item.SetTownValue( unit.TownAddAgi );
			item.SetSkillValue( unit.SkillAddAgi );
			item.SetTotalValue( unit.SkilledAgi );

			// Only owned, non-special units show the affection area; the helper branch always
			// hides it.
			if( isSpecial ){
				loveRoot.gameObject.SetActive( false );
			} else {
				loveRoot.gameObject.SetActive( true );
			}
		} else {
			// Evolution Potential
			if( m_SpriteEvoPotential != null){
				m_SpriteEvoPotential.gameObject.SetActive(false);
			}
			// ヘルパーの情報を見る.
			transform.localPosition = new Vector3( transform.localPosition.x, 320, transform.localPosition.z );
			bg.height = 735;
			mineRoot.SetActive( false );
			helperRoot.SetActive( true );
			costRoot.SetActive( false );
			// Indices 0 to 5 follow the ParameterType order HP, SP, Atk, Def, Hit, Agi.
			helperValues[0].text = unit.SkilledHP.ToString();
			helperValues[1].text = unit.SkilledSP.ToString();
			helperValues[2].text = unit.SkilledAtk.ToString();
			helperValues[3].text = unit.SkilledDef.ToString();
			helperValues[4].text = unit.SkilledHit.ToString();
			helperValues[5].text = unit.SkilledAgi.ToString();
			// Only a positive bonus gets colorSkillEnable. Zero and negative both use
			// colorSkillDesable, so a SkillAddAtk of -3 shows the same color as 0.
			helperValues[0].color = unit.SkillAddHP <= 0 ? colorSkillDesable : colorSkillEnable;
			helperValues[1].color = unit.SkillAddSP <= 0 ? colorSkillDesable : colorSkillEnable;
			helperValues[2].color = unit.SkillAddAtk <= 0 ? colorSkillDesable : colorSkillEnable;
			helperValues[3].color = unit.SkillAddDef <= 0 ? colorSkillDesable : colorSkillEnable;
			helperValues[4].color = unit.SkillAddHit <= 0 ? colorSkillDesable : colorSkillEnable;
			helperValues[5].color = unit.SkillAddAgi <= 0 ? colorSkillDesable : colorSkillEnable;
			// With a linked skill window, that window is cleared and filled, and this window's
			// helper skill labels are left untouched.
			if (m_HelperDetaillSkillWindow != null){
				m_HelperDetaillSkillWindow.InitParam();
				m_HelperDetaillSkillWindow.Setup( unit );
			} else {
				helperLeaderSkillName.text = unit.Card.lsName;
				helperLeaderSkillDesc.text = unit.Card.lsDesc;
				// 通常時テキストカラー
				string baseTextColor      = "[78523A]";
				// コスト減少時テキストカラー
				string skillCostTextColor = unit.SkillSpCostReductionRate > 0.0f ? "[002Eff]" : baseTextColor; // ヘルパーは常に減少時なので、契約のガードは必要ない
				// パッシブスキルの効果でSP消費量が増減するので、その分を後で手動で足し引いて表示する
				float finalSpCost = unit.GetSPCostWithPassiveSkill( unit.Card.asSp1 );

				// Missing names fall back to the localized no-skill text, and missing descriptions
				// leave the label blank.
				helperActionSkillName1.text = !string.IsNullOrEmpty( unit.Card.asName1 ) ? unit.Card.asName1 : Singleton<MessageManager>.I.GetMessage(Common_msg.HUD_NOSKILL);
				// Builds the base color tag, the description, then the SP suffix in the cost
				// color. The cost is truncated by the int cast, so 7.8 shows as 7.
				helperActionSkillDesc1.text = !string.IsNullOrEmpty( unit.Card.asDesc1 ) ? string.Format("{0}{1} (消費SP:{2}{3})", baseTextColor, unit.Card.asDesc1, skillCostTextColor, (int)finalSpCost ) : string.Empty;

				// finalSpCost is reused for the second action skill's cost.
				finalSpCost = unit.GetSPCostWithPassiveSkill( unit.Card.asSp2 );

				helperActionSkillName2.text = !string.IsNullOrEmpty( unit.Card.asName2 ) ? unit.Card.asName2 : Singleton<MessageManager>.I.GetMessage(Common_msg.HUD_NOSKILL);
				helperActionSkillDesc2.text = !string.IsNullOrEmpty( unit.Card.asDesc2 ) ? string.Format("{0}{1} (消費SP:{2}{3})", baseTextColor, unit.Card.asDesc2, skillCostTextColor, (int)finalSpCost ) : string.Empty;
			}

			loveRoot.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// A null unit returns at once; otherwise the weapon and two localized strings are read, but no
	/// label is written.
	/// </summary>
	public void SetupWeapon( UnitModel.Param unit ) {
		if(unit == null) {
			return;
		}
		var param = unit.Weapon;
		string noskill = Singleton<MessageManager>.I.GetMessage(Common_msg.HUD_NOSKILL_L);
		string passiveSkill = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_PASSIVE_SKILL);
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

/*
 * Runs the guild-creation screen. It keeps the chosen flag, accept type, required rank and country
 * in fields, shows them on labels, and sends them to the server. Open resets the form through
 * InitializeView, then shows the jewel cost and may start a one-time tutorial talk. The flag
 * editor and country list write their picks back through callbacks. OnCreateButton validates the
 * input, asks for confirmation and calls RequestCreateGuild. Its success path ends in
 * ShowCreateGuildLogo, and a full-screen input blocker stays on from the request until the result
 * is handled.
 */
using UnityEngine;
using App.Network;

public class UI_GuildCreate : MonoBehaviour
{
	[SerializeField] private UILabel m_CreateNameLabel;
	[SerializeField] private GameObject m_CreateFlagImageObj;
	[SerializeField] private UILabel m_CreateDescriptionLabel;
	[SerializeField] private UILabel m_AcceptTypeLabel;
	[SerializeField] private UILabel m_NeedRankLabel;
	[SerializeField] private UILabel m_CountryLabel;
	[SerializeField] private UILabel m_CostValueLabel;

	[SerializeField] private UI_NewGuild m_NewGuildObj;

	/// <summary>
	/// Flag preview created by the first InitializeView and reused on every later open.
	/// </summary>
	private UI_GuildFlag		m_GuildFlag;
	/// <summary>
	/// Each flag part is reset to 1 by InitializeView. The parts are sent with the create request
	/// and given to UI_EditGuildFlag as its starting selection.
	/// </summary>
	private int					m_FlagColor;
	private int					m_FlagDesign;
	private int					m_FlagAccessory;
	private GuildInfoModel.GuildAcceptType m_AcceptType;
	private int					m_NeedRank;
	private int					m_Country;

	/// <summary>ギルドフロー用の保存値達</summary>
	private GuildShowMyGuildModel.Param m_MyGuildShowInfo;

	// チュートリアル用
	private UI_SimpleTalk m_SimpleTalk;

	private void Awake ()
	{
	}

	private void OnDestroy()
	{
	}

	public void Open (GuildShowMyGuildModel.Param myGuildShowInfo)
	{
		// InitializeView must run first because it resets the cost label to "0". The real jewel
		// cost is written after it.
		InitializeView();
		m_MyGuildShowInfo = myGuildShowInfo;
		m_CostValueLabel.text = m_MyGuildShowInfo.jewelNumForCreate.ToString();
		GuildTutorial();
	}

	public void InitializeView()
	{
		if(m_GuildFlag == null)
		{
			// This runs only on the first call. Later calls reuse the same flag under
			// m_CreateFlagImageObj, shown at 70% scale.
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildFlag")) as GameObject;
			obj.transform.parent = m_CreateFlagImageObj.transform;
			obj.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
			obj.transform.localPosition = Vector3.zero;
			m_GuildFlag = obj.GetComponent<UI_GuildFlag>();
		}

		// Every input returns to its default so a reopened form never shows the previous attempt:
		// empty texts, flag 1/1/1, Public acceptance, rank 1 and the helper's default country.
		m_CreateNameLabel.text = string.Empty;
		m_CreateDescriptionLabel.text = string.Empty;
		m_CostValueLabel.text = "0";
		m_FlagColor = 1;
		m_FlagDesign = 1;
		m_FlagAccessory = 1;
		m_GuildFlag.SetData(m_FlagAccessory, m_FlagDesign, m_FlagColor);
		m_AcceptType = GuildInfoModel.GuildAcceptType.Public;
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
		m_NeedRank = 1;
		m_NeedRankLabel.text = m_NeedRank.ToString();
		m_Country = GuildInfoHelper.m_CountryDefaultValue;
		m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_Country);
	}

	public void Close()
	{
	}

	public void RequestCreateGuild (System.Action onComplete)
	{
		GuildCreateSendParam param = new GuildCreateSendParam();
		// The player's current crystal count is sent together with the form values. Name and
		// description are taken from the labels as they are displayed.
		param.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		param.name = m_CreateNameLabel.text;
		param.description = m_CreateDescriptionLabel.text;
		param.acceptType = (int)m_AcceptType;
		param.needRank = m_NeedRank;
		param.country  = m_Country;
		param.flagColor = m_FlagColor;
		param.flagDesign = m_FlagDesign;
		param.flagAccessory = m_FlagAccessory;

		// This blocks screen input while the request is pending. Each failure branch turns it off.
		// On success it stays on until the completion dialog of ShowCreateGuildLogo is closed,
		// when that method is the onComplete passed in.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildCreateSendParam, GuildCreateModel>(GuildCreateModel.URL, param, 
			(ret) => {
				switch(ret.Error)
				{
					case Error.None:
						// When Error.None comes with a success value other than 1, only the
						// blocker is released and no dialog appears.
						if(ret.result.success == 1)
						{
							// クリスタル情報
							Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;
							// The local player record takes the server's crystal count and the new
							// guild id before the top menu is refreshed, so the menu shows the
							// updated values.
							Singleton<GlobalDataManager>.I.m_Player.status.guildId = ret.result.guildInfo.id;
							
							// トップメニユーに反映
							if(Singleton<OutGameManager>.IsValid() == true)
							{
								Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
							}

							// onComplete runs only after the helper info request answers, whatever
							// err it reports.
							Singleton<OutGameManager>.I.RequestUpdateHelperInfos(
								(err)=>{
									onComplete.Invoke();
								}
							);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						}
						break;
					// Both shortage errors lead to the same offer to buy. Yes opens the purchase
					// screen under the system GUI camera, and that screen is destroyed on close
					// whether or not anything was bought. The create request is not retried
					// afterwards.
					case Error.ERR_CRYSTAL_NOT_ENOUGH:
					case Error.ERR_USER_CRYSTAL_EMPTY:
						// ジュエル不足
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
								(result) => {
								if(result == Dialog.Result.Yes)
								{
									GameObject objUI;
									objUI = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
									objUI.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
									objUI.transform.localScale = Vector3.one;
									objUI.transform.localPosition = Vector3.zero;
									UI_Purchase purchase = objUI.GetComponent<UI_Purchase>();
									purchase.m_OnClose = (bPurchased) => {
										Destroy(purchase.gameObject);
									};
								}
							}, false);
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						}
						break;
					case Error.ERR_NEW_GAME_PREMISE_AREA_NOT_CLEAR:
					case Error.ERR_GUILD_NEED_RANK_MAX_OVER:
						// These errors show an OK dialog built from the error code itself.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						break;
					// 指定ギルド名がすでに利用されている
					case Error.ERR_GUILD_ALREADY_EXIST:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_ALREADY_EXIST), null, false);
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						break;
					default:
						// Any other error offers a retry. Yes sends the same form again with the
						// same onComplete, and No moves the out-game scene to Fatal.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>{
							if(sel == Dialog.Result.Yes){
								RequestCreateGuild(onComplete);
							}else{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						break;
				}
		},  string.Empty );
	}

	/// <summary>
	/// Opens the flag editor as a child of this screen with the current selection. The player's
	/// choice comes back through OnSelectEditFlagButton.
	/// </summary>
	private void OnClickFlagEditButton (GameObject buttonObj)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_EditGuildFlag")) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		UI_EditGuildFlag uiEditGuildFlag = obj.GetComponent<UI_EditGuildFlag>();
		uiEditGuildFlag.m_OnSelect = OnSelectEditFlagButton;
		uiEditGuildFlag.Open(m_FlagColor, m_FlagDesign, m_FlagAccessory);
	}

	private void OnSelectEditFlagButton (int flagColor, int flagDesign, int flagAccessory)
	{
		m_FlagColor = flagColor;
		m_FlagDesign = flagDesign;
		m_FlagAccessory = flagAccessory;
		// SetData takes accessory, design and color in that order, the reverse of this callback's
		// parameter order.
		m_GuildFlag.SetData(m_FlagAccessory, m_FlagDesign, m_FlagColor);
	}

	/// <summary>
	/// Steps backwards and wraps from Public to Private. Any other value drops by one in its
	/// underlying integer.
	/// </summary>
	private void OnAcceptTypePrevButton (GameObject buttonObj)
	{
		if(m_AcceptType == GuildInfoModel.GuildAcceptType.Public)
		{
			m_AcceptType = GuildInfoModel.GuildAcceptType.Private;
		}
		else
		{
			m_AcceptType--;
		}
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
	}

	/// <summary>
	/// Mirror of the previous button: Private wraps to Public, and any other value rises by one.
	/// </summary>
	private void OnAcceptTypeNextButton (GameObject buttonObj)
	{
		if(m_AcceptType == GuildInfoModel.GuildAcceptType.Private)
		{
			m_AcceptType = GuildInfoModel.GuildAcceptType.Public;
		}
		else
		{
			m_AcceptType++;
		}
		m_AcceptTypeLabel.text = GuildInfoHelper.GetAcceptTypeString(m_AcceptType);
	}

	/// <summary>
	/// Opens the country list as a child of this screen. The picked id arrives in
	/// OnSelectCountryListItemButton.
	/// </summary>
	private void OnSelectCountryButton (GameObject buttonObj)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildSelectCountry")) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		UI_GuildSelectCountry guildSelectCountry = obj.GetComponent<UI_GuildSelectCountry>();
		guildSelectCountry.m_OnSelect = OnSelectCountryListItemButton;
		guildSelectCountry.Open();
	}

	private void OnCreateButton (GameObject buttonObj)
	{
		// Checks run in order and stop at the first failure, each with its own OK dialog. The
		// order is: a name that is empty after trimming, a name rejected by CheckGuildName, a
		// description rejected by CheckGuildDescription, and a need-rank label that is not an
		// integer.
		string name = m_CreateNameLabel.text.Trim();
		if(string.IsNullOrEmpty(name))
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_NAME_INPUT_ERROR_EMPTY);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>{}, false);
			return;
		}

		if(!GuildInfoHelper.CheckGuildName(name))
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_NAME_INPUT_ERROR);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>{}, false);
			return;
		}

		// 説明文入力チェック
		string description = m_CreateDescriptionLabel.text.Trim();
		if(!GuildInfoHelper.CheckGuildDescription(description))
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_DESCRIPTION_INPUT_ERROR);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>{}, false);
			return;
		}

		// 入室条件入力チェック
		if(!int.TryParse(m_NeedRankLabel.text, out m_NeedRank))
		{
			// TryParse writes straight into m_NeedRank, which becomes 0 when parsing fails.
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_NEED_RANK_INPUT_ERROR);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>{}, false);
			return;
		}

		// Nothing is sent until the player confirms. On success the guild-created logo sequence
		// follows.
		string messageCreate = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_CREATE_CONFIRM);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, messageCreate, (sel) =>{
			if(sel == Dialog.Result.Yes){
				RequestCreateGuild(ShowCreateGuildLogo);
			}
		}, false);
	}

	private void ShowCreateGuildLogo ()
	{
		// The logo goes under the overlay GUI camera and the jingle plays at once. The completion
		// dialog waits for the LogoTrigger callback, and closing it reports true to m_NewGuildObj
		// and releases the blocker set by RequestCreateGuild.
		GameObject logoObj = (GameObject)Instantiate(Resources.Load("Logo/Prefabs/logo_guildcreated"));
		Logo logo = logoObj.GetComponent<Logo>();
		logo.transform.parent = Singleton<UIManager>.I.OverlaySystemGUICamera.transform;
		logo.transform.localPosition = Vector3.zero;
		logo.transform.localRotation = Quaternion.identity;

		LogoTrigger logoTrigger = logoObj.GetComponent<LogoTrigger>();
		logoTrigger.onComplete = () => {
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_CREATE_GUILD_COMPLETE);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) => {
				m_NewGuildObj.m_OnClose(true);
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			},false);
		};
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Areaclear, false);
	}

	#region チュートリアル関連

	/// <summary>
	/// Stores the id picked in the country list and shows its display string.
	/// </summary>
	private void OnSelectCountryListItemButton (int countryId)
	{
		m_Country = countryId;
		m_CountryLabel.text = GuildInfoHelper.GetCountryString(m_Country);
	}

	//チュートリアル用処理
	void GuildTutorial()
	{
		//チュートリアル終了してたらもしくは他はすでにチュートリアル表示したら何もしない
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() || !Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGuild() || Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("guild_create")){
			return;
		}
		// Shows one talk page under the system GUI parent. Closing it saves the "guild_create"
		// flag, so the talk appears only once, and removes the talk object.
		CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent.gameObject);
		UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
		UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
		page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GUILD3);
		page.SetCharacter(10500150);
		info.m_PageInfos.Add(page);
		m_SimpleTalk.Open(info, ()=>{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("guild_create");
			DestroySimpleTalk();
		});
	}

	UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Any earlier talk is removed first, so at most one exists and m_SimpleTalk always points
		// to it.
		DestroySimpleTalk();

		GameObject objUI = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		objUI.transform.parent = parent.transform;
		objUI.transform.localScale = Vector3.one;
		m_SimpleTalk = objUI.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}
	void DestroySimpleTalk()
	{
		// Does nothing when no talk exists, so repeated calls are harmless.
		if(m_SimpleTalk != null){
			GameObject.Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}
	#endregion チュートリアル関連
}

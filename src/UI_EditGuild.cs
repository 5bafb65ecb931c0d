/*
 * Drives a guild settings panel that shows a guild's name, description, flag, join condition,
 * required rank and language, lets the member edit them or manage other members, and sends the
 * matching server requests. Open fills the panel in a fixed order: InitializeView resets defaults
 * and creates the flag preview, ChangeInfoType shows the edit layout, SetGuildInfo overwrites the
 * defaults with the guild's data and enables buttons by role, and ChangeLeaveOnlyView trims the
 * layout for members who are neither master nor sub-master. The button handlers change the editing
 * state held in private fields, and RequestEditGuild reads it back when sending. Member actions
 * reuse one member list whose item callback is swapped per mode, and each tapped member leads
 * through a confirm dialog to a withdraw, delegate or remove request. These requests share one
 * error pattern and call m_OnClose once the user closes their success dialog.
 */
using System;
using System.Collections.Generic;
using App;
using Network = App.Network;
using UnityEngine;

/// <summary>
/// The serialized labels, buttons and objects are read without null checks, so each must be
/// assigned on the prefab. m_OnClose is also invoked without a check once any request succeeds, so
/// the opener must set it first.
/// </summary>
public class UI_EditGuild : MonoBehaviour
{
	//	編集オブジェクト.
	[SerializeField]	private GameObject				m_EditObj;

	//	メンバーオブジェクト.
	[SerializeField]	private GameObject				m_MemberObj;

	//	メンバー編集オブジェクト.
	[SerializeField]	private GameObject				m_MemberEditObj;


	//	ギルド名ラベル.
	[SerializeField]	private UILabel					m_NameLabel;

	//	フラッグ画像オブジェクト.
	[SerializeField]	private GameObject				m_FlagImageObj;

	//	説明編集ラベル.
	[SerializeField]	private UILabel					m_DescriptionLabel;

	//	加入条件編集ラベル.
	[SerializeField]	private UILabel					m_AcceptTypeLabel;

	//	必要ランク編集ラベル.
	[SerializeField]	private UILabel					m_NeedRankLabel;

	//	言語編集ラベル.
	[SerializeField]	private UILabel					m_CountryLabel;



	//	ギルド編集ボタン.
	[SerializeField]	private UIButton				m_EditButton;

	//	メンバー脱退ボタン.
	[SerializeField]	private UIButton				m_WithdrawMemberButton;

	//	ギルドマスター権限委譲ボタン.
	[SerializeField]	private UIButton				m_DelegateMasterButton;

	//	ギルドサブマスター権限委譲ボタン.
	[SerializeField]	private UIButton				m_DelegateSubMasterButton;

	//	ギルド脱退ボタン.
	[SerializeField]	private UIButton				m_WithdrawButton;

	//	下敷きになっているテクスチャー
	[SerializeField]	private UISprite				m_SpriteBG;


	//	ギルドフラッグプレハブビュー.
	private UI_GuildFlag			m_GuildFlag;

	//	ギルドビュー.
	private UI_EditGuildMember		m_EditGuildMember;



	//	編集オブジェクトの種類.
	private enum InfoType
	{
		Edit,			//	編集.
		Member			//	メンバー.
	}

	//	メンバー編集オブジェクトの種類.
	private enum MemberEditMode
	{
		/// <summary>
		/// Each mode is paired in the button handlers with one list-item callback: Dismiss with
		/// OnMemberDismissListItem, MasterDelegate with OnMasterDelegateListItem, and
		/// SubMasterDelegate with OnSubMasterDelegateListItem.
		/// </summary>
		Dismiss,			//	解散.
		MasterDelegate,		//	ギルドマスター権限委譲.
		SubMasterDelegate	//	ギルドサブマスター権限委譲.
	}



	//	表示しているギルドベースIDの保持.
	private GuildInfoModel.Param	m_GuildBaseInfo;

	//	イベント状態.
	private GuildInfoHelper.GuildEventStatus	m_EventStatus;

	//	ギルド内での権限.
	private UserGuildInfoModel.UserGuildRole	m_GuildRole;

	//	メンバーの編集モード.
	private	MemberEditMode						m_MemberEditMode;



	//	所属メンバー.
	private List<UserGuildInfoModel.Param>		m_UserGuildList = new List<UserGuildInfoModel.Param>();



	//	ギルドID.
	private int						m_guildId;

	//	フラッグカラー.
	private int						m_FlagColor;

	//	フラッグデザイン.
	private int						m_FlagDesign;

	//	フラッグアクセサリー.
	private int						m_FlagAccessory;

	//	加入条件.
	private GuildInfoModel.GuildAcceptType		m_AcceptType;

	//	必要ランク.
	private int						m_NeedRank;

	//	言語.
	private int						m_Country;



	//	終了コールバック設定.
	public System.Action<bool>			m_OnClose;



	//---------------------------------------------.
	//	MonoBehaviour最初の処理.
	private void Awake()
	{
		// Starts in the edit layout so the member list stays hidden until a member action is
		// chosen.
		ChangeInfoType( InfoType.Edit );
	}

	//---------------------------------------------.
	//	MonoBehaviour終了の処理.
	private void OnDestroy()
	{
	}



	//---------------------------------------------.
	//	制御開始.
	public void Open( GuildInfoModel.Param guildBaseInfo, List<UserGuildInfoModel.Param> userGuildList, GuildInfoHelper.GuildEventStatus eventStatus, UserGuildInfoModel.UserGuildRole guildRole )
	{
		//	初期化ビュー処理.
		InitializeView();

		// Must run before ChangeLeaveOnlyView, which hides m_EditObj again for plain members; in
		// the reverse order this call would reactivate it.
		ChangeInfoType( InfoType.Edit );

		//	フラッグビュープレハブの設定処理.
		SetGuildInfo( guildBaseInfo, userGuildList, eventStatus, guildRole );

		// Runs last because it reads m_GuildRole, which SetGuildInfo has only just stored.
		ChangeLeaveOnlyView();
	}

	//	制御終了.
	public void Close()
	{
		// Destroying this object also destroys the views instantiated under it, such as the flag
		// preview, the member list and any open flag or country picker.
		Destroy( gameObject );
	}



	//---------------------------------------------.
	//	初期設定ビュー.
	public void InitializeView()
	{
		// The flag preview is created only once per panel, so later calls to Open reuse it. It
		// must exist before the SetData call below.
		if ( null == m_GuildFlag )
		{
			GameObject	viewObj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildFlag")) as GameObject;
			viewObj.transform.parent        = m_FlagImageObj.transform;
			// The preview is shrunk on X and Y only, so it fits inside m_FlagImageObj without
			// changing its depth.
			viewObj.transform.localScale    = new Vector3( 0.7f, 0.7f, 1.0f );
			viewObj.transform.localPosition = Vector3.zero;

			m_GuildFlag	= viewObj.GetComponent< UI_GuildFlag >();
		}


		//	ギルド名.
		m_NameLabel.text			= string.Empty;

		//	説明.
		m_DescriptionLabel.text		= string.Empty;

		//	フラッグカラーデフォルト.
		m_FlagColor			= 1;

		//	フラッグデザインデフォルト.
		m_FlagDesign		= 1;

		//	フラッグアクセサリーデフォルト.
		m_FlagAccessory		= 1;

		// SetData takes accessory, design, color in that order, the reverse of the color, design,
		// accessory order used by the flag editor's Open.
		m_GuildFlag.SetData( m_FlagAccessory, m_FlagDesign, m_FlagColor );

		//	加入条件デフォルト.
		m_AcceptType		= GuildInfoModel.GuildAcceptType.Public;

		// The label always comes from GetAcceptTypeString, so the field and the text stay in step;
		// the prev and next handlers follow the same rule.
		m_AcceptTypeLabel.text	= GuildInfoHelper.GetAcceptTypeString( m_AcceptType );

		//	必要ランクデフォルト.
		m_NeedRank			= 1;

		// OnEditButton parses this text back into m_NeedRank before sending, so the label, not
		// only the field, holds the value that gets sent.
		m_NeedRankLabel.text		= m_NeedRank.ToString();

		//	言語デフォルト.
		CountryInfoModel	countryInfoModel = GuildInfoHelper.m_CountryInfoList[ 0 ];
		// Defaults to the first entry of m_CountryInfoList, so that list must hold at least one
		// entry before the panel opens, or indexing throws.
		m_Country			= countryInfoModel.id;

		// Uses the entry's name directly here, while SetGuildInfo and the country picker go
		// through GetCountryString.
		m_CountryLabel.text	= countryInfoModel.name;
	}

	//	フラッグビューの初期化.
	private void SetGuildInfo( GuildInfoModel.Param guildBaseInfo, List<UserGuildInfoModel.Param> userGuildList, GuildInfoHelper.GuildEventStatus eventStatus, UserGuildInfoModel.UserGuildRole guildRole )
	{
		// The list is kept by reference, so OpenGuildShowInfo later shows whatever the caller's
		// list then contains.
		m_GuildBaseInfo		= guildBaseInfo;
		m_UserGuildList		= userGuildList;
		m_EventStatus		= eventStatus;
		m_GuildRole			= guildRole;

		// m_guildId is the id every request in this class sends.
		m_guildId			= guildBaseInfo.id;

		//	ギルド名.
		m_NameLabel.text		= guildBaseInfo.name;

		//	説明.
		m_DescriptionLabel.text	= guildBaseInfo.description;

		//	加入条件.
		m_AcceptType			= ( GuildInfoModel.GuildAcceptType )guildBaseInfo.acceptType;

		// acceptType arrives as an int and is cast to the enum, so the label shows whatever
		// GetAcceptTypeString returns for that value.
		m_AcceptTypeLabel.text	= GuildInfoHelper.GetAcceptTypeString( m_AcceptType );

		//	フラッグカラー.
		m_FlagColor		= guildBaseInfo.flagColor;

		//	フラッグデザイン.
		m_FlagDesign	= guildBaseInfo.flagDesign;

		//	フラッグアクセサリー.
		m_FlagAccessory	= guildBaseInfo.flagAccessory;

		// Overwrites the default flag set in InitializeView with the guild's own flag values.
		m_GuildFlag.SetData( m_FlagAccessory, m_FlagDesign, m_FlagColor );

		//	必要ランク.
		m_NeedRank			= guildBaseInfo.needRank;

		m_NeedRankLabel.text	= m_NeedRank.ToString();

		//	言語.
		CountryInfoModel	countryInfoModel = guildBaseInfo.countryInfo;
		m_Country			= countryInfoModel.id;

		// Only the id is kept from countryInfo; the label text is looked up again from that id.
		m_CountryLabel.text	= GuildInfoHelper.GetCountryString( m_Country );


		// All four buttons start disabled so that any role not matched below keeps them off.
		// Master enables all four and SubMaster enables only edit and member withdrawal.
		m_EditButton.isEnabled				= false;
		m_WithdrawMemberButton.isEnabled	= false;
		m_DelegateMasterButton.isEnabled	= false;
		m_DelegateSubMasterButton.isEnabled = false;

		//	メンバーの役職が”権利団長”の場合.
		if ( m_GuildRole == UserGuildInfoModel.UserGuildRole.Master )
		{
			//	団の情報編集ボタン有効.
			m_EditButton.isEnabled				= true;

			//	メンバー脱退ボタン有効.
			m_WithdrawMemberButton.isEnabled	= true;

			//	権利団長移譲ボタン有効.
			m_DelegateMasterButton.isEnabled	= true;

			//	権利団次長移譲ボタン有効.
			m_DelegateSubMasterButton.isEnabled = true;
		}
		//	メンバーの役職が”権利団次長”の場合.
		else
		if ( m_GuildRole == UserGuildInfoModel.UserGuildRole.SubMaster )
		{
			//	ギルド情報編集ボタン有効.
			m_EditButton.isEnabled				= true;

			//	メンバー脱退ボタン有効.
			m_WithdrawMemberButton.isEnabled	= true;
		}
	}

	//	ギルドオブジェクト切り替え.
	private void ChangeInfoType( InfoType infoType )
	{
		//	全て非アクティブ化.
		m_EditObj.SetActive( false );
		// Every object is turned off first so that switching from Member back to Edit cannot leave
		// the member list visible.
		m_MemberObj.SetActive( false );
		m_MemberEditObj.SetActive( false );


		switch ( infoType )
		{
		case InfoType.Edit:
			m_EditObj.SetActive( true );
			// The member-edit object is shown together with the edit object; the Member layout
			// shows only the member list.
			m_MemberEditObj.SetActive( true );
			break;

		case InfoType.Member:
			m_MemberObj.SetActive( true );
			break;
		}
	}

	//	メンバービュー開く.
	private void OpenGuildShowInfo( MemberEditMode editMode, System.Action<UserGuildInfoModel.Param> onUserListItem )
	{
		// The member view is created once and reused, and its back callback is set only at
		// creation because it never changes.
		if (m_EditGuildMember == null)
		{
			GameObject obj		= Instantiate(Resources.Load("UI/Prefabs/UI_EditGuildMember")) as GameObject;
			obj.transform.parent		= m_MemberObj.transform;
			obj.transform.localScale	= Vector3.one;
			obj.transform.localPosition	= Vector3.zero;

			m_EditGuildMember			= obj.GetComponent<UI_EditGuildMember> ();
			m_EditGuildMember.m_OnBack	= OnBackButton;
		}

		// Replaced on every call so the same list sends taps to the handler of the mode that was
		// just chosen.
		m_EditGuildMember.m_OnUserListItem	= onUserListItem;
		// Reopens with the current member list and event status each time a member action is
		// chosen.
		m_EditGuildMember.Open( m_UserGuildList, m_EventStatus );
	}



	//---------------------------------------------.
	//	ギルド編集するリクエストを投げる.
	public void RequestEditGuild( System.Action onComplete )
	{
		// All values come from the panel's fields and labels, so unsaved changes from the flag,
		// condition, rank and country handlers are included.
		GuildEditSendParam	prm	= new GuildEditSendParam();
		prm.guildId			= m_guildId;
		// Sends the label text as it stands; OnEditButton trims only the copy it validates.
		prm.description		= m_DescriptionLabel.text;
		prm.acceptType		= ( int )m_AcceptType;
		prm.needRank		= m_NeedRank;
		prm.country			= m_Country;
		prm.flagColor		= m_FlagColor;
		prm.flagDesign		= m_FlagDesign;
		prm.flagAccessory	= m_FlagAccessory;

		// Raised before the request and lowered at the end of the callback whichever branch ran. A
		// retry from the Yes button raises it again for its own request.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<GuildEditSendParam, GuildEditModel>(GuildEditModel.URL, prm, delegate (GuildEditModel ret)
		{
			switch( ret.Error )
			{
				//	成功時.
				case Network.Error.None:
					// A reply with no error but success other than 1 shows nothing and does not
					// call onComplete.
					if ( 1 == ret.result.success )
					{
						//	ギルドＩＤ更新.
						Singleton<GlobalDataManager>.I.m_Player.status.guildId    = ret.result.guildInfo.id;

						string msg;
						//	編集設定完了.
						msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_EDIT_GUILD_COMPLETE );
						// m_OnClose(true) runs only when the user closes this dialog, while
						// onComplete below runs at once without waiting for it.
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, delegate ( Dialog.Result sel )
						{
							m_OnClose( true );
						});

						onComplete();
					}
					break;

				//	失敗時.
				case Network.Error.ERR_NEW_GAME_LIMIT_OVER:
				case Network.Error.ERR_NEW_GAME_REQUIRE_ADVANCED_USER:
				case Network.Error.ERR_GUILD_PERMISSION_DENIED:
					// These errors get a single OK dialog built from the error itself, with no
					// retry.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error );
					break;

				case Network.Error.ERR_GUILD_NEED_RANK_MAX_OVER:
				{
					//	ギルド作成に必要なランクが最大値を超えています.
					string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_GUILD_NEED_RANK_MAX_OVER );
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg );
					break;
				}

				// Any other error offers a retry: Yes resends the same request with the same
				// onComplete, and No leaves for the Fatal scene.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestEditGuild( onComplete );
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}



	//---------------------------------------------.
	//	ギルド脱退するリクエストを投げる.
	public void RequestWithdrawGuild( int userId, System.Action onComplete, bool isDismiss = false )
	{
		// userId 0 stands for the logged-in player: OnWithdrawButton passes 0, and
		// OnMemberDismissListItem maps the player's own id to 0.
		GuildWithdrawSendParam	prm	= new GuildWithdrawSendParam();
		prm.guildId					= m_guildId;
		prm.targetUserId			= userId;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<GuildWithdrawSendParam, GuildWithdrawModel>(GuildWithdrawModel.URL, prm, delegate (GuildWithdrawModel ret)
		{
			switch ( ret.Error )
			{
				//	成功時.
				case Network.Error.None:
					if ( 1 == ret.result.success )
					{
						//	ギルドＩＤ更新.
						if ( 0 == userId )
						{
							Singleton<GlobalDataManager>.I.m_Player.status.guildId	= 0;
						}

						//	脱退時かどうかでメッセージを変える.
						string msg;
						// isDismiss only picks the completion message. The request sent is the
						// same either way.
						if ( isDismiss )
						{
							msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_DISMISS_GUILD_COMPLETE);
						}
						else
						{
							msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_WITHDRAW_GUILD_COMPLETE);
						}

						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, delegate ( Dialog.Result sel )
						{
							m_OnClose( true );
						});

						// onComplete waits for the helper info refresh and runs whatever error
						// that refresh returns.
						Singleton<OutGameManager>.I.RequestUpdateHelperInfos( delegate (Network.Error err)
						{
							onComplete();
						});
					}
					break;

				case Network.Error.ERR_NEW_GAME_LIMIT_OVER:
				case Network.Error.ERR_NEW_GAME_REQUIRE_ADVANCED_USER:
				case Network.Error.ERR_GUILD_PERMISSION_DENIED:
				case Network.Error.ERR_GUILD_NOT_WITHDRAW_GUILD_RANKING:
				{
					//	エラーに対応したメッセージを表示.
					string	errCode			= ret.Error.ToString();
					// The error name is parsed into a message id, so each listed error needs a
					// Message.Common_msg member with exactly the same name, or Enum.Parse throws
					// ArgumentException.
					Message.Common_msg	msg	= ( Message.Common_msg )Enum.Parse( typeof( Message.Common_msg ), errCode );
					string	str				= Singleton<MessageManager>.I.GetMessage( msg );

					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, str, delegate ( Dialog.Result sel )
					{
					});

					break;
				}

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestWithdrawGuild( userId, onComplete, isDismiss );
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}



	//---------------------------------------------.
	//	ギルドマスター権限委譲するリクエストを投げる.
	public void RequestDelegateGuildMaster( int userId, System.Action onComplete )
	{
		// Sends only the guild id and the target member's id; the tapped member becomes the
		// master.
		GuildDelegateGuildMasterSendParam	prm	= new GuildDelegateGuildMasterSendParam();
		prm.guildId			= m_guildId;
		prm.targetUserId	= userId;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<GuildDelegateGuildMasterSendParam, GuildDelegateGuildMasterModel>(GuildDelegateGuildMasterModel.URL, prm, delegate (GuildDelegateGuildMasterModel ret)
		{
			switch( ret.Error )
			{
				//	成功時.
				case Network.Error.None:
					// As in the other requests, success other than 1 leaves the panel as it is and
					// skips onComplete.
					if ( 1 == ret.result.success )
					{
						string msg;
						//	権利団長移譲完了.
						msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_DELEGATE_GUILD_MASTER_COMPLETE );
						// The panel closes through m_OnClose only after the user dismisses this
						// dialog.
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, delegate ( Dialog.Result sel )
						{
							m_OnClose( true );
						});

						onComplete();
					}
					break;

				case Network.Error.ERR_NEW_GAME_LIMIT_OVER:
				case Network.Error.ERR_NEW_GAME_REQUIRE_ADVANCED_USER:
				case Network.Error.ERR_GUILD_PERMISSION_DENIED:
					//	失敗時.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
					break;

				// Unlisted errors offer a retry with the same target, or a move to the Fatal
				// scene.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestDelegateGuildMaster( userId, onComplete );
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}



	//---------------------------------------------.
	//	ギルド権限委譲するリクエストを投げる.
	public void RequestDelegateGuildSubMaster( int userId, System.Action onComplete )
	{
		// Appoints the target member as sub-master; OnSubMasterDelegateListItem calls this only
		// for members who hold neither master nor sub-master.
		GuildDelegateGuildSubMasterSendParam	prm	= new GuildDelegateGuildSubMasterSendParam();
		prm.guildId			= m_guildId;
		prm.targetUserId	= userId;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<GuildDelegateGuildSubMasterSendParam, GuildDelegateGuildSubMasterModel>(GuildDelegateGuildSubMasterModel.URL, prm, delegate (GuildDelegateGuildSubMasterModel ret)
		{
			switch (ret.Error)
			{
				//	成功時.
				case Network.Error.None:
					if ( 1 == ret.result.success )
					{
						string msg;
						//	権利団次長を設定完了.
						msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_DELEGATE_GUILD_SUBMASTER_COMPLETE );
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, delegate ( Dialog.Result sel )
						{
							m_OnClose( true );
						});

						onComplete();
					}
					break;

				case Network.Error.ERR_NEW_GAME_LIMIT_OVER:
				case Network.Error.ERR_NEW_GAME_REQUIRE_ADVANCED_USER:
				case Network.Error.ERR_GUILD_PERMISSION_DENIED:
				// The two sub-master errors appear only in this request's OK list; in every other
				// request they would fall to the retry dialog.
				case Network.Error.ERR_GUILD_SUBMASTER_MAX_OVER:
				case Network.Error.ERR_GUILD_SUBMASTER_PARAM_INVALID:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
					break;

				//	失敗時.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestDelegateGuildSubMaster( userId, onComplete );
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}

	//---------------------------------------------.
	//	ギルドサブマスター権限解除するリクエストを投げる.
	public void RequestRemoveGuildSubMaster( int userId, System.Action onComplete )
	{
		// Takes the sub-master role away from the target; OnSubMasterDelegateListItem calls this
		// only for members who are already sub-master.
		GuildRemoveGuildSubMasterSendParam	prm	= new GuildRemoveGuildSubMasterSendParam();
		prm.guildId			= m_guildId;
		prm.targetUserId	= userId;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<GuildRemoveGuildSubMasterSendParam, GuildRemoveGuildSubMasterModel>(GuildRemoveGuildSubMasterModel.URL, prm, delegate (GuildRemoveGuildSubMasterModel ret)
		{
			switch (ret.Error)
			{
				//	成功時.
				case Network.Error.None:
					if ( 1 == ret.result.success )
					{
						string msg;
						//	権利団次長を解除完了.
						msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_REMOVE_GUILD_SUBMASTER_COMPLETE );
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, delegate ( Dialog.Result sel )
						{
							m_OnClose( true );
						});

						onComplete();
					}
					break;

				case Network.Error.ERR_NEW_GAME_LIMIT_OVER:
				case Network.Error.ERR_NEW_GAME_REQUIRE_ADVANCED_USER:
				case Network.Error.ERR_GUILD_PERMISSION_DENIED:
				// Unlike the appoint request, ERR_GUILD_SUBMASTER_PARAM_INVALID is not listed
				// here, so it falls to the retry dialog below.
				case Network.Error.ERR_GUILD_SUBMASTER_MAX_OVER:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
					break;

				//	失敗時.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestRemoveGuildSubMaster( userId, onComplete );
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		});
	}



	//---------------------------------------------.
	//	フラッグ編集選択.
	private void OnClickFlagEditButton( GameObject buttonObj )
	{
		// A new flag editor is created under this panel on each tap and starts from the current
		// flag values. Its choice returns through OnSelectEditFlagButton.
		GameObject				editObj = Instantiate(Resources.Load("UI/Prefabs/UI_EditGuildFlag")) as GameObject;
		editObj.transform.parent		= this.gameObject.transform;
		editObj.transform.localScale	= Vector3.one;
		editObj.transform.localPosition	= Vector3.zero;

		UI_EditGuildFlag	editGuildFlag	= editObj.GetComponent< UI_EditGuildFlag >();
		editGuildFlag.m_OnSelect	        = OnSelectEditFlagButton;
		editGuildFlag.Open( m_FlagColor, m_FlagDesign, m_FlagAccessory );
	}

	//	フラッグ編集した結果の受け取り.
	private void OnSelectEditFlagButton( int flagColor, int flagDesign, int flagAccessory )
	{
		// Only the fields and the preview change here; nothing reaches the server until
		// RequestEditGuild sends them.
		m_FlagColor			= flagColor;
		m_FlagDesign		= flagDesign;
		m_FlagAccessory		= flagAccessory;

		m_GuildFlag.SetData( m_FlagAccessory, m_FlagDesign, m_FlagColor );
	}



	//---------------------------------------------.
	//	加入条件前へボタンタップ時.
	private void OnAcceptTypePrevButton( GameObject buttonObj )
	{
		// Steps the join condition back by one. From the value 0 it wraps to Private, so repeated
		// taps cycle through the enum.
		if ( 0 == ( int )m_AcceptType )
		{
			m_AcceptType = GuildInfoModel.GuildAcceptType.Private;
		}
		else
		{
			m_AcceptType = ( GuildInfoModel.GuildAcceptType )( ( ( int )m_AcceptType ) - 1 );
		}

		m_AcceptTypeLabel.text	= GuildInfoHelper.GetAcceptTypeString( m_AcceptType );
	}

	//	加入条件次へボタンタップ時.
	private void OnAcceptTypeNextButton( GameObject buttonObj )
	{
		// Steps forward by one and wraps from Private to Public, the reverse of the prev handler.
		if ( GuildInfoModel.GuildAcceptType.Private == m_AcceptType )
		{
			m_AcceptType = GuildInfoModel.GuildAcceptType.Public;
		}
		else
		{
			m_AcceptType = ( GuildInfoModel.GuildAcceptType )( ( ( int )m_AcceptType ) + 1 );
		}

		m_AcceptTypeLabel.text	= GuildInfoHelper.GetAcceptTypeString( m_AcceptType );
	}



	//---------------------------------------------.
	//	言語設定ボタンタップ時.
	private void OnSelectCountryButton( GameObject buttonObj )
	{
		// The country picker is placed under m_EditObj and reports the chosen id through
		// OnSelectCountryListItemButton.
		GameObject				countreObj		= Instantiate(Resources.Load("UI/Prefabs/UI_GuildSelectCountry")) as GameObject;
		countreObj.transform.parent				= m_EditObj.transform;
		countreObj.transform.localScale			= Vector3.one;
		countreObj.transform.localPosition		= Vector3.zero;

		UI_GuildSelectCountry	guildSelectCountry	= countreObj.GetComponent< UI_GuildSelectCountry >();
		guildSelectCountry.m_OnSelect				= OnSelectCountryListItemButton;
		guildSelectCountry.Open();
	}



	//---------------------------------------------.
	//	変更ボタンタップ時.
	private void OnEditButton( GameObject buttonObj )
	{
		string msg;

		//	説明.
		string str		= m_DescriptionLabel.text.Trim();

		// Validation runs on the trimmed text, so leading or trailing spaces alone cannot change
		// the check's result.
		bool	ret		= GuildInfoHelper.CheckGuildDescription( str );
		if ( ! ret )
		{
			//	説明が不正です.
			msg	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_DESCRIPTION_INPUT_ERROR );
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, delegate ( Dialog.Result sel )
			{
			});

			return;
		}

		//	必要ランク入力変換.
		if ( ! int.TryParse( m_NeedRankLabel.text, out m_NeedRank ) )
		{
			//	必要ランクが不正です.
			msg	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_NEED_RANK_INPUT_ERROR );
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, delegate ( Dialog.Result sel )
			{
			});

			return;
		}

		//	変更してよろしいですか?.
		msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_EDIT_CONFIRM );
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, delegate (Dialog.Result sel)
		{
			if ( Dialog.Result.Yes == sel )
			{
				// The completion callback does nothing; closing is left to the success dialog's
				// m_OnClose.
				RequestEditGuild( delegate ()
				{
					return;
				});
			}
		});
	}



	//---------------------------------------------.
	//	脱退確認ボタンタップ時.
	private void OnWithdrawButton( GameObject buttonObj )
	{
		//	脱退してよろしいですか?.
		string msg	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_WITHDRAW_CONFIRM );
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, delegate (Dialog.Result sel)
		{
			if ( Dialog.Result.Yes == sel )
			{
				// 0 makes the request act on the logged-in player, which also clears their stored
				// guild id on success.
				RequestWithdrawGuild( 0, delegate ()
				{
					return;
				});
			}
		});
	}



	//---------------------------------------------.
	//	解散ボタンタップ時.
	private void OnDismissMemberButton( GameObject buttonObj )
	{
		// Each of these three handlers stores the mode, binds the matching list-item callback, and
		// only then switches to the member layout.
		m_MemberEditMode	= MemberEditMode.Dismiss;
		OpenGuildShowInfo( m_MemberEditMode, OnMemberDismissListItem );
		ChangeInfoType( InfoType.Member );
	}

	//	ギルドマスター権限委譲ボタンタップ時.
	private void OnMasterDelegationButton( GameObject buttonObj )
	{
		m_MemberEditMode	= MemberEditMode.MasterDelegate;
		OpenGuildShowInfo( m_MemberEditMode, OnMasterDelegateListItem );
		ChangeInfoType( InfoType.Member );
	}

	//	ギルドサブマスター権限委譲ボタンタップ時.
	private void OnSubMasterDelegationButton( GameObject buttonObj )
	{
		m_MemberEditMode	= MemberEditMode.SubMasterDelegate;
		OpenGuildShowInfo( m_MemberEditMode, OnSubMasterDelegateListItem );
		ChangeInfoType( InfoType.Member );
	}



	//---------------------------------------------.
	//	メンバー解散リストタップ時.
	private void OnMemberDismissListItem( UserGuildInfoModel.Param userGuildInfo )
	{
		//	所属ギルドが権利団長の場合は脱退できない.
		if ( ( UserGuildInfoModel.UserGuildRole.Master == ( UserGuildInfoModel.UserGuildRole )userGuildInfo.guildInfo.role ) )
		{
			//	団長が脱退する際は先に団長権限委譲が必要です.
			string errMsg;
			errMsg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_WITHDRAW_MASTER_ERROR );
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, errMsg, delegate ( Dialog.Result sel )
			{
			});

			return;
		}

		//	ログインしているユーザだった場合はIDを０で解体要求を出す.
		int	targetUserId	= ( userGuildInfo.guildInfo.userId == Singleton<GlobalDataManager>.I.m_Player.info.id ) ? 0 : userGuildInfo.guildInfo.userId;

		//	脱退してよろしいですか?.
		string msgTmp	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_WITHDRAW_MEMBER_CONFIRM );
		// The message template gets the tapped member's name as its {0} argument, as in the other
		// confirm dialogs.
		string msg        = string.Format( msgTmp, userGuildInfo.userInfo.name );
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, delegate (Dialog.Result sel)
		{
			if ( Dialog.Result.Yes == sel )
			{
				// true selects the dismiss completion message in RequestWithdrawGuild.
				RequestWithdrawGuild( targetUserId, delegate ()
				{
					return;
				}, true );
			}
		});
	}

	//	ギルドマスター委譲リストタップ時.
	private void OnMasterDelegateListItem( UserGuildInfoModel.Param userGuildInfo )
	{
		//	権限がギルドマスターならば何もせず戻る.
		if ( ( UserGuildInfoModel.UserGuildRole.Master == ( UserGuildInfoModel.UserGuildRole )userGuildInfo.guildInfo.role ) )
		{
			//	すでに権利団長になっています.
			string errMsg;
			errMsg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_GUILD_ALREADY_MASTER );
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, errMsg, delegate ( Dialog.Result sel )
			{
			});

			return;
		}

		//	権限委譲してよろしいですか?.
		string msgTmp	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_DELEGATE_GUILD_MASTER_CONFIRM );
		string msg        = string.Format( msgTmp, userGuildInfo.userInfo.name );
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, delegate (Dialog.Result sel)
		{
			if ( Dialog.Result.Yes == sel )
			{
				RequestDelegateGuildMaster( userGuildInfo.guildInfo.userId, delegate ()
				{
					return;
				});
			}
		});
	}

	//	ギルドサブマスター委譲リストタップ時.
	private void OnSubMasterDelegateListItem( UserGuildInfoModel.Param userGuildInfo )
	{
		//	権限がギルドマスターならば何もせず戻る.
		if ( ( UserGuildInfoModel.UserGuildRole.Master == ( UserGuildInfoModel.UserGuildRole )userGuildInfo.guildInfo.role ) )
		{
			//	権利団長には権利団次長を設定できません.
			string msg;
			msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_APPOINT_MASTER_TO_SUBMASTER_ERROR );
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, delegate ( Dialog.Result sel )
			{
			});

			return;
		}
		else
		if ( ( UserGuildInfoModel.UserGuildRole.SubMaster == ( UserGuildInfoModel.UserGuildRole )userGuildInfo.guildInfo.role ) )
		{
			//	権利団次長を外してよろしいですか?.
			string msgTmp	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_REMOVE_GUILD_SUBMASTER_CONFIRM );
			string msg        = string.Format( msgTmp, userGuildInfo.userInfo.name );
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, delegate (Dialog.Result sel)
			{
				if ( Dialog.Result.Yes == sel )
				{
					RequestRemoveGuildSubMaster( userGuildInfo.guildInfo.userId, delegate ()
					{
						return;
					});
				}
			});
		}
		else
		{
			//	権利団次長を設定してよろしいですか?.
			string msgTmp	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.GUILD_DELEGATE_GUILD_SUBMASTER_CONFIRM );
			string msg        = string.Format( msgTmp, userGuildInfo.userInfo.name );
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, delegate (Dialog.Result sel)
			{
				if ( Dialog.Result.Yes == sel )
				{
					RequestDelegateGuildSubMaster( userGuildInfo.guildInfo.userId, delegate ()
					{
						return;
					});
				}
			});
		}
	}



	//---------------------------------------------.
	//	メンバー編集終了.
	private void OnBackButton()
	{
		// Used as the member list's back callback; it restores the edit layout without resetting
		// any edited values.
		ChangeInfoType( InfoType.Edit );
	}



	//---------------------------------------------.
	//	選択した時の反映.
	private void OnSelectCountryListItemButton( int countryId )
	{
		// Updates the field and label together; the change is sent only with the next edit
		// request.
		m_Country				= countryId;
		m_CountryLabel.text	    = GuildInfoHelper.GetCountryString( m_Country );
	}



	//---------------------------------------------.
	//	閉じるボタンタップ時.
	private void OnCloseButton()
	{
		// Destroys the whole panel without calling m_OnClose, which runs only after a request
		// succeeds.
		Close();
	}



	//	脱退のみのビューに切り替え.
	private void ChangeLeaveOnlyView()
	{
		//	メンバーの役職に応じてビューに変更.
		//	メンバーの役職が”権利団長”の場合.
		if ( m_GuildRole == UserGuildInfoModel.UserGuildRole.Master )
		{
		}
		//	メンバーの役職が”権利団次長”の場合.
		else
		if ( m_GuildRole == UserGuildInfoModel.UserGuildRole.SubMaster )
		{
		}
		else
		{
			//	ギルドは編集できない.
			m_EditObj.SetActive( false );

			//	脱退ボタン無効.
			m_WithdrawMemberButton.isEnabled    = false;
			// Disables the member management buttons for roles other than master or sub-master;
			// SetGuildInfo has already left them off for such roles.
			m_DelegateMasterButton.isEnabled    = false;
			m_DelegateSubMasterButton.isEnabled = false;

			//	メンバー編集オブジェクトの位置を調整.
			m_MemberEditObj.transform.localPosition	= new Vector3( m_MemberEditObj.transform.localPosition.x, 190f, m_MemberEditObj.transform.localPosition.z );

			//	背景オブジェクトのサイズを調整.
			m_SpriteBG.height = 400;

			// The member-edit object and the background are moved and resized together so the
			// smaller layout stays framed once m_EditObj is hidden.
			m_SpriteBG.transform.localPosition	= new Vector3( m_SpriteBG.transform.localPosition.x, 140f, m_SpriteBG.transform.localPosition.z );
		}
	}
}

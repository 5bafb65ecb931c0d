/*
 * Shows the player's guild screen. On start, unless it sits under a UI_Board, it asks the server
 * for the player's own guild, stores the reply and copies parts of it into GuildInfoHelper and the
 * player data. It then opens either the new-guild view or the my-guild view under m_Bg. Each child
 * view opened here has its close callback wired to Close, which fires m_OnClose once, clears the
 * stored guild and country data, destroys this object and unloads the guild atlas. During the
 * guild tutorial the close button is disabled and a one-time talk window is shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_Guild : MonoBehaviour
{
	private enum JoinStatus
	{
		None = -1,
		NotJoin,
		Join
	}

	[SerializeField]
	private UISprite m_Bg = null;
	[SerializeField]
	private UIButton m_closeButton = null;

	public Action<bool> m_OnClose;

	private JoinStatus m_JoinStatus;
	private GuildShowMyGuildModel.Param m_GuildShowInfo;
	private UI_SimpleTalk m_SimpleTalk;

	private void Awake()
	{
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Runs as a coroutine so it can wait for the server reply: the flag is cleared only by the
	/// completion callback, which RequestMyGuildInfo calls after a successful response, including
	/// one reached by retrying.
	/// </summary>
	private IEnumerator Start()
	{ 
		UI_Board parent = gameObject.transform.parent.GetComponent<UI_Board>();
		if (parent == null)
		{
			// Resetting to None makes the first ChangeStatus call differ from the current status,
			// so that call always builds a view.
			m_JoinStatus = JoinStatus.None;

			bool bRequest = true;
			RequestMyGuildInfo(() =>
			{
				bRequest = false;
			});

			while (bRequest)
			{
				yield return new WaitForEndOfFrame();
			}

			if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() && Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGuild())
			{
				m_closeButton.isEnabled = false;
			}
		}
	}

	private void OnSelectItem(UI_GuildListItem item)
	{
	}

	public void OpenGuild(GuildShowModel.Param guildShowInfo,GameObject guildObj)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_FriendGuild")) as GameObject;

		UI_FriendGuild friendGuild = obj.GetComponent<UI_FriendGuild>();

		obj.transform.SetParent(m_Bg.transform);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		// Closing the friend-guild view closes this whole screen too; isFinish is ignored.
		friendGuild.m_OnClose = (bool isFinish) =>
		 {
				Close();
		 };

		friendGuild.Open(guildShowInfo,gameObject);

	}

	public void Close()
	{
		// m_OnClose is cleared after one call so a second Close does not notify the owner again.
		if (m_OnClose != null)
		{
			m_OnClose(true);
			m_OnClose = null;
		}

		m_GuildShowInfo = null;

		// Clears the static country data that RequestMyGuildInfo filled, so it does not outlive
		// this screen.
		GuildInfoHelper.m_CountryInfoList = null;
		GuildInfoHelper.m_CountryDefaultValue = 0;
		DestroyImmediate(gameObject);
		Util.UnloadAtlasMaterial("Guild Atlas");
		Util.GCCollect();
	}

	private void ChangeStatus(JoinStatus joinStatus)
	{
		//同じならステータス変更しない
		if (m_JoinStatus == joinStatus) return;

		m_JoinStatus = joinStatus;


		switch (joinStatus)
		{
			case JoinStatus.NotJoin:
				{
					GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_NewGuild")) as GameObject;

					obj.transform.SetParent(m_Bg.transform);
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = Vector3.zero;

					UI_NewGuild newGuild = obj.GetComponent<UI_NewGuild>();
					newGuild.m_OnClose = (bool isFinish) =>
					{
							Close();
					};

					newGuild.Open(m_GuildShowInfo, gameObject);

					// チュートリアル
					if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() &&
					    Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGuild() &&
						!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("guild_start"))
					{
						// CreateSimpleTalk destroys any talk window still open, so at most one
						// exists. Closing this talk saves guild_start, so it is not shown again.
						m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
						UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
						UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
						pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GUILD2);
						pageInfo.SetCharacter(10500150);
						openInfo.m_PageInfos.Add(pageInfo);

						m_SimpleTalk.Open(openInfo, ()=>
						{
							// 一度見たらSAVEに記録.
							Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("guild_start");
							Destroy(m_SimpleTalk.gameObject);
							m_SimpleTalk = null;
						});
					}
				}
				break;
			case JoinStatus.Join:
				{
					GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_MyGuild")) as GameObject;

					obj.transform.SetParent(m_Bg.transform);
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = Vector3.zero;

					UI_MyGuild myGuild = obj.GetComponent<UI_MyGuild>();
					myGuild.m_OnClose = (bool isFinish) =>
					{
							Close();
					};
					myGuild.Open(m_GuildShowInfo, gameObject);
				}
				break;
		}
	}
	
	//私が所属しているギルド情報を貰う
	public void RequestMyGuildInfo(Action onComplete)
	{
		// The frontal collider is turned on while the request is in flight; the Join branch and
		// the error branch turn it off again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				
		GuildShowMyGuildSendParam param = new GuildShowMyGuildSendParam();
		
		Singleton<NetworkManager>.I.Request<GuildShowMyGuildSendParam, GuildShowMyGuildModel>(GuildShowMyGuildModel.URL,param,(ret) =>
		{
			if(ret.Error == App.Network.Error.NONE)
			{
				//close時使用するのでコピー
				m_GuildShowInfo = ret.result;

				GuildInfoHelper.m_CountryInfoList = ret.result.countryInfoList;
				GuildInfoHelper.m_CountryDefaultValue = ret.result.countryDefaultValue;

				Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
				Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
				
				// No guildInfo in the reply means the player has no guild. That is recorded as
				// guild id 0 and shown with the new-guild view.
				if( ret.result.guildInfo != null )
				{
					Singleton<GlobalDataManager>.I.m_Player.status.guildId = ret.result.guildInfo.baseInfo.id;
				}
				else
				{
					Singleton<GlobalDataManager>.I.m_Player.status.guildId = 0;
				}

				if( m_GuildShowInfo.guildInfo == null)
				{
					ChangeStatus(JoinStatus.NotJoin);
				}
				else
				{
					ChangeStatus(JoinStatus.Join);
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				}

				onComplete();
			}
			else
			{
				// On error, Yes retries the whole request with the same onComplete and No leaves
				// for the fatal scene, so onComplete runs only after a successful reply.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestMyGuildInfo(onComplete);
					}
					else
					{
						//通信エラーなのでフェイタルへ
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				});
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}
		});
	}

	private void OnButton(GameObject buttonObj)
	{
		// Every button is ignored until the guild tutorial has ended.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() == false)
		{
			return;
		}

		switch (buttonObj.name)
		{
			case "Button Close": Close(); break;
		}
	}

	// Simple Talk ウィンドウ生成
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		DestroySimpleTalk();
		GameObject simpleTalkObj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		simpleTalkObj.transform.SetParent(parent.transform);
		simpleTalkObj.transform.localScale = Vector3.one;
		return simpleTalkObj.GetComponent<UI_SimpleTalk>();
	}

	// Simple Talk ウィンドウ削除
	private void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}
}

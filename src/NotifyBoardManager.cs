/*
 * Tells the menu about new guild board messages while the top menu is open. It asks the API
 * server for the guild board every RECEIVE_INTERVAL seconds and hands the menu the unread messages
 * of others that it has not shown yet. Nothing is asked outside a guild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotifyBoardManager : Singleton<NotifyBoardManager>
{
	private const float RECEIVE_INTERVAL = 30f;

	public void StartReceiveMessage(UI_Menu menu)
	{
		StopReceiveMessage();
		m_Menu = menu;
		m_Receive = StartCoroutine(ReceiveMessage());
	}

	public void StopReceiveMessage()
	{
		if (m_Receive != null)
		{
			StopCoroutine(m_Receive);
			m_Receive = null;
		}
		m_Menu = null;
	}

	private IEnumerator ReceiveMessage()
	{
		while (true)
		{
			if (Singleton<GlobalDataManager>.I.m_Player.status.isJoinGuild)
			{
				Singleton<NetworkManager>.I.Request<BoardGuildListSendParam, BoardGuildListModel>(BoardGuildListModel.URL, new BoardGuildListSendParam(), (BoardGuildListModel ret) =>
				{
					if (ret.Error != App.Network.Error.None || m_Menu == null)
					{
						return;
					}
					List<BoardMessageModel.Param> messages = ret.result.messages.FindAll(m => m.alreadyRead == 0 && !m.IsMe && !m_Shown.Contains(m.timestamp + m.message));
					foreach (BoardMessageModel.Param message in messages)
					{
						m_Shown.Add(message.timestamp + message.message);
					}
					m_Menu.CreateBoardNotify(messages);
				});
			}
			yield return new WaitForSeconds(RECEIVE_INTERVAL);
		}
	}

	private UI_Menu m_Menu;
	private Coroutine m_Receive;
	private HashSet<string> m_Shown = new HashSet<string>();
}

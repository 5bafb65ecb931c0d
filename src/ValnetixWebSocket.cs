/*
 * The co-op socket: one web socket to the room on the co-op relay. Messages are text (the packets'
 * JSON). Sending and receiving run on tasks; received messages wait in a queue that Update hands to
 * OnReceiveMessage, so they are always handled on the game's frame loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class ValnetixWebSocket : Singleton<ValnetixWebSocket>
{
	private const int BUFFER_SIZE = 8192;

	public Action<string> OnReceiveMessage;

	/// <summary>
	/// Called on the frame loop once the socket is closed from the other side or fails.
	/// </summary>
	public Action OnDisconnect;

	private ClientWebSocket m_Socket;

	private CancellationTokenSource m_Cancel;

	private Task m_SendTask = Task.CompletedTask;

	private readonly ConcurrentQueue<string> m_Received = new ConcurrentQueue<string>();

	private volatile bool m_IsDisconnected;

	public bool IsConnected()
	{
		return m_Socket != null && m_Socket.State == WebSocketState.Open;
	}

	/// <summary>
	/// Opens the socket to url (ws://host:port/room?user=id); onComplete tells whether it opened.
	/// </summary>
	public void Connect(string url, Action<bool> onComplete)
	{
		Close();
		m_Socket = new ClientWebSocket();
		m_Cancel = new CancellationTokenSource();
		m_IsDisconnected = false;
		ClientWebSocket socket = m_Socket;
		CancellationToken token = m_Cancel.Token;
		StartCoroutine(ConnectCoroutine(socket, socket.ConnectAsync(new Uri(url), token), token, onComplete));
	}

	private System.Collections.IEnumerator ConnectCoroutine(ClientWebSocket socket, Task connect, CancellationToken token, Action<bool> onComplete)
	{
		while (!connect.IsCompleted)
		{
			yield return null;
		}
		bool isConnected = connect.Status == TaskStatus.RanToCompletion && socket == m_Socket;
		if (isConnected)
		{
			Task.Run(() => ReceiveLoop(socket, token));
		}
		if (onComplete != null)
		{
			onComplete(isConnected);
		}
	}

	private async Task ReceiveLoop(ClientWebSocket socket, CancellationToken token)
	{
		byte[] buffer = new byte[BUFFER_SIZE];
		try
		{
			while (socket.State == WebSocketState.Open)
			{
				using (MemoryStream message = new MemoryStream())
				{
					WebSocketReceiveResult result;
					do
					{
						result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), token);
						if (result.MessageType == WebSocketMessageType.Close)
						{
							m_IsDisconnected = socket == m_Socket;
							return;
						}
						message.Write(buffer, 0, result.Count);
					}
					while (!result.EndOfMessage);
					m_Received.Enqueue(Encoding.UTF8.GetString(message.ToArray()));
				}
			}
		}
		catch (Exception)
		{
			m_IsDisconnected = !token.IsCancellationRequested && socket == m_Socket;
		}
	}

	/// <summary>
	/// Sends one message; messages go out in the order they are sent. Nothing is sent while closed.
	/// </summary>
	public void Send(string message)
	{
		if (!IsConnected())
		{
			return;
		}
		ClientWebSocket socket = m_Socket;
		CancellationToken token = m_Cancel.Token;
		byte[] bytes = Encoding.UTF8.GetBytes(message);
		m_SendTask = m_SendTask.ContinueWith(previous => socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, token)).Unwrap();
	}

	public void Close()
	{
		if (m_Socket == null)
		{
			return;
		}
		ClientWebSocket socket = m_Socket;
		CancellationTokenSource cancel = m_Cancel;
		m_Socket = null;
		m_Cancel = null;
		m_SendTask.ContinueWith(previous =>
		{
			if (socket.State == WebSocketState.Open)
			{
				socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(1000);
			}
			cancel.Cancel();
			socket.Dispose();
		});
		m_SendTask = Task.CompletedTask;
	}

	private void Update()
	{
		string message;
		while (m_Received.TryDequeue(out message))
		{
			if (OnReceiveMessage != null)
			{
				OnReceiveMessage(message);
			}
		}
		if (m_IsDisconnected)
		{
			m_IsDisconnected = false;
			Close();
			if (OnDisconnect != null)
			{
				OnDisconnect();
			}
		}
	}

	protected override void OnDestroy()
	{
		Close();
		base.OnDestroy();
	}
}

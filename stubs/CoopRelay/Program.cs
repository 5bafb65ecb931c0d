// Stand-in for the co-op relay server the game's rooms ran on (not the real server): a web socket
// server on 127.0.0.1. A client opens ws://127.0.0.1:<port>/<room id>?user=<access id>; every text
// message (a packet's JSON) a client sends is passed on unchanged to the other clients in the same
// room. The game finds it through GAME_COOP_URL (default ws://127.0.0.1:8790/).
//
// Run: dotnet run --project stubs/CoopRelay [port]   (or GAME_COOP_PORT; default 8790)
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;

// Run accepts requests until the listener closes, serving each on its own task. Serve puts the
// socket in its room, joins each message's frames and forwards the bytes to the room's other
// clients in turn through SendTo, whose per-client SendLock keeps two senders off one socket at
// once; on leaving, the client drops out of the room.
int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("GAME_COOP_PORT"), out int p) ? p : 8790;
var relay = new CoopRelay();
relay.Start(port);
Console.WriteLine($"CoopRelay listening on ws://127.0.0.1:{port}/");
await relay.Run();

public class CoopRelay
{
	class Client
	{
		public WebSocket Socket;
		public string User;
		public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
	}

	readonly HttpListener listener = new HttpListener();
	readonly ConcurrentDictionary<string, ConcurrentDictionary<Client, bool>> rooms = new();

	public void Start(int port)
	{
		listener.Prefixes.Add($"http://127.0.0.1:{port}/");
		listener.Start();
	}

	public void Stop()
	{
		foreach (var room in rooms.Values)
		{
			foreach (Client client in room.Keys)
			{
				client.Socket.Dispose();
			}
		}
		listener.Close();
	}

	public async Task Run()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception) when (!listener.IsListening)
			{
				return;
			}
			_ = Task.Run(() => Serve(context));
		}
	}

	async Task Serve(HttpListenerContext context)
	{
		if (!context.Request.IsWebSocketRequest)
		{
			context.Response.StatusCode = 400;
			context.Response.Close();
			return;
		}
		string roomId = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Trim('/'));
		var client = new Client { User = context.Request.QueryString["user"] ?? string.Empty };
		try
		{
			client.Socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
		}
		catch (Exception)
		{
			return;
		}
		var room = rooms.GetOrAdd(roomId, _ => new ConcurrentDictionary<Client, bool>());
		room[client] = true;
		Console.WriteLine($"{client.User} joined room {roomId} ({room.Count} in it)");
		var buffer = new byte[8192];
		try
		{
			while (client.Socket.State == WebSocketState.Open)
			{
				using var message = new MemoryStream();
				WebSocketReceiveResult result;
				do
				{
					result = await client.Socket.ReceiveAsync(buffer, CancellationToken.None);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						await client.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						return;
					}
					message.Write(buffer, 0, result.Count);
				}
				while (!result.EndOfMessage);
				byte[] data = message.ToArray();
				foreach (Client other in room.Keys)
				{
					if (other != client)
					{
						await SendTo(other, data);
					}
				}
			}
		}
		catch (Exception e) when (e is WebSocketException || e is HttpListenerException || e is ObjectDisposedException)
		{
		}
		finally
		{
			room.TryRemove(client, out _);
			Console.WriteLine($"{client.User} left room {roomId}");
		}
	}

	static async Task SendTo(Client client, byte[] data)
	{
		await client.SendLock.WaitAsync();
		try
		{
			if (client.Socket.State == WebSocketState.Open)
			{
				await client.Socket.SendAsync(data, WebSocketMessageType.Text, true, CancellationToken.None);
			}
		}
		catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException)
		{
		}
		finally
		{
			client.SendLock.Release();
		}
	}
}

/*
 * Checks co-op packet exchange through a local relay started for each test. The constructor resets
 * the engine loop and starts the relay, which publishes its websocket address in GAME_COOP_URL;
 * Dispose resets the loop again, stops the relay and clears that variable. Room builds a lobby
 * whose first two slots hold users 1 and 2, and RunUntil pumps frames until a condition holds. One
 * test connects a host and a guest in that room and broadcasts a READY status; the other shows
 * that without a room nothing is sent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Co-op through the relay stand-in: two CoopManagers in one room pass packets to each other, and
// without a room nothing is sent.
public class CoopTests : IDisposable
{
	readonly CoopRelay relay;

	public CoopTests()
	{
		EngineLoop.Reset();
		relay = StartRelay();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		relay.Stop();
		Environment.SetEnvironmentVariable("GAME_COOP_URL", null);
	}

	// The relay stand-in on a free port of 127.0.0.1, where the game looks for it.
	internal static CoopRelay StartRelay()
	{
		var relay = new CoopRelay();
		// Port 0 lets the OS choose a free port; the probe is stopped so the relay can bind the
		// same port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		relay.Start(port);
		// Run is not awaited, so the relay serves in the background while the test drives the
		// frames.
		_ = relay.Run();
		Environment.SetEnvironmentVariable("GAME_COOP_URL", "ws://127.0.0.1:" + port + "/");
		return relay;
	}

	static RoomModel.Param Room()
	{
		var room = new RoomModel.Param();
		room.userLobby = new RoomModel.UserLobby();
		room.userLobby.id = "lobby1";
		room.userLobby.hostUserId = 1;
		room.userLobby.slotInfos = new List<RoomModel.SlotInfo>();
		for (int i = 0; i < CoopManager.SLOT_MAX; i++)
		{
			var slot = new RoomModel.SlotInfo();
			// Slots 0 and 1 are APPLIED for user ids 1 and 2, the ids given to SetupRoom below;
			// hostUserId 1 makes the first manager the owner.
			slot.status = (int)(i < 2 ? RoomModel.SlotInfo.Status.APPLIED : RoomModel.SlotInfo.Status.WAITING);
			if (i < 2)
			{
				slot.userInfo = new RoomModel.UserInfo { userId = i + 1, name = "user" + (i + 1) };
			}
			room.userLobby.slotInfos.Add(slot);
		}
		return room;
	}

	static bool RunUntil(Func<bool> done)
	{
		// Up to 500 frames of 10 ms each, about 5 s; returning done() lets the caller's assert
		// fail on timeout.
		for (int i = 0; i < 500 && !done(); i++)
		{
			EngineLoop.RunFrame();
			Thread.Sleep(10);
		}
		return done();
	}

	[Fact]
	public void AnInGamePacketFromOneClientArrivesAsItsTypeAtTheOther()
	{
		CoopManager host = new GameObject("CoopManager host").AddComponent<CoopManager>();
		CoopManager guest = new GameObject("CoopManager guest").AddComponent<CoopManager>();
		host.SetupRoom(Room(), 1);
		guest.SetupRoom(Room(), 2);
		Assert.True(host.IsRoomOwner());
		Assert.False(guest.IsRoomOwner());
		Assert.True(RunUntil(() => host.GetComponent<ValnetixWebSocket>().IsConnected() && guest.GetComponent<ValnetixWebSocket>().IsConnected()));

		var status = new Coop_Model_ClientStatus();
		host.GetLocalClientInfo().status = CoopManager.ClientStatus.READY;
		status.status = (int)host.GetLocalClientInfo().status;
		status.dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID;
		bool acknowledged = false;
		host.SendInGameEventPacketBroadcast(status, true, ack => acknowledged = ack.positive);

		Assert.True(RunUntil(() => guest.GetClientInfo("1").status == CoopManager.ClientStatus.READY && acknowledged));
		// Only the host broadcast, so its view of the guest stays at WAIT.
		Assert.Equal(CoopManager.ClientStatus.WAIT, host.GetClientInfo("2").status);
	}

	[Fact]
	public void WithoutARoomNothingIsSent()
	{
		CoopManager coop = new GameObject("CoopManager").AddComponent<CoopManager>();
		Assert.False(coop.IsCoop);
		var status = new Coop_Model_ClientStatus();
		coop.SendInGameEventPacketBroadcast(status);
		// A sequence_no still at 0 shows the packet was never numbered for sending.
		Assert.Equal(0, status.sequence_no);
		Assert.False(coop.GetComponent<ValnetixWebSocket>().IsConnected());
	}
}

/*
 * Co-op play: the room (created, joined, refreshed and left through the API server's ajax/coop
 * requests), its four slots and their clients, and the packets the clients exchange through the
 * co-op relay. The relay is named by the GAME_COOP_URL environment variable (default
 * ws://127.0.0.1:8790/); the room's socket is ValnetixWebSocket. IsCoop stays false until a room
 * is joined, and while it is false packets go nowhere, so single play needs no relay.
 * Each client is known by its access id, the user id as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class CoopManager : Singleton<CoopManager>
{
	public const string DEFAULT_COOP_URL = "ws://127.0.0.1:8790/";

	public const int SLOT_MAX = 4;

	private const float REFRESH_ROOM_INTERVAL = 3f;

	/// <summary>
	/// The numbers are the ones the server and the board use for the game type (gt).
	/// </summary>
	public enum GameType
	{
		Coop4 = 0,
		COOP = Coop4,
		Coop2p = 1,
		Single2p = 2,
	}

	public enum ClientStatus
	{
		NONE = 0,
		WAIT,
		READY,
		START,
		SETTING_MONSTER,
		SETTING_MAP,
		SETTING_OBJECT,
		SETTING_FIELD,
		SETTING_PLAYER,
		SYNC_COMPLETE,
		PLAY_INGAME,
		CLEAR,
		LEAVE,
	}

	private enum Phase
	{
		None,
		Lobby,
		InGame,
	}

	/// <summary>
	/// A client in the room: who it is, how far it is and the units it brings.
	/// </summary>
	public class ClientInfo
	{
		public string accessId;
		public int userId;
		public string userName;
		public ClientStatus status = ClientStatus.WAIT;
		public int slotIndex;
		public bool isOwner;
		public int continueCount;
		public RoomModel.Equipment equipment;
		public CardModel.Param card;
		public WeaponModel.Param weapon;
		public UnitModel.Param UnitParam;
		public UnitModel.Param[] UnitParams = new UnitModel.Param[0];
	}

	public class SlotInfo
	{
		public RoomModel.SlotInfo.Status status = RoomModel.SlotInfo.Status.WAITING;
		public ClientInfo clientInfo;
		public Player lobbyPlayer;
		public string continueToken;
	}

	/// <summary>
	/// Asks the server to publish the room's open slots (to followers only, or to everyone).
	/// </summary>
	public class RequestOpenOnline
	{
		public string id;
		public int isFollow;
		public int gt;
		public static string path = "ajax/coop/publish";
	}

	private bool m_IsCoop;

	public bool IsCoop
	{
		get { return m_IsCoop; }
		set { m_IsCoop = value; }
	}

	public bool IsCoop4
	{
		get { return IsCoop && gameType == GameType.Coop4; }
	}

	public bool IsCoop2p
	{
		get { return IsCoop && (gameType == GameType.Coop2p || gameType == GameType.Single2p); }
	}

	public bool IsGTSingle2p
	{
		get { return IsCoop && gameType == GameType.Single2p; }
	}

	public GameType gameType = GameType.Coop4;

	public RoomModel.Param RoomInfo { get; private set; }

	public SlotInfo[] SlotList { get; private set; }

	public ClientInfo[] ClientList
	{
		get { return SlotList.Select(slot => slot.clientInfo).ToArray(); }
	}

	public bool isAutoMatchingOpen;

	public bool isEnableChangeCharaInRestrictedQuest;

	public bool IsEnableButtonTap = true;

	public string bgmNameLobby = string.Empty;

	public string bgmNameClear = string.Empty;

	public int buddyPlayerSlotNo = -1;

	public UnitModel.Param buddyPlayer;

	public int availableNum;

	public int[] slotPublish = new int[SLOT_MAX];

	public event Action OnInvokeMatch;

	public event Action OnConfirm;

	/// <summary>
	/// 2人協力の相棒: the first applied slot of another client.
	/// </summary>
	public SlotInfo buddySlot
	{
		get { return SlotList.FirstOrDefault(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED && slot.clientInfo != null && slot.clientInfo.accessId != GetLocalAccessId()); }
	}

	public ClientInfo buddyInfo
	{
		get
		{
			SlotInfo slot = buddySlot;
			return slot != null ? slot.clientInfo : null;
		}
	}

	/// <summary>
	/// The owner shares the quest result (failure) with the guests once the room's quest is synced.
	/// </summary>
	public bool IsQuestResultSync
	{
		get { return RoomInfo != null && RoomInfo.userLobby != null && RoomInfo.userLobby.isQuestSync; }
	}

	private Phase m_Phase;

	private ValnetixWebSocket m_Socket;

	private int m_SequenceNo;

	private Dictionary<int, Func<Coop_Model_ACK, bool>> m_AckCallbacks = new Dictionary<int, Func<Coop_Model_ACK, bool>>();

	private HashSet<string> m_MatchAccepted = new HashSet<string>();

	private Dictionary<int, string> m_ContinueTokens = new Dictionary<int, string>();

	private Coroutine m_RefreshCoroutine;

	private int m_MyCharacterSlotNo = -1;

	private int m_LocalUserId;

	protected override void Awake()
	{
		base.Awake();
		m_Socket = gameObject.GetComponent<ValnetixWebSocket>();
		if (m_Socket == null)
		{
			m_Socket = gameObject.AddComponent<ValnetixWebSocket>();
		}
		m_Socket.OnReceiveMessage = OnReceiveMessage;
		m_Socket.OnDisconnect = OnDisconnect;
		Clear();
	}

	public static string GetCoopURL()
	{
		string url = Environment.GetEnvironmentVariable("GAME_COOP_URL");
		if (string.IsNullOrEmpty(url))
		{
			url = DEFAULT_COOP_URL;
		}
		return url.EndsWith("/") ? url : url + "/";
	}

	/// <summary>
	/// Forgets the room, its clients and the match; the socket to the relay is closed.
	/// </summary>
	public void Clear()
	{
		StopRefreshRoomInfo();
		if (m_Socket != null)
		{
			m_Socket.Close();
		}
		IsCoop = false;
		if (SlotList != null)
		{
			DestroyLobbyPlayers();
		}
		RoomInfo = new RoomModel.Param();
		SlotList = new SlotInfo[SLOT_MAX];
		for (int i = 0; i < SLOT_MAX; i++)
		{
			SlotList[i] = new SlotInfo();
		}
		m_Phase = Phase.None;
		m_AckCallbacks.Clear();
		m_MatchAccepted.Clear();
		m_ContinueTokens.Clear();
		m_MyCharacterSlotNo = -1;
		buddyPlayerSlotNo = -1;
		buddyPlayer = null;
		availableNum = 0;
		slotPublish = new int[SLOT_MAX];
		IsEnableButtonTap = true;
	}

	#region Room
	public void CreateRoom(int questId, string locationId, RoomModel.SlotInfo.Status status, bool isEventMode, bool isGuild, int userLobbyId, Action<App.Network.Error> onComplete)
	{
		RoomModel.RequestCreate param = new RoomModel.RequestCreate();
		param.questId = questId;
		param.gameType = (int)gameType;
		param.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		param.isGuild = isGuild ? 1 : 0;
		param.userLobbyId = userLobbyId;
		RequestRoom(RoomModel.RequestCreate.path, param, onComplete);
	}

	public void JoinRoom(int questId, string partyNumber, RoomModel.SlotInfo.Status status, Action<App.Network.Error> onComplete)
	{
		RoomModel.RequestJoin param = new RoomModel.RequestJoin();
		param.questId = questId;
		param.partyNumber = partyNumber;
		param.gameType = (int)gameType;
		RequestRoom(RoomModel.RequestJoin.path, param, onComplete);
	}

	public void JoinRoomWithCode(string inviteCode, RoomModel.SlotInfo.Status status, Action<App.Network.Error> onComplete)
	{
		RoomModel.RequestJoinWithCode param = new RoomModel.RequestJoinWithCode();
		param.inviteMultiCode = inviteCode;
		param.gameType = (int)gameType;
		RequestRoom(RoomModel.RequestJoinWithCode.path, param, onComplete);
	}

	public void JoinRoomRandomDifficulty(int locationId, int difficulty, RoomModel.SlotInfo.Status status, Action<App.Network.Error> onComplete)
	{
		RoomModel.RequestJoinRandomDifficulty param = new RoomModel.RequestJoinRandomDifficulty();
		param.isRandom = true;
		param.locationId = locationId;
		param.difficulty = difficulty;
		param.gameType = (int)gameType;
		RequestRoom(RoomModel.RequestJoinRandomDifficulty.path, param, onComplete);
	}

	public void JoinRoomRandomQuest(int lobbyId, int questId, bool isMutualFollow, RoomModel.SlotInfo.Status status, Action<App.Network.Error> onComplete)
	{
		RoomModel.RequestJoinRandomQuest param = new RoomModel.RequestJoinRandomQuest();
		param.isRandom = true;
		param.isMutualFollow = isMutualFollow;
		param.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		param.questId = questId;
		param.gameType = (int)gameType;
		RequestRoom(RoomModel.RequestJoinRandomQuest.path, param, onComplete);
	}

	public void JoinNormalRoom(int areaId, Action<App.Network.Error> onComplete)
	{
		RoomModel.RequestJoinNormal param = new RoomModel.RequestJoinNormal();
		param.areaId = areaId;
		param.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		param.gameType = (int)gameType;
		RequestRoom(RoomModel.RequestJoinNormal.path, param, onComplete);
	}

	private void RequestRoom<TSend>(string path, TSend param, Action<App.Network.Error> onComplete)
	{
		Singleton<NetworkManager>.I.Request<TSend, RoomModel>(path, param, ret =>
		{
			if (ret.Error == App.Network.Error.None)
			{
				SetupRoom(ret.result, Singleton<GlobalDataManager>.I.m_Player.info.id);
			}
			if (onComplete != null)
			{
				onComplete(ret.Error);
			}
		});
	}

	/// <summary>
	/// Takes the room the server answered, joined as the user localUserId, fills the slots from it
	/// and opens the socket to the room on the relay; the room's clients are told that this one joined.
	/// </summary>
	public void SetupRoom(RoomModel.Param room, int localUserId)
	{
		m_LocalUserId = localUserId;
		RoomInfo = room;
		IsCoop = true;
		m_Phase = Phase.Lobby;
		UpdateSlots();
		if (room.userLobby == null)
		{
			return;
		}
		string url = GetCoopURL() + Uri.EscapeDataString(room.userLobby.id) + "?user=" + Uri.EscapeDataString(GetLocalAccessId());
		m_Socket.Connect(url, isConnected =>
		{
			if (isConnected)
			{
				SendRoomPacketBroadcast(new Coop_Model_RoomJoin(), false, false);
			}
		});
	}

	/// <summary>
	/// Rebuilds the slots from RoomInfo; a client that stays keeps its status and continue count.
	/// </summary>
	private void UpdateSlots()
	{
		SlotInfo[] slots = new SlotInfo[SLOT_MAX];
		List<RoomModel.SlotInfo> roomSlots = RoomInfo.userLobby != null ? RoomInfo.userLobby.slotInfos : null;
		for (int i = 0; i < SLOT_MAX; i++)
		{
			SlotInfo slot = new SlotInfo();
			slot.lobbyPlayer = SlotList[i].lobbyPlayer;
			slot.continueToken = SlotList[i].continueToken;
			slots[i] = slot;
			if (roomSlots == null || i >= roomSlots.Count || roomSlots[i] == null)
			{
				continue;
			}
			slot.status = (RoomModel.SlotInfo.Status)roomSlots[i].status;
			RoomModel.UserInfo user = roomSlots[i].userInfo;
			if (user == null)
			{
				continue;
			}
			ClientInfo previous = GetClientInfo(user.userId.ToString());
			ClientInfo info = CreateClientInfo(user, i);
			if (previous != null)
			{
				info.status = previous.status;
				info.continueCount = previous.continueCount;
			}
			slot.clientInfo = info;
		}
		// A client that was in the room and is no longer in it has left.
		foreach (SlotInfo old in SlotList)
		{
			if (old.clientInfo == null || slots.Any(slot => slot.clientInfo != null && slot.clientInfo.accessId == old.clientInfo.accessId))
			{
				continue;
			}
			if (m_Phase == Phase.InGame)
			{
				old.clientInfo.status = ClientStatus.LEAVE;
				slots[old.clientInfo.slotIndex].clientInfo = old.clientInfo;
				slots[old.clientInfo.slotIndex].status = RoomModel.SlotInfo.Status.APPLIED;
			}
		}
		// A lobby character stays while its member stays in the lobby's slot with the card it was popped with.
		for (int i = 0; i < SLOT_MAX; i++)
		{
			if (slots[i].lobbyPlayer != null && !(m_Phase == Phase.Lobby && slots[i].clientInfo != null && SlotList[i].clientInfo != null && slots[i].clientInfo.accessId == SlotList[i].clientInfo.accessId
				&& slots[i].clientInfo.UnitParam?.Card.ucId == slots[i].lobbyPlayer.unit.Card.ucId))
			{
				Destroy(slots[i].lobbyPlayer.gameObject);
				slots[i].lobbyPlayer = null;
			}
		}
		SlotList = slots;
		for (int i = 0; i < SLOT_MAX; i++)
		{
			if (m_Phase == Phase.Lobby && slots[i].lobbyPlayer == null && slots[i].clientInfo != null && slots[i].clientInfo.UnitParam != null)
			{
				StartCoroutine(PopLobbyPlayer(i));
			}
		}
		if (RoomInfo.publishInfo != null)
		{
			slotPublish = new int[] { 0, RoomInfo.publishInfo.slotState1, RoomInfo.publishInfo.slotState2, RoomInfo.publishInfo.slotState3 };
			availableNum = RoomInfo.publishInfo.availableNum;
		}
	}

	/// <summary>
	/// The member of the slot stands in the lobby as its character, which plays the member's emotions; a slot
	/// filled anew while the character loads makes its own.
	/// </summary>
	private IEnumerator PopLobbyPlayer(int slotIndex)
	{
		SlotInfo slot = SlotList[slotIndex];
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForPortalLobby(slot.clientInfo.UnitParam));
		if (slot == SlotList[slotIndex] && slot.lobbyPlayer == null)
		{
			slot.lobbyPlayer = Singleton<CharacterManager>.I.PopPotalLobbyCharacter(slot.clientInfo.UnitParam, Vector3.right * slotIndex, Quaternion.identity, LayerMask.NameToLayer("Player"));
		}
	}

	private void DestroyLobbyPlayers()
	{
		foreach (SlotInfo slot in SlotList.Where(slot => slot.lobbyPlayer != null))
		{
			Destroy(slot.lobbyPlayer.gameObject);
			slot.lobbyPlayer = null;
		}
	}

	private ClientInfo CreateClientInfo(RoomModel.UserInfo user, int slotIndex)
	{
		ClientInfo info = new ClientInfo();
		info.accessId = user.userId.ToString();
		info.userId = user.userId;
		info.userName = user.name;
		info.slotIndex = slotIndex;
		info.isOwner = RoomInfo.userLobby != null && RoomInfo.userLobby.hostUserId == user.userId;
		info.equipment = user.equipment;
		info.card = user.card;
		info.weapon = user.weapon;
		info.UnitParam = CreateUnitParam(user.equipment, user.card, user.weapon, user.accessory);
		List<UnitModel.Param> units = new List<UnitModel.Param>();
		if (user.equipments != null)
		{
			foreach (RoomModel.Equipment equipment in user.equipments)
			{
				CardModel.Param card = user.GetCard(equipment.ucid);
				if (card == null)
				{
					continue;
				}
				units.Add(CreateUnitParam(equipment, card, user.GetWeapon(equipment.uwid, card.WeaponType), user.GetAccessory(equipment.uaid)));
			}
		}
		else if (info.UnitParam != null)
		{
			units.Add(info.UnitParam);
		}
		info.UnitParams = units.ToArray();
		if (info.card == null && info.UnitParams.Length > 0)
		{
			info.card = info.UnitParams[0].Card;
			info.weapon = info.UnitParams[0].Weapon;
		}
		return info;
	}

	private static UnitModel.Param CreateUnitParam(RoomModel.Equipment equipment, CardModel.Param card, WeaponModel.Param weapon, AccessoryModel.Param accessory)
	{
		if (card == null)
		{
			return null;
		}
		UnitModel.Param unit = new UnitModel.Param();
		if (equipment != null)
		{
			unit.ueId = equipment.eid;
		}
		unit.Card = card;
		unit.Weapon = weapon;
		unit.Accessory = accessory;
		return unit;
	}

	public void UpdateRoomInfo(Action<bool> onComplete)
	{
		RequestRoomInfo(error =>
		{
			if (onComplete != null)
			{
				onComplete(error == App.Network.Error.None);
			}
		});
	}

	private void RequestRoomInfo(Action<App.Network.Error> onComplete)
	{
		if (RoomInfo == null || RoomInfo.userLobby == null)
		{
			onComplete(App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY);
			return;
		}
		RoomModel.RequestRoomInfo param = new RoomModel.RequestRoomInfo();
		param.id = RoomInfo.userLobby.id;
		param.gameType = (int)gameType;
		Singleton<NetworkManager>.I.Request<RoomModel.RequestRoomInfo, RoomModel>(RoomModel.RequestRoomInfo.path, param, ret =>
		{
			if (ret.Error == App.Network.Error.None && ret.result.userLobby != null)
			{
				RoomModel.Param room = ret.result;
				if (room.questInfo == null)
				{
					room.questInfo = RoomInfo.questInfo;
				}
				if (room.locationInfo == null)
				{
					room.locationInfo = RoomInfo.locationInfo;
				}
				RoomInfo = room;
				UpdateSlots();
			}
			onComplete(ret.Error);
		});
	}

	/// <summary>
	/// Asks the server for the room every few seconds from delay on, and tells onRefresh each answer.
	/// </summary>
	public void StartRefreshRoomInfo(Action<App.Network.Error> onRefresh, float delay = 0f)
	{
		StopRefreshRoomInfo();
		m_RefreshCoroutine = StartCoroutine(RefreshRoomInfo(onRefresh, delay));
	}

	private IEnumerator RefreshRoomInfo(Action<App.Network.Error> onRefresh, float delay)
	{
		yield return new WaitForSeconds(delay);
		while (true)
		{
			bool isComplete = false;
			RequestRoomInfo(error =>
			{
				isComplete = true;
				onRefresh(error);
			});
			while (!isComplete)
			{
				yield return null;
			}
			yield return new WaitForSeconds(REFRESH_ROOM_INTERVAL);
		}
	}

	public void StopRefreshRoomInfo()
	{
		if (m_RefreshCoroutine != null)
		{
			StopCoroutine(m_RefreshCoroutine);
			m_RefreshCoroutine = null;
		}
	}

	/// <summary>
	/// Gives up the room on the server; onComplete tells whether the server agreed. No room is no error.
	/// </summary>
	public void CancelRoom(Action<bool> onComplete)
	{
		StopRefreshRoomInfo();
		if (RoomInfo == null || RoomInfo.userLobby == null)
		{
			Clear();
			if (onComplete != null)
			{
				onComplete(true);
			}
			return;
		}
		SendRoomPacketBroadcast(new Coop_Model_RoomLeave(), false, false);
		RoomModel.RequestLeave param = new RoomModel.RequestLeave();
		param.id = RoomInfo.userLobby.id;
		param.gameType = (int)gameType;
		Singleton<NetworkManager>.I.Request<RoomModel.RequestLeave, RoomModel>(RoomModel.RequestLeave.path, param, ret =>
		{
			Clear();
			if (onComplete != null)
			{
				onComplete(ret.Error == App.Network.Error.None || ret.Error == App.Network.Error.ERR_COOP_CANCEL_ALREADY);
			}
		});
	}

	/// <summary>
	/// Leaves the room whatever the server answers.
	/// </summary>
	public void LeaveRoom(Action onComplete)
	{
		CancelRoom(ret =>
		{
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	public void UpdateDeck(ulong ueId, Action<bool> onComplete)
	{
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		DeckUpdateDeckSendParam param = new DeckUpdateDeckSendParam();
		param.dn = player.status.deckNo;
		// The chosen unit leads; where it stood in the hand, the old leader takes its place.
		UnitModel.Param[] hand = player.CurrentDeck.HandUnits.ToArray();
		int place = Array.FindIndex(hand, unit => unit.UeId == ueId);
		if (place > 0)
		{
			hand[place] = hand[0];
		}
		param.SetUeids(hand);
		param.ueid0 = ueId.ToString();
		Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, param, ret =>
		{
			if (ret.Error == App.Network.Error.None)
			{
				player.stockCards = ret.result.cards;
				player.decks = ret.result.decks;
			}
			if (onComplete != null)
			{
				onComplete(ret.Error == App.Network.Error.None);
			}
		});
	}

	public void OpenOnline(string lobbyId, bool isFollow)
	{
		RequestOpenOnline param = new RequestOpenOnline();
		param.id = lobbyId;
		param.isFollow = isFollow ? 1 : 0;
		param.gt = (int)gameType;
		Singleton<NetworkManager>.I.Request<RequestOpenOnline, RoomModel>(RequestOpenOnline.path, param, ret =>
		{
			if (ret.Error == App.Network.Error.None && ret.result.userLobby != null)
			{
				RoomInfo = ret.result;
				UpdateSlots();
			}
		});
	}

	/// <summary>
	/// The invite code this device was started with is used up once its room is left.
	/// </summary>
	public void DeleteInviteCodeMine()
	{
		Dictionary<string, string> keys = Singleton<GlobalDataManager>.I.m_AppArgKeys;
		if (keys.ContainsKey(GlobalDataManager.APPARGKEY_INVITETOMULTI))
		{
			PlayerPrefs.DeleteKey(keys[GlobalDataManager.APPARGKEY_INVITETOMULTI]);
		}
	}

	public void OnMissionSelected(CoopQuestModel.Mission mission)
	{
		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = mission.locationId;
	}
	#endregion

	#region Clients
	public string GetLocalAccessId()
	{
		return m_LocalUserId.ToString();
	}

	public ClientInfo GetClientInfo(string accessId)
	{
		foreach (SlotInfo slot in SlotList)
		{
			if (slot.clientInfo != null && slot.clientInfo.accessId == accessId)
			{
				return slot.clientInfo;
			}
		}
		return null;
	}

	public ClientInfo GetLocalClientInfo()
	{
		return GetClientInfo(GetLocalAccessId());
	}

	public SlotInfo GetMySlot()
	{
		string accessId = GetLocalAccessId();
		return SlotList.FirstOrDefault(slot => slot.clientInfo != null && slot.clientInfo.accessId == accessId);
	}

	private IEnumerable<ClientInfo> GetValidClients()
	{
		return SlotList.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED && slot.clientInfo != null && slot.clientInfo.status != ClientStatus.LEAVE).Select(slot => slot.clientInfo);
	}

	public int GetValidClientCount()
	{
		return GetValidClients().Count();
	}

	public bool IsRoomOwner()
	{
		return RoomInfo != null && RoomInfo.userLobby != null && RoomInfo.userLobby.hostUserId == m_LocalUserId;
	}

	/// <summary>
	/// The host is the first client still in the room, so it changes when the owner leaves.
	/// </summary>
	public bool IsHostPlayer()
	{
		ClientInfo host = GetValidClients().FirstOrDefault();
		return host != null && host.accessId == GetLocalAccessId();
	}

	/// <summary>
	/// Outside co-op, or when every other client has left.
	/// </summary>
	public bool IsSinglePlayer()
	{
		return !IsCoop || GetValidClientCount() <= 1;
	}

	public bool IsMyChara(int playerSlotNo)
	{
		if (IsCoop2p)
		{
			Player player = Singleton<InGameManager>.I.players[playerSlotNo];
			return Singleton<InGameManager>.I.partyMembers.Contains(player);
		}
		ClientInfo local = GetLocalClientInfo();
		return local == null || local.slotIndex == playerSlotNo;
	}

	public bool IsInLobby()
	{
		return m_Phase == Phase.Lobby;
	}

	public bool IsInGame()
	{
		return m_Phase == Phase.InGame;
	}

	public bool IsInStage()
	{
		return IsInGame() && Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.IsUserControlable();
	}

	public void SetValidPlayersStatus(ClientStatus status)
	{
		foreach (ClientInfo info in GetValidClients())
		{
			info.status = status;
		}
	}

	/// <summary>
	/// The local stage is loaded; the others are told so.
	/// </summary>
	public void SetSettingCompleteStatus()
	{
		ClientInfo local = GetLocalClientInfo();
		if (local == null)
		{
			return;
		}
		local.status = ClientStatus.SYNC_COMPLETE;
		SendClientStatus(local.status);
	}

	public bool IsValidPlayersSettingCompleteStatus()
	{
		return GetValidClients().All(info => info.status == ClientStatus.SYNC_COMPLETE || info.status == ClientStatus.PLAY_INGAME);
	}

	private void SendClientStatus(ClientStatus status)
	{
		Coop_Model_ClientStatus packet = new Coop_Model_ClientStatus();
		packet.status = (int)status;
		SendRoomPacketBroadcast(packet, false, false);
	}
	#endregion

	#region Match
	/// <summary>
	/// The owner asks every guest to accept the start; the match starts once all have.
	/// </summary>
	public void PrepareInvokeMatch()
	{
		m_MatchAccepted.Clear();
		SendRoomPacketBroadcast(new Coop_Model_MatchConfirm(), false, false);
		if (GetValidClientCount() <= 1)
		{
			InvokeMatchStart();
		}
	}

	public void InvokeMatchStart()
	{
		SendRoomPacketBroadcast(new Coop_Model_MatchStart(), false, false);
		StartMatch();
	}

	/// <summary>
	/// Every client generates the room's quest and goes in game.
	/// </summary>
	private void StartMatch()
	{
		if (m_Phase == Phase.InGame)
		{
			return;
		}
		StopRefreshRoomInfo();
		m_Phase = Phase.InGame;
		DestroyLobbyPlayers();
		ClientInfo local = GetLocalClientInfo();
		if (local != null)
		{
			local.status = ClientStatus.START;
		}
		if (OnInvokeMatch != null)
		{
			OnInvokeMatch();
		}
		QuestGenerateModel.RequestCoop param = new QuestGenerateModel.RequestCoop();
		param.id = RoomInfo.userLobby.id;
		param.gameType = (int)gameType;
		Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestCoop, QuestGenerateModel>(QuestGenerateModel.RequestCoop.path, param, ret =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, sel => LeaveRoom(() => SceneManager.ChangeOutGame(OutGameManager.Scene.Portal)));
				return;
			}
			Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
			if (RoomInfo.questInfo != null)
			{
				Singleton<GlobalDataManager>.I.m_CurrentQuest = RoomInfo.questInfo;
			}
			if (RoomInfo.locationInfo != null)
			{
				Singleton<GlobalDataManager>.I.m_CurrentLocation = RoomInfo.locationInfo;
			}
			SetTargetTokens(ret.result.userContinueTokens);
			// In the two-player game the other member's leader comes in as the buddy.
			buddyPlayer = buddyInfo != null ? buddyInfo.UnitParams[0] : null;
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
		});
	}

	/// <summary>
	/// Ends the match: the socket to the relay is closed and play goes on alone. The room is held until it is
	/// left (LeaveRoom, CancelRoom).
	/// </summary>
	public void StopMatch(Action onComplete)
	{
		StopRefreshRoomInfo();
		m_Socket.Close();
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public Coop_Model_RoomLeave CreateLoopBackRoomLeavePacket(string accessId)
	{
		Coop_Model_RoomLeave packet = new Coop_Model_RoomLeave();
		packet.from_user_id = accessId;
		packet.dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID;
		return packet;
	}

	/// <summary>
	/// In the lobby a client that leaves frees its slot.
	/// </summary>
	public void ProcessRoomRoomLeavePacket(Coop_Model_RoomLeave packet)
	{
		foreach (SlotInfo slot in SlotList)
		{
			if (slot.clientInfo != null && slot.clientInfo.accessId == packet.from_user_id)
			{
				slot.clientInfo = null;
				slot.status = RoomModel.SlotInfo.Status.WAITING;
			}
		}
	}

	/// <summary>
	/// In game a client that leaves keeps its slot, and its characters stay under AI.
	/// </summary>
	public void ProcessInGameRoomLeavePacket(Coop_Model_RoomLeave packet)
	{
		ClientInfo info = GetClientInfo(packet.from_user_id);
		if (info != null)
		{
			info.status = ClientStatus.LEAVE;
		}
	}
	#endregion

	#region InGame
	public int GetRemainContinueCount()
	{
		ClientInfo local = GetLocalClientInfo();
		int count = local != null ? local.continueCount : 0;
		return Mathf.Max(0, Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount - count);
	}

	public bool canCoopContinue()
	{
		return GetRemainContinueCount() > 0;
	}

	public void IncrementMyCountinueCount()
	{
		ClientInfo local = GetLocalClientInfo();
		if (local != null)
		{
			local.continueCount++;
		}
	}

	public void SetTargetTokens(List<QuestGenerateModel.UserContinueToken> tokens)
	{
		if (tokens == null)
		{
			return;
		}
		foreach (QuestGenerateModel.UserContinueToken token in tokens)
		{
			m_ContinueTokens[token.userId] = token.continueToken;
			foreach (SlotInfo slot in SlotList)
			{
				if (slot.clientInfo != null && slot.clientInfo.userId == token.userId)
				{
					slot.continueToken = token.continueToken;
				}
			}
		}
	}

	/// <summary>
	/// The continue token of the client whose character playerId is, when that is another client.
	/// </summary>
	public bool GetTargetToken(int playerId, out int targetUserId, out string targetCt)
	{
		targetUserId = 0;
		targetCt = null;
		ClientInfo info = null;
		if (IsCoop2p)
		{
			info = IsMyChara(playerId) ? null : buddyInfo;
		}
		else if (playerId >= 0 && playerId < SLOT_MAX)
		{
			info = SlotList[playerId].clientInfo;
		}
		if (info == null || info.accessId == GetLocalAccessId() || !m_ContinueTokens.ContainsKey(info.userId))
		{
			return false;
		}
		targetUserId = info.userId;
		targetCt = m_ContinueTokens[info.userId];
		return true;
	}

	/// <summary>
	/// The local player now plays the character in playerSlotNo; the others are told so.
	/// </summary>
	public void OnCoopCharacterChange(int playerSlotNo, bool isDead = false)
	{
		Coop_Model_CharacterChange packet = new Coop_Model_CharacterChange();
		packet.dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID;
		packet.oldPlayerId = m_MyCharacterSlotNo;
		packet.newPlayerId = playerSlotNo;
		packet.isDead = isDead;
		m_MyCharacterSlotNo = playerSlotNo;
		SendInGameEventPacketBroadcast(packet);
	}

	private void ProcessCharacterChange(Coop_Model_CharacterChange packet)
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		Player[] players = Singleton<InGameManager>.I.players;
		if (packet.oldPlayerId >= 0 && packet.oldPlayerId < players.Length && players[packet.oldPlayerId] != null)
		{
			players[packet.oldPlayerId].gameObject.SetActive(false);
		}
		if (packet.newPlayerId >= 0 && packet.newPlayerId < players.Length && players[packet.newPlayerId] != null)
		{
			players[packet.newPlayerId].gameObject.SetActive(true);
			buddyPlayerSlotNo = packet.newPlayerId;
			buddyPlayer = players[packet.newPlayerId].unit;
		}
	}

	/// <summary>
	/// A four-player character died; the quest fails when no one is left, and the local player's own character is
	/// offered the continue.
	/// </summary>
	public void OnCoopCharacterDeath(Player player)
	{
		if (!CheckCoopQuestFailed() && player == Singleton<CharacterManager>.I.myChara)
		{
			ShowCoopContinue(Array.IndexOf(Singleton<InGameManager>.I.players, player));
		}
	}

	/// <summary>
	/// The local party is down: the quest fails when no one is left, else the character played last is offered the
	/// continue.
	/// </summary>
	public void OnCoopPartyDeath()
	{
		if (!CheckCoopQuestFailed())
		{
			ShowCoopContinue(Singleton<InGameManager>.I.CurrentCharacterSlotNo);
		}
	}

	/// <summary>
	/// The co-op continue dialog while continues are left, else the retire dialog; a retire leaves as the pause's does.
	/// </summary>
	private void ShowCoopContinue(int playerId)
	{
		if (!canCoopContinue())
		{
			Singleton<UIManager>.I.CommonUI.OpenCoopRetireDialog(() => Singleton<StageManager>.I.RetireMission());
			return;
		}
		Singleton<InGameManager>.I.ShowCoopContinueDialog(playerId, isContinued =>
		{
			if (isContinued)
			{
				IncrementMyCountinueCount();
			}
			else
			{
				Singleton<StageManager>.I.RetireMission();
			}
		});
	}

	/// <summary>
	/// Fails the quest when no player character is alive any more; tells whether it did.
	/// </summary>
	public bool CheckCoopQuestFailed()
	{
		if (!Singleton<InGameManager>.IsValid() || !Singleton<StageManager>.IsValid())
		{
			return false;
		}
		foreach (Player player in Singleton<InGameManager>.I.players)
		{
			if (player != null && player.IsAlive())
			{
				return false;
			}
		}
		Singleton<StageManager>.I.FailMission();
		return true;
	}

	public void CloseCoopDialogs()
	{
		Singleton<UIManager>.I.CommonUI.CloseCoopContinueDialog();
		Singleton<UIManager>.I.CommonUI.CloseCoopRetireDialog();
	}

	/// <summary>
	/// The appeal after a clear shows its remaining time through the clear state; the clients' own
	/// status dialog is no longer needed then.
	/// </summary>
	public void ShowAppealTimeMessage()
	{
		Singleton<UIManager>.I.CommonUI.CloseCoopStatusDialog();
	}

	/// <summary>
	/// A character of another client is driven by its packets, so it gets a NetworkController.
	/// </summary>
	public void SetCharacterAIControllerOnDemand(Character character)
	{
		if (!IsCoop || !character.IsPuppet)
		{
			return;
		}
		if (character.GetComponent<NetworkController>() == null)
		{
			character.controller = character.gameObject.AddComponent<NetworkController>();
		}
	}
	#endregion

	#region Send
	public void SendInGameEventPacketBroadcast<T>(T packet, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		Send(packet, typeof(T), promise, onReceiveAck, null);
	}

	public void SendInGameEventPacketBroadcast(Coop_Model_Base packet, Type type, bool promise = true)
	{
		Send(packet, type, promise, null, null);
	}

	public void SendInGamePacketBroadcast<T>(T packet, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		Send(packet, typeof(T), promise, onReceiveAck, null);
	}

	/// <summary>
	/// Sent to the host only; the host itself handles it at once.
	/// </summary>
	public void SendInGameEventPacketToHost<T>(T packet, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		ClientInfo host = GetValidClients().FirstOrDefault();
		if (host == null || host.accessId == GetLocalAccessId())
		{
			packet.from_user_id = GetLocalAccessId();
			Receive(packet);
			return;
		}
		Send(packet, typeof(T), promise, onReceiveAck, host.accessId);
	}

	public void SendInGameStatePacketBroadcast<T>(T packet, bool promise = true) where T : Coop_Model_Base
	{
		Send(packet, typeof(T), promise, null, null);
	}

	public void SendInGameStatePacketBroadcast(Coop_Model_Base packet, Type type, bool promise = true)
	{
		Send(packet, type, promise, null, null);
	}

	/// <summary>
	/// Sent to the room; with loopBack the packet is handled here as well.
	/// </summary>
	public void SendRoomPacketBroadcast<T>(T packet, bool promise, bool loopBack) where T : Coop_Model_Base
	{
		if (packet.dest_object_id == (int)Coop_Model_Base.DEST_OBJECT_ID.ERROR_ID)
		{
			packet.dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID;
		}
		Send(packet, typeof(T), promise, null, null);
		if (loopBack)
		{
			Receive(packet);
		}
	}

	private void Send(Coop_Model_Base packet, Type type, bool promise, Func<Coop_Model_ACK, bool> onReceiveAck, string toUserId)
	{
		if (!IsCoop || !m_Socket.IsConnected())
		{
			return;
		}
		packet.from_user_id = GetLocalAccessId();
		packet.to_user_id = toUserId;
		packet.sequence_no = ++m_SequenceNo;
		packet.uniqueId = m_SequenceNo;
		packet.p = promise;
		packet.ct = (int)Time.realtimeSinceStartup;
		packet.lastTime = Time.realtimeSinceStartup;
		if (promise && onReceiveAck != null)
		{
			if (GetValidClientCount() <= 1)
			{
				// No one else is there to acknowledge it.
				Coop_Model_ACK ack = new Coop_Model_ACK();
				ack.ack = packet.uniqueId;
				ack.positive = true;
				onReceiveAck(ack);
			}
			else
			{
				m_AckCallbacks[packet.uniqueId] = onReceiveAck;
			}
		}
		m_Socket.Send(packet.Serialize(type));
	}
	#endregion

	#region Receive
	private void OnReceiveMessage(string message)
	{
		JObject json = JObject.Parse(message);
		PACKET_TYPE packetType = (PACKET_TYPE)(int)json["c"];
		Type modelType = packetType.GetModelType();
		Coop_Model_Base packet = (Coop_Model_Base)typeof(JSONSerializer).GetMethod("Deserialize").MakeGenericMethod(modelType).Invoke(null, new object[] { message });
		if (!string.IsNullOrEmpty(packet.to_user_id) && packet.to_user_id != GetLocalAccessId())
		{
			return;
		}
		if (packet.p && packet.packet_type != PACKET_TYPE.ACK)
		{
			Coop_Model_ACK ack = new Coop_Model_ACK();
			ack.packet_type = PACKET_TYPE.ACK;
			ack.dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID;
			ack.ack = packet.uniqueId;
			ack.positive = true;
			Send(ack, typeof(Coop_Model_ACK), false, null, packet.from_user_id);
		}
		Receive(packet);
	}

	/// <summary>
	/// Hands a packet to the one it is addressed to: this manager, the stage manager or a stage object.
	/// </summary>
	private void Receive(Coop_Model_Base packet)
	{
		switch ((Coop_Model_Base.DEST_OBJECT_ID)packet.dest_object_id)
		{
		case Coop_Model_Base.DEST_OBJECT_ID.ERROR_ID:
		case Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID:
			HandleCoopManagerPacket(packet);
			return;
		case Coop_Model_Base.DEST_OBJECT_ID.STAGE_MANAGER_ID:
			HandleStageManagerPacket(packet);
			return;
		}
		if (!Singleton<StageManager>.IsValid())
		{
			return;
		}
		StageObject target = Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
		if (target == null)
		{
			return;
		}
		Character character = target as Character;
		if (character != null && packet is Coop_Model_StatePacket)
		{
			character.PacketReceiver.AddPacket(packet);
			return;
		}
		if (target.HandleCoopEvent(packet))
		{
			return;
		}
		Coop_Model_Position position = packet as Coop_Model_Position;
		if (position != null)
		{
			target.transform.position = position.position;
			target.transform.rotation = Quaternion.Euler(0f, position.direction, 0f);
		}
		Coop_Model_Hate hate = packet as Coop_Model_Hate;
		if (hate != null && character != null)
		{
			character.HateMap = hate.HateMap.FindAll(pair => pair.Key != null);
		}
	}

	private void HandleStageManagerPacket(Coop_Model_Base packet)
	{
		if (!Singleton<StageManager>.IsValid())
		{
			return;
		}
		StageManager stageManager = Singleton<StageManager>.I;
		Coop_Model_StatePacket statePacket = packet as Coop_Model_StatePacket;
		if (statePacket != null)
		{
			IState state = statePacket.ToState();
			if (state != null)
			{
				stageManager.StateContext.SetState(state, false);
			}
			return;
		}
		if (packet.packet_type == PACKET_TYPE.STAGEMANAGER_STAGE_IN_BOSSCAMERA)
		{
			StageManagerStateStageIn stageIn = stageManager.StateContext.CurrentState as StageManagerStateStageIn;
			if (stageIn != null)
			{
				stageIn.CompleteBossCamera();
			}
		}
	}

	private void HandleCoopManagerPacket(Coop_Model_Base packet)
	{
		ClientInfo sender = GetClientInfo(packet.from_user_id);
		switch (packet.packet_type)
		{
		case PACKET_TYPE.ACK:
			{
				Coop_Model_ACK ack = (Coop_Model_ACK)packet;
				Func<Coop_Model_ACK, bool> onReceiveAck;
				if (m_AckCallbacks.TryGetValue(ack.ack, out onReceiveAck) && onReceiveAck(ack))
				{
					m_AckCallbacks.Remove(ack.ack);
				}
			}
			break;
		case PACKET_TYPE.ROOM_LEAVE:
		case PACKET_TYPE.ROOM_KICK:
			{
				Coop_Model_RoomLeave leave = packet as Coop_Model_RoomLeave;
				if (leave == null)
				{
					Coop_Model_RoomKick kick = (Coop_Model_RoomKick)packet;
					leave = CreateLoopBackRoomLeavePacket(kick.accessId);
				}
				if (IsInGame())
				{
					ProcessInGameRoomLeavePacket(leave);
				}
				else
				{
					ProcessRoomRoomLeavePacket(leave);
				}
			}
			break;
		case PACKET_TYPE.CLIENT_STATE:
			if (sender != null)
			{
				sender.status = (ClientStatus)((Coop_Model_ClientStatus)packet).status;
			}
			break;
		case PACKET_TYPE.ROOM_STATUS_RESPONSE:
			if (sender != null)
			{
				sender.status = (ClientStatus)((Coop_Model_RoomStatusResponse)packet).status;
			}
			break;
		case PACKET_TYPE.ROOM_JOIN:
		case PACKET_TYPE.REQUEST_CLIENT_STATE:
		case PACKET_TYPE.ROOM_STATUS_REQUEST:
			{
				ClientInfo local = GetLocalClientInfo();
				if (local != null)
				{
					Coop_Model_RoomStatusResponse response = new Coop_Model_RoomStatusResponse();
					response.status = (int)local.status;
					SendRoomPacketBroadcast(response, false, false);
				}
			}
			break;
		case PACKET_TYPE.MATCH_START_CONFIRM:
			if (OnConfirm != null)
			{
				OnConfirm();
			}
			SendRoomPacketBroadcast(new Coop_Model_MatchAccept(), false, false);
			break;
		case PACKET_TYPE.MATCH_START_ACCEPT:
			if (IsRoomOwner() && sender != null)
			{
				m_MatchAccepted.Add(sender.accessId);
				if (GetValidClients().All(info => info.accessId == GetLocalAccessId() || m_MatchAccepted.Contains(info.accessId)))
				{
					InvokeMatchStart();
				}
			}
			break;
		case PACKET_TYPE.MATCH_START:
			StartMatch();
			break;
		case PACKET_TYPE.QUEST_FAIL:
			if (Singleton<StageManager>.IsValid())
			{
				Singleton<StageManager>.I.FailMission();
			}
			break;
		case PACKET_TYPE.CHARACTER_CHANGE:
			ProcessCharacterChange((Coop_Model_CharacterChange)packet);
			break;
		case PACKET_TYPE.CONTINUE:
			{
				// Another client's character stands again here too.
				Coop_Model_Continue continuePacket = (Coop_Model_Continue)packet;
				SetTargetTokens(continuePacket.userContinueTokens);
				if (Singleton<StageManager>.IsValid())
				{
					Singleton<StageManager>.I.RevivePlayer(continuePacket.playerId, false, continuePacket.userContinueTokens);
				}
			}
			break;
		case PACKET_TYPE.CLIENT_ACTION:
			if (sender != null && SlotList[sender.slotIndex].lobbyPlayer != null)
			{
				SlotList[sender.slotIndex].lobbyPlayer.PlayEmotion((Refer.EmotionType)((Coop_Model_ClientAction)packet).actionId);
			}
			break;
		}
	}

	/// <summary>
	/// The relay is gone: the match goes on alone.
	/// </summary>
	private void OnDisconnect()
	{
		if (IsInGame())
		{
			foreach (ClientInfo info in GetValidClients())
			{
				if (info.accessId != GetLocalAccessId())
				{
					info.status = ClientStatus.LEAVE;
				}
			}
		}
	}
	#endregion
}

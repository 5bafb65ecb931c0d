/*
 * Holds the co-op room response and the request shapes used to create, join, query and leave a
 * room. The response nests lobby state (host, slots, socket host and ports, status), quest and
 * location info, and publish info. Each slot's user carries a single equipped card, weapon and
 * accessory, plus arrays that GetWeapon, GetAccessory and GetCard search by unique id. Every
 * request class exposes a static path and a gt field, mirrored by its gameType property. Four of
 * the join variants post to the same apply path and differ only in the fields they carry.
 */
using System.Collections.Generic;

public class RoomModel : BaseModel {
	/// <summary>
	/// Starts as an empty Param, so a freshly constructed model never has a null result.
	/// </summary>
	public RoomModel.Param result = new RoomModel.Param();
	public class Param {
		public bool isCreate;

		public RoomModel.UserLobby userLobby;

		public QuestModel.Param questInfo;

		public LocationModel.Param locationInfo;

		public bool isUseMessagePack;

		public RoomModel.PublishInfo publishInfo;

		/// <summary>
		/// Every reference field starts null, so readers must null-check userLobby, questInfo,
		/// locationInfo and publishInfo.
		/// </summary>
		public Param()
		{
			this.userLobby = null;
			this.questInfo = null;
			this.locationInfo = null;
			this.publishInfo = null;
		}
	}

	public class UserLobby {
		/// <summary>
		/// The values are spaced apart (10, 20, 30, 100, 200) and are compared against the int
		/// status field by casting.
		/// </summary>
		public enum Status {
			WAITING = 10,
			APPLIED = 20,
			CANCELED = 30,
			PLAYING = 100,
			ENDED = 200
		}

		public string id;

		public int hostUserId;

		public List<RoomModel.SlotInfo> slotInfos;

		/// <summary>
		/// Raw status number; it stays an int, so values outside UserLobby.Status still decode.
		/// </summary>
		public int status;

		public int questId;

		public string wsHost;

		public List<int> wsPorts;

		public int expiredAt;

		public string partyNumber;

		public int createPartyVersion;

		public int questSyncVersion;

		public string inviteLink;

		public string notice;

		public string message;

		public int openTwitter;

		public int hard;

		public int eventFlag;

		/// <summary>
		/// Any version from 1 up counts as synced: 0 gives false, while both 1 and 2 give true.
		/// </summary>
		public bool isQuestSync {
			get {
				return this.questSyncVersion >= 1;
			}
		}

		/// <summary>
		/// Only exactly 1 means event; 0 and 2 both give false.
		/// </summary>
		public bool isEvent {
			get {
				return this.eventFlag == 1;
			}
		}

		public UserLobby()
		{
			this.slotInfos = null;
		}

		/// <summary>
		/// True for any non-null, non-empty link, including one that is only whitespace.
		/// </summary>
		public bool isExistInviteLink()
		{
			return string.IsNullOrEmpty(this.inviteLink) == false;
		}
	}

	public class SlotInfo {
		/// <summary>
		/// Holds the same numbers as the first two lobby statuses; UNKNOWN is a slot asked for without
		/// a status.
		/// </summary>
		public enum Status {
			UNKNOWN = 0,
			WAITING = 10,
			APPLIED = 20
		}

		public int status;

		public RoomModel.UserInfo userInfo;

		public SlotInfo()
		{
			this.userInfo = null;
		}
	}

	public class UserInfo {
		public int userId;

		public string token;

		public string name;

		public int level;

		public string bpName;

		public RoomModel.Equipment equipment;

		public CardModel.Param card;

		public WeaponModel.Param weapon;

		public AccessoryModel.Param accessory;

		public RoomModel.Equipment[] equipments;

		public CardModel.Param[] cards;

		public WeaponModel.Param[] weapons;

		public AccessoryModel.Param[] accessories;

		/// <summary>
		/// The equipments, cards, weapons and accessories arrays are also left null, and the
		/// lookups below check for that.
		/// </summary>
		public UserInfo()
		{
			this.equipment = null;
			this.weapon = null;
			this.accessory = null;
		}

		/// <summary>
		/// Linear search where the first weapon whose uwId matches wins; with no array or no match
		/// it falls back to WeaponModel.GetDefaultWeapon for weaponType instead of returning null.
		/// </summary>
		public WeaponModel.Param GetWeapon(string uwId, Refer.WeaponType weaponType)
		{
			if (this.weapons != null) {
				foreach (WeaponModel.Param weaponModel in this.weapons) {
					if (weaponModel.uwId == uwId) {
						return weaponModel;
					}
				}
			}
			return WeaponModel.GetDefaultWeapon(weaponType);
		}

		/// <summary>
		/// Linear search by uaId; returns null when the array is null or nothing matches.
		/// </summary>
		public AccessoryModel.Param GetAccessory(string uaId)
		{
			if (this.accessories != null) {
				foreach (AccessoryModel.Param accessoryModel in this.accessories) {
					if (accessoryModel.uaId == uaId) {
						return accessoryModel;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Linear search by ucId; returns null when the array is null or nothing matches.
		/// </summary>
		public CardModel.Param GetCard(string ucId)
		{
			if (this.cards != null) {
				foreach (CardModel.Param cardModel in this.cards) {
					if (cardModel.ucId == ucId) {
						return cardModel;
					}
				}
			}
			return null;
		}
	}

	public class Equipment {
		public string eid;

		public string ucid;

		public string uwid;

		public string uaid;
	}

	public class PublishInfo {
		public int slotState1;

		public int slotState2;

		public int slotState3;

		public int availableNum;
	}

	public class RequestCreate {
		public int questId;

		public string token;

		public string partyNumber;

		public int gt;

		public int hard;

		public int isGuild;

		/// <summary>
		/// Static, so it is shared by every instance and sits apart from the per-request fields.
		/// </summary>
		public static string path = "ajax/coop/create";

		public int userLobbyId;

		/// <summary>
		/// Alias for gt; reading and writing it touches the same field.
		/// </summary>
		public int gameType {
			get {
				return this.gt;
			}
			set {
				this.gt = value;
			}
		}
	}

	public class RequestJoinNormal {
		public int areaId;

		public int hard;

		public int gt;

		public static string path = "ajax/coop/joinnormal";

		public int gameType {
			get {
				return this.gt;
			}
			set {
				this.gt = value;
			}
		}
	}

	public class RequestJoin {
		public int questId;

		public string partyNumber;

		public int gt;

		/// <summary>
		/// RequestJoin, RequestJoinWithCode, RequestJoinRandomDifficulty and RequestJoinRandomQuest
		/// all share this path and differ only in their fields.
		/// </summary>
		public static string path = "ajax/coop/apply";

		public int gameType {
			get {
				return this.gt;
			}
			set {
				this.gt = value;
			}
		}
	}

	public class RequestJoinWithCode {
		public string inviteMultiCode;

		public int gt;

		public static string path = "ajax/coop/apply";

		public int gameType {
			get {
				return this.gt;
			}
			set {
				this.gt = value;
			}
		}
	}

	public class RequestJoinRandomDifficulty {
		public bool isRandom;

		public int locationId;

		public int difficulty;

		public int gt;

		public static string path = "ajax/coop/apply";

		public int gameType {
			get {
				return this.gt;
			}
			set {
				this.gt = value;
			}
		}
	}

	public class RequestJoinRandomQuest {
		public bool isRandom;

		public bool isMutualFollow;

		public int hard;

		public int questId;

		public int gt;

		public static string path = "ajax/coop/apply";

		public int gameType {
			get {
				return this.gt;
			}
			set {
				this.gt = value;
			}
		}
	}

	public class RequestRoomInfo {
		/// <summary>
		/// Lobby id as a string, in the same form as UserLobby.id.
		/// </summary>
		public string id;

		public int gt;

		public static string path = "ajax/coop/server";

		public int gameType {
			get {
				return this.gt;
			}
			set {
				this.gt = value;
			}
		}
	}

	public class RequestLeave {
		public string id;

		public int gt;

		public static string path = "ajax/coop/cancel";

		public int gameType {
			get {
				return this.gt;
			}
			set {
				this.gt = value;
			}
		}
	}
}

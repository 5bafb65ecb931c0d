/*
 * Holds one quest as returned by the server. Flat integer and string fields are decoded by
 * computed properties into statuses, flags and auto mode. The three sub missions arrive as the sm1
 * to sm3 field sets, and SubMissions rebuilds them into a fresh list on every read, which
 * IsSubMissionComplete then checks. IsReady and IsComplete combine the before and after talk event
 * names with their read flags to decide how far the quest has been followed.
 */
using System;
using System.Collections.Generic;

public class QuestModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		/// <summary>
		/// Order matters, because SubMission.IsCleared compares by ordinal against ClearedHalfway,
		/// so every value from ClearedHalfway onward counts as cleared.
		/// </summary>
		public enum Status
		{
			Lock,
			New,
			Normal,
			ClearedHalfway, // クリア半分
			ClearedComplete, // クリア完了
		}

		public enum Auto
		{
			None = 0,
			Valid = 1,
			Ban = 2,
			ValidHighSpeed = 3,
			ValidBanHighSpeed = 4,
		}

		public enum CoopType
		{
			NONE = 0,
			ENABLE = 1,
			DISABLE = 2,
		}

		public enum EventCode
		{
			/// <summary>
			/// IsLockedEvent and IsEnableToVoteFourStarProject compare these values against the raw
			/// eventCode integer.
			/// </summary>
			LOCKED = -1,	// 揃い度が足りずにロックされているクエスト.
			NORMAL = 0,
			FOUR_STAR = 1,	// 4つ星事象戦の当日中のクエスト.
			MAX = 2,
		}

		public class SubMission
		{
			public int id;
			public string name = string.Empty;
			public int status;
			public int rewardType;
			public int rewardId;
			public int rewardNum;

			public SubMission() { }
			public SubMission( int id, int status, string name, int rewardType, int rewardId, int rewardNum )
			{
				this.id = id;
				this.status = status;
				this.name = name;
				this.rewardType = rewardType;
				this.rewardId = rewardId;
				this.rewardNum = rewardNum;
			}
			public Param.Status MissionStatus
			{
				get { return ( Param.Status ) status; }
			}
			public bool IsCleared
			{
				// Any status at or above ClearedHalfway counts, so both halfway and complete
				// qualify.
				get { return MissionStatus >= Status.ClearedHalfway; }
			}
		}

		public int questId;
		public string name = string.Empty;
		public int locationId;
		public int appear;
		public int requiredStamina;
		public int canQuestSkip;

		//キャンペーン
		public int campaignType;
		public string campaignDesc;

		public string clearRequirement = string.Empty;
		public int sm1Id, sm2Id, sm3Id;
		public string sm1Name = string.Empty, sm2Name = string.Empty, sm3Name = string.Empty;
		public int sm1Status, sm2Status, sm3Status;
		public int sm1RType, sm2RType, sm3RType;
		public int sm1RId, sm2RId, sm3RId;
		public int sm1RNum, sm2RNum, sm3RNum;

		public string beforeTalkEventNameTitle = string.Empty;
		public string beforeTalkEventName = string.Empty;
		public int beforeRead;

		public string afterTalkEventNameTitle = string.Empty;
		public string afterTalkEventName = string.Empty;
		public int afterRead;
		
		public string talkEventName = string.Empty;
		public string areaTalkEventName = string.Empty;
		
		public int areaEndFlag;
		/// <summary>
		/// Any non-zero flag counts as true, not only 1.
		/// </summary>
		public bool AreaEndFlag { get { return (areaEndFlag != 0) ? true : false; } }
		public int epicFlag;
		public bool IsEpic { get { return (epicFlag != 0) ? true : false; } }
		public int questStatus;
		public Status QuestStatus { get { return ( Status ) questStatus; } }

		//ボスイベント
		public int BossEventNpcFlag;
		public bool isBossEventNpc { get { return ( BossEventNpcFlag != 0 ) ? true : false; } }
		public List<HelperInfo> npc = new List<HelperInfo>();
		public List<HelperInfo> eventNpc = new List<HelperInfo>();
		public List<int> mapIds = new List<int>();

		//クエスト説明文
		public string recommend = string.Empty;
		public string desc = string.Empty;

		//ストーリーイベント
		public int eventCode;

		//4ツ星事象戦用.
		public int ballotCnt;

		//ヘルパー非表示
		public int helperFlag;

		//コープ表示
		public int multiFlag;

		// サバイバルクエ制限.
		public int teamBp;

		// パーティ制限.
		public QuestRestrict restrict;

		// high_quest版のタイトル参照用.
		public string title
		{
			// Aliases name, so setting title replaces the quest name.
			get { return name; }
			set { name = value; }
		}

		public string hcText = string.Empty;

		/// <summary> 4ツ星事象戦のズキュンサインボタンを表示可能か. </summary>
		public bool IsEnableToVoteFourStarProject()
		{
			// Needs both a four-star event code and a ballotCnt above zero.
			return this.eventCode == (int)EventCode.FOUR_STAR && this.ballotCnt > 0;
		}

		/// <summary> 揃い度が足りずに、クエストがロックされているかどうか.</summary>
		public bool IsLockedEvent()
		{
			return this.eventCode == (int)EventCode.LOCKED;
		}

		public bool IsEnableNoHelper
		{
			get
			{
				return (helperFlag != 0) ? true : false;
			}
		}

		public bool IsShowCoop
		{
			get { return multiFlag > 0; }
		}

		public Auto AutoMode
		{
			get
			{
				// The cast is unchecked, so an unknown integer yields an undefined Auto value
				// rather than an error.
				return ( Auto )this.autoMode;
			}

			set
			{
				this.autoMode = ( int )value;
			}
		}

		// オートに関するフラグ.
		public int autoMode;

		// ドロップ情報.
		public QuestCompleteModel.Drop drops { get; set; }

		// クリアしているかの判定.
		public bool IsCleared {
			// Covers exactly the two cleared statuses, so Lock, New and Normal return false.
			get { return ( this.IsClearedComplete || this.IsClearedHalfway ); }
		}

		/// <summary>クエストが途中までクリアで完了していないのかどうか</summary>
		public bool IsClearedHalfway
		{
			get { return ( this.QuestStatus == Status.ClearedHalfway ); }
		}

		/// <summary>クエストが完了まで遊んでいるかどうか</summary>
		public bool IsClearedComplete
		{
			get { return ( this.QuestStatus == Status.ClearedComplete ); }
		}

		// クエストが攻略戻り後まで見ているかどうか.
		public bool IsComplete {
			get {
				// Without an after talk event, the quest's cleared status decides. With one, a
				// non-zero afterRead alone decides, whatever questStatus says.
				return ( string.IsNullOrEmpty( this.afterTalkEventName ) ) ? this.IsCleared : ( ( this.afterRead != 0 ) ? true : false );
			}
		}

		// クエストが攻略戻り前まで見ているかどうか.
		public bool IsReady {
			// Otherwise a non-zero beforeRead is required.
			get {
				// 会話がない場合は最初から見ていることにする
				return ( string.IsNullOrEmpty( this.beforeTalkEventName )) ? true : ( ( this.beforeRead != 0 ) ? true : false );
			}
		}

		// クエストをクリアしていてかつ、サブミッションの状態が完了かどうか.
		public bool IsCompleteAndSubMissionComplete {
			get {
				// Also requires IsComplete, so an unread after talk event keeps this false even
				// when all sub missions are cleared.
				return this.IsComplete && this.IsSubMissionComplete;
			}
		}

		// サブミッションのリスト.
		public List<SubMission> SubMissions {
			// Builds three new SubMission objects from the flat fields on each read, so edits to
			// the returned items never reach the sm1 to sm3 fields.
			get { return new List<SubMission>() {
					new SubMission( this.sm1Id, this.sm1Status, this.sm1Name, this.sm1RType, this.sm1RId, this.sm1RNum ),
					new SubMission( this.sm2Id, this.sm2Status, this.sm2Name, this.sm2RType, this.sm2RId, this.sm2RNum ),
					new SubMission( this.sm3Id, this.sm3Status, this.sm3Name, this.sm3RType, this.sm3RId, this.sm3RNum ),
				};
			}
		}

		// サブミッションのステータスが完了かどうか.
		// 3つ全てがクリアしていたらtrue
		public bool IsSubMissionComplete {
			get {
				List<SubMission> subMissions = SubMissions;
				// Compares the cleared count with the list count, which is always three. An unset
				// slot keeps status 0, which is Lock, so it holds the result at false.
				return subMissions.FindAll( sm => { return sm.IsCleared; } ).Count == subMissions.Count;
			}
		}
	}
}

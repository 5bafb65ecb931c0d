/*
 * Holds one character card's data in the nested serializable Param class and turns that data into
 * the resource paths other code loads. The weapon type is never stored. It is read from the
 * hundred-thousands digit of the card or model id, and it then drives animation names, sprite
 * names and model prefab suffixes. Each scene has its own motion-path method that joins
 * directoryPath, a name from Motion and an extension. The in-game method also reads player, quest
 * and stage state from singletons and from the action-skill and attack tables. Static helpers
 * build image, frame, icon and model paths from ids alone, and operator + merges quest detail data
 * into an existing Param.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Only wraps the Param payload; all data and path logic live in the nested class.
/// </summary>
public class CardModel : BaseModel
{
    /// <summary>
    /// Card data for this model; it has no initializer, so it stays null until something assigns
    /// it.
    /// </summary>
    public Param result;

    /// <summary>
    /// モーションの型 (Param.motionType). BIPED is the plain two-legged set that a unit without
    /// a card moves with.
    /// </summary>
    public enum MotionType
    {
        BIPED = 0,
    }

    /// <summary>
    /// Fields are public and serializable. The initializers give the values a freshly constructed
    /// Param starts with, such as -1 for every skill id, "0" for ucId and empty strings for most
    /// texts.
    /// </summary>
    [Serializable]
    public class Param
    {
        /// <summary>
        /// Every animation path starts with this folder and, unless a suffixed variant is needed,
        /// ends with extention, so a motion name N becomes Character/Animations/Player/N.anim.
        /// </summary>
        const string directoryPath = "Character/Animations/Player/";
        const string extention = ".anim";
        /// <summary>
        /// GetImagePath uses each kind's numeric value twice, as the folder prefix and as the
        /// file-name suffix, so reordering members changes both parts of the path.
        /// </summary>
        public enum ImageKind
        {
            Icon = 0,
            Bust,
            Full,
            Evol,
        }
        /// <summary>
        /// Passed to Motion's name lookups and to the extension helpers below. For RiderLance
        /// cards, Area, Gacha, Town and InGame select the _rider suffix, while SoulBoard, Evolu,
        /// Portal, Inn, TeamEdit and Equip select _walker; None selects neither.
        /// </summary>
        public enum JobStyleScene
        {
            None = 0,					// 不明 ( 他に当てはまらないシーン )
            Area,						// エリア（クエスト）
            Inn,						// パーティハウス（宿屋）
            TeamEdit,					// パーティ編成画面
            Equip,						// 装備解放
            SoulBoard,					// ソウルボード
            Gacha,						// ガチャ
            Town,						// 街
            Evolu,						// 進化
            Portal,						// ポータル
            InGame,						// InGame ゲーム
        }

        /// <summary>
        /// GetNPCTalkIconPath and GetNPCTalkIconMaskPath lower-case the member name into the file
        /// name, so renaming a member changes the image path it loads.
        /// </summary>
        public enum NPCIndex
        {
            Helena,
            Baron,
            Catra,
            Raretta,
        }

        /// <summary>
        /// TalkEvent casts the talkEventNameNStatus integers into this enum without a range check,
        /// so a value outside 0 to 2 becomes an unnamed status.
        /// </summary>
        public enum TalkEventStatus
        {
            Lock = 0,
            Open,
            EventEnd,
        }

        /// <summary>
        /// Kept as a decimal string and exposed as a number through UcId; the "0" default lets UcId
        /// parse a freshly constructed Param.
        /// </summary>
        public string ucId = 0.ToString();			// ユーザーカードID

        /// <summary>
        /// cId drives WeaponType, the sprite names and the image paths, while modelId drives only
        /// the model prefab path; both carry a weapon digit in the hundred-thousands place.
        /// </summary>
        public int cId;							// カードモデルid
        public int modelId;						// モデルid
        public int rar;							// レアリティ

        public string name = string.Empty;		// 名前

        /// <summary>
        /// Read through nickName and placed before name by FullName.
        /// </summary>
        public string preName = string.Empty;	// プリネーム

        /// <summary>
        /// Joins nickName and name with one space only when nickName is non-empty: preName "A" and
        /// name "B" give "A B", while an empty or null preName gives just "B".
        /// </summary>
        public string FullName {
            get {
                return string.Format(
                    "{0}{1}{2}"
                    , nickName
                    , !string.IsNullOrEmpty(nickName) ? " " : string.Empty
                    , name );
            }
        }

        public int cost;						// コスト

        public string cvName;					// CV名

        public string desc = string.Empty;		// 解説

        public int heroFlag;					// ヒーローモンフラグ

        /// <summary>
        /// XorInt values are assigned straight from int literals and read back through (int) casts
        /// throughout this class; the leader skill id starts at -1.
        /// </summary>
        public XorInt lsId = -1;				// リーダースキルid
        public string lsName = string.Empty;
        public string lsDesc = string.Empty;

        public int lv;							// 現在のレベル
        public XorInt hp;  						// HPパラメーター
        public XorInt sp;						// SPパラメーター
        public XorInt atk;						// 攻撃力パラメーター
        public XorInt def;						// 防御力パラメーター
        public XorInt hit;						// 命中パラメーター
        public XorInt agi;						// 素早さパラメーター
        public XorInt comboLevel;				// コンボレベル
        /// <summary>
        /// Sets how many consecutive combo motions GetMotionPathInGame loads, both from 100 or 130
        /// upward and again from any transform or changed-attack base id.
        /// </summary>
        public XorInt comboNum;					// コンボ数
        /// <summary>
        /// The per-card variant number handed to Motion as its second argument; several lookups
        /// pass 0 instead so that they vary only by weapon.
        /// </summary>
        public XorInt motionType;					// ジョブ
        public XorInt exceedCnt;					// 限界突破数
        public XorInt exceedMaxCnt;				// 最大限界突破数
        public XorInt addHp;					// HP追加値
        public XorInt addSp;					// SP追加値
        public XorInt addAtk;					// 攻撃力追加値
        public XorInt addDef;					// 防御力追加値
        public XorInt addHit;					// 命中力追加値
        public XorInt addAgi;					// すばやさ追加値
        public XorInt flameBlock;				// 炎状態異常耐久値
        public XorInt slowBlock;				// 鈍足状態異常耐久値
        public XorInt shockBlock;				// 麻痺状態異常耐久値
        public XorInt darkBlock;				// 暗闇状態異常耐久値
        public XorInt sleepBlock;				// 睡眠状態異常耐久値
        public XorInt freezeBlock;				// 凍結状態異常耐久値
        public XorInt poisonBlock;				// 毒状態異常耐久値
        public XorInt spPoisonBlock;				// SP毒状態異常耐久値
        public XorInt skillBanBlock;				// SP封印状態異常耐久値
        public XorInt conversionBlock;			// 変換状態異常耐久値
        public XorInt confusionBlock;			// 混乱状態異常耐久値
        public XorInt chocolateCoveredBlock;				// チョコ状態異常耐久値
        public XorInt slashBlock;				// 斬撃ダメージ耐久値
        public XorInt beatBlock;					// 打撃ダメージ耐久値
        public XorInt stabBlock;					// 刺突ダメージ耐久値
        public XorInt magicBlock;				// 魔法ダメージ耐久値
        public XorInt fireBlock;					// 火属性ダメージ耐久値
        public XorInt waterBlock;				// 水属性ダメージ耐久値
        public XorInt thunderBlock;				// 雷属性ダメージ耐久値
        public XorInt elementDarkBlock;			// 闇属性ダメージ耐久値
        public XorInt lightBlock;				// 光属性ダメージ耐久値
        public XorInt lsNum1;					// リーダースキル用値1 ( 威力 )
        public XorInt lsNum2;					// リーダースキル用値2 ( 威力 )
        public XorInt lsNum3;					// リーダースキル用値3 ( 威力 )
        public XorInt lsNum4;					// リーダースキル用値4 ( 威力 )

        /// <summary>
        /// Action skill ids start at -1. IsActionSkillData rejects negative ids, and
        /// AddActionSkillMotionPath adds nothing for an id missing from ActionSkillTable.
        /// </summary>
        public XorInt asId1 = -1;					// アクションスキルid1
        public string asName1 = string.Empty;
        public string asDesc1 = string.Empty;
        public XorInt asSp1;						// 能力発動ポイント1
        public float asRange1;					// 能力有効レンジ1
        public XorInt asCancel1;					// 能力キャンセル1
        public XorInt asRecast1;					// 能力クールタイム1
        public XorInt asHitFlg1;					// 能力当たり判定フラグ1

        public XorInt asId2 = -1;				// アクションスキルid2
        public string asName2 = string.Empty;
        public string asDesc2 = string.Empty;
        public XorInt asSp2;						// 能力発動ポイント2
        public float asRange2;					// 能力有効レンジ2
        public XorInt asCancel2;					// 能力キャンセル2
        public XorInt asRecast2;					// 能力クールタイム2
        public XorInt asHitFlg2;                    // 能力当たり判定フラグ2

        /// <summary>
        /// The two EX skill ids join asId1 and asId2 in the four-slot scans for transform and
        /// changed-attack skills, and in the action-skill motion loading of GetMotionPathInGame.
        /// </summary>
        public XorInt asExtId1 = -1;				// EX能力id1
        public string asExtName1 = string.Empty;
        public string asExtDesc1 = string.Empty;
        public XorInt asExtSp1;					// EX能力発動ポイント1
        public float asExtRange1;				// EX能力有効レンジ1
        public XorInt asExtCancel1;				// EX能力キャンセル1
        public XorInt asExtRecast1;				// EX能力クールタイム1
        public XorInt asExtHitFlg1;				// EX能力当たり判定フラグ1

        public XorInt asExtId2 = -1;				// EX能力id2
        public string asExtName2 = string.Empty;
        public string asExtDesc2 = string.Empty;
        public XorInt asExtSp2;                    // EX能力発動ポイント2
        public float asExtRange2;					// EX能力有効レンジ2
        public XorInt asExtCancel2;				// EX能力キャンセル2
        public XorInt asExtRecast2;				// EX能力クールタイム2
        public XorInt asExtHitFlg2;                // EX能力当たり判定フラグ2

        /// <summary>
        /// GetMotionPathInGame divides each passive skill id by 100000. When the quotient is 72
        /// (its rodType constant), psNNum2 is used as an extra motion id. An unset id of -1 divides
        /// to 0 and never matches.
        /// </summary>
        public XorInt ps1Id = -1;					// パッシブスキルid1
        public string ps1Name;
        public string ps1Desc;
        public XorInt ps1Type;
        public XorInt ps1Num1;
        public XorInt ps1Num2;
        public XorInt ps1Num3;
        public XorInt ps1Num4;
        public XorInt ps1Num5 = -1;
        public XorInt ps1Num6 = -1;
        public XorInt ps1DType = 0;				// 表示パターン

        public XorInt ps2Id = -1;				// パッシブスキルid2
        public string ps2Name;
        public string ps2Desc;
        public XorInt ps2Type;
        public XorInt ps2Num1;
        public XorInt ps2Num2;
        public XorInt ps2Num3;
        public XorInt ps2Num4;
        public XorInt ps2Num5 = -1;
        public XorInt ps2Num6 = -1;
        public XorInt ps2DType = 0;			// 表示パターン

        public XorInt ps3Id = -1;				// パッシブスキルid3
        public string ps3Name;
        public string ps3Desc;
        public XorInt ps3Type;
        public XorInt ps3Num1;
        public XorInt ps3Num2;
        public XorInt ps3Num3;
        public XorInt ps3Num4;
        public XorInt ps3Num5 = -1;
        public XorInt ps3Num6 = -1;
        public XorInt ps3DType = 0;			// 表示パターン

        /// <summary>
        /// A tribe slot counts as filled only when its type is above 0; TribeNames and TribeTypes
        /// skip the other slots.
        /// </summary>
        public int tribeType1;
        public string tribeName1;

        public int tribeType2;			// 種族種類
        public string tribeName2;		// 種族名称

        /// <summary>
        /// Builds a new list on every read, in slot order, so callers may change it freely; with
        /// only tribeType2 set, the result holds just tribeName2.
        /// </summary>
        public List<string> TribeNames {
            get {
                List<string> tribes = new List<string>();
                if ( tribeType1 > 0 ) {
                    tribes.Add( tribeName1 );
                }
                if ( tribeType2 > 0 ) {
                    tribes.Add( tribeName2 );
                }
                return tribes;
            }
        }

        /// <summary>
        /// Cache for TribeTypes. It is filled on first read and never rebuilt, so changes to
        /// tribeType1 or tribeType2 after that read are not reflected. Every caller receives the
        /// same list object.
        /// </summary>
        private List<int> _TribeTypes;
        public List<int> TribeTypes {
            get {
                if (_TribeTypes == null ) {
                    _TribeTypes = new List<int>( 2 );
                    if ( tribeType1 > 0 ) {
                        _TribeTypes.Add( tribeType1 );
                    }
                    if ( tribeType2 > 0 ) {
                        _TribeTypes.Add( tribeType2 );
                    }
                }
                return _TribeTypes;
            }
        }

        /// <summary>
        /// Compares against both slots directly, without the above-zero filter used by TribeTypes,
        /// so IsTribe(0) is true whenever either slot holds 0.
        /// </summary>
        public bool IsTribe( int tribeType )
        {
            return tribeType1 == tribeType || tribeType2 == tribeType;
        }

        public int personalityId;		// 性格ID

        public XorInt love;				// 愛情
        public XorInt loveMax;			// 最大愛情
        public XorInt loveLevel;			// 愛情レベル
        public XorInt loveMaxLevel;		// 最大愛情レベル
        public XorInt lovePrev;			// 前回レベルまでの愛情値
        public XorInt loveNext;			// 次のレベルまでの愛情値
        public XorInt addLove;			// 追加愛情値

        public XorInt awakeFlag;			// 覚醒フラグ
        public XorInt evolveStep;			// 進化ステップ
        public int eventStep;			// イベントステップ

        /// <summary>
        /// An evolveStep of 2 or more counts as evolved, while GetRaritySpriteName switches to the
        /// evolution star only at exactly 2.
        /// </summary>
        public bool IsSoulBoardEvolved {
            get { return 2 <= (int)evolveStep; }
        }

        public int excludeFlag;			// グレード入手不可フラグ

        public string talkEventName0;
        public int talkEventName0Status;			// 会話イベント0
        public string talkEventName1;
        public int talkEventName1Status;			// 会話イベント1
        public string talkEventName2;
        public int talkEventName2Status;			// 会話イベント2
        public string talkEventName3;
        public int talkEventName3Status;			// 会話イベント3
        public string talkEventName4;
        public int talkEventName4Status;			// 会話イベント4
        public string talkEventName5;
        public int talkEventName5Status;			// 会話イベント5
        public string talkEventName6;
        public int talkEventName6Status;			// 会話イベント6
        public string talkEventName7;
        public int talkEventName7Status;			// 会話イベント7

        /// <summary>
        /// nextCardId and prevCardId use 0 for no linked form, which is what HasEvolv and
        /// HasPrevCardId test.
        /// </summary>
        public int nextCardId;			// 次形態カードモデルid

        public bool HasEvolv {
            get { return nextCardId != 0; }
        }

        // 進化時性能変化マーク
        public bool IsEnableShowEvolvPotential {
            get { return HasEvolv && !IsStoryEvolvUnit; }
        }

        // ストーリー専用進化ユニットの場合はIDでTrueを返す. ローレリアシナリオ&御魂降臨リリーシナリオ用進化ユニット.
        public bool IsStoryEvolvUnit {
            get { return cardId == 10100000 || cardId == 20600000; }
        }

        public int prevCardId;			// 前形態カードモデルid

        public bool HasPrevCardId {
            get { return  prevCardId != 0; }
        }

        public int haveFlag;				// ユーザー所持フラグ
        public int tradeType;			// トレード状態

        public bool IsInDeckMember;
        public int isInExplore;			// 探索派遣状態
        public int isInExploreDeck;		// 探索派遣状態(リーダー)

        [Serializable]
        public class TalkEvent
        {
            public string name;
            public TalkEventStatus status;

            public TalkEvent()
            {
            }

            /// <summary>
            /// Casts _status straight into TalkEventStatus, so 0, 1 and 2 map to Lock, Open and
            /// EventEnd, and other ints pass through as unnamed values.
            /// </summary>
            public TalkEvent( string _name, int _status )
            {
                name = _name;
                status = (TalkEventStatus)_status;
            }
        }

        /// <summary>
        /// Rebuilds the list on every read from slots 0 to 7 in order, skipping slots whose name is
        /// null or empty. An index in the result is therefore not the slot number when earlier
        /// slots are empty. For example, if only slots 1 and 4 are named, the result has two items
        /// with slot 1 first.
        /// </summary>
        public List<TalkEvent> talkEvents {
            get {
                List<TalkEvent> events = new List<TalkEvent>();

                if ( !string.IsNullOrEmpty( talkEventName0 ) ) { events.Add( new TalkEvent( talkEventName0, talkEventName0Status ) ); }
                if ( !string.IsNullOrEmpty( talkEventName1 ) ) { events.Add( new TalkEvent( talkEventName1, talkEventName1Status ) ); }
                if ( !string.IsNullOrEmpty( talkEventName2 ) ) { events.Add( new TalkEvent( talkEventName2, talkEventName2Status ) ); }
                if ( !string.IsNullOrEmpty( talkEventName3 ) ) { events.Add( new TalkEvent( talkEventName3, talkEventName3Status ) ); }
                if ( !string.IsNullOrEmpty( talkEventName4 ) ) { events.Add( new TalkEvent( talkEventName4, talkEventName4Status ) ); }
                if ( !string.IsNullOrEmpty( talkEventName5 ) ) { events.Add( new TalkEvent( talkEventName5, talkEventName5Status ) ); }
                if ( !string.IsNullOrEmpty( talkEventName6 ) ) { events.Add( new TalkEvent( talkEventName6, talkEventName6Status ) ); }
                if ( !string.IsNullOrEmpty( talkEventName7 ) ) { events.Add( new TalkEvent( talkEventName7, talkEventName7Status ) ); }

                return events;
            }
        }

        // カードモデルのユーザーカードIDを取得/設定を行います
        public ulong UcId {
            // ulong.Parse needs a non-null string of digits within ulong range; a null, negative
            // or non-numeric ucId throws instead of returning 0.
            get { return ulong.Parse( ucId ); }
            // Writes back the decimal text, so a set followed by a get round-trips any ulong.
            set { ucId = value.ToString(); }
        }

        // カードモデルのカードモデルIDを取得/設定を行います
        public int cardId {
            // Alias of cId; IsStoryEvolvUnit and the instance image and icon paths read it.
            get { return cId; }
            set { cId = value; }
        }

        // レベルを取得/設定を行います
        public int level {
            get { return lv; }
            set { lv = value; }
        }

        // カードモデルのレアリティを取得/設定を行います
        public int rarity {
            get { return rar; }
            set { rar = value; }
        }

        // リーダースキル名を取得します
        public string LeaderSkillName {
            get { return lsName; }
        }

        // リーダースキル説明を取得します
        public string LeaderSkillDescription {
            get { return lsDesc; }
        }

        // カードモデルのニックネームに使う名前を取得します
        public string nickName {
            get { return preName; }
        }

        // 武器種情報を取得します
        public Refer.WeaponType WeaponType {
            // Recomputed from cId on every read with nothing cached, so changing cId changes every
            // path and sprite name derived from it.
            get { return cIdToWeaponType( cId ); }
        }

        #region Static Methods

        /// <summary>
        /// 武器種のカードIDからの取得
        /// </summary>
        /// <param name="cId">Card identifier.</param>
        public static Refer.WeaponType cIdToWeaponType(int cId)
        {
            // Takes the hundred-thousands digit of the id: cId 3123456 gives 3123456 / 100000 =
            // 31, and 31 % 10 = 1, which is then cast to the enum without a range check.
            return (Refer.WeaponType)((cId / 100000) % 10);
        }

        /// <summary>
        /// Area scene: type motions 0, 1 and 2 in that order, each with the card's motionType and
        /// weapon digit.
        /// </summary>
        public List<string> GetMotionPathArea()
        {
            List<string> paths = new List<string>();
            // The local copies shadow the field and the property. They are the integer inputs that
            // every Motion lookup in this and the following scene methods receives.
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.Area ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 1, motionType, jobType, JobStyleScene.Area ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 2, motionType, jobType, JobStyleScene.Area ) + extention );

            return paths;
        }

        /// <summary>
        /// Inn scene, seven paths in all. It loads type motions 0 to 2, then type motion 10 with
        /// motionType 0 so that it is shared across motion types, then common motions 0 to 2.
        /// </summary>
        public List<string> GetMotionPathInn()
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.Inn ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 1, motionType, jobType, JobStyleScene.Inn ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 2, motionType, jobType, JobStyleScene.Inn ) + extention );

            paths.Add( directoryPath + Motion.GetAnimationNameByType( 10, 0, jobType, JobStyleScene.Inn ) + extention );

            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 0, motionType, jobType, JobStyleScene.Inn ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 1, motionType, jobType, JobStyleScene.Inn ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 2, motionType, jobType, JobStyleScene.Inn ) + extention );

            return paths;
        }

        /// <summary>
        /// Equip needs only type motion 0.
        /// </summary>
        public List<string> GetMotionPathEquip()
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.Equip ) + extention );

            return paths;
        }

        /// <summary>
        /// Loads the same three type motion ids as Area, but passes the TeamEdit scene to Motion.
        /// </summary>
        public List<string> GetMotionPathsTeamEdit()
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.TeamEdit ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 1, motionType, jobType, JobStyleScene.TeamEdit ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 2, motionType, jobType, JobStyleScene.TeamEdit ) + extention );

            return paths;
        }

        /// <summary>
        /// Town uses only common motions 4, 5 and 6.
        /// </summary>
        public List<string> GetMotionPathsForTown()
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 4, motionType, jobType, JobStyleScene.Town ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 5, motionType, jobType, JobStyleScene.Town ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 6, motionType, jobType, JobStyleScene.Town ) + extention );

            return paths;
        }
        /// <summary>
        /// All four paths come from the same common motion 3 lookup in the Evolu scene and differ
        /// only in the suffix: _s_hero, _l_hero, _s and _l. Each suffix carries its own .anim, so
        /// extention is not appended. The last two match what GetMotionPathsForEvolution returns.
        /// </summary>
        public List<string> GetMotionPathsForEvolutionPlayer()
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 3, motionType, jobType, JobStyleScene.Evolu ) + "_s_hero.anim" );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 3, motionType, jobType, JobStyleScene.Evolu ) + "_l_hero.anim" );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 3, motionType, jobType, JobStyleScene.Evolu ) + "_s.anim" );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 3, motionType, jobType, JobStyleScene.Evolu ) + "_l.anim" );

            return paths;
        }

        public List<string> GetMotionPathsForEvolution()
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 3, motionType, jobType, JobStyleScene.Evolu ) + "_s.anim" );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 3, motionType, jobType, JobStyleScene.Evolu ) + "_l.anim" );

            return paths;
        }

        /// <summary>
        /// Returns a fresh list holding exactly the two paths from
        /// GetMotionPathsForSecondEvolution, so callers can add to it without affecting other
        /// results.
        /// </summary>
        public List<string> GetMotionPathsForSecondEvolutionPlayer()
        {
            List<string> paths = new List<string>();

            paths.AddRange( GetMotionPathsForSecondEvolution() );

            return paths;
        }

        /// <summary>
        /// Start path first, loop path second. Both names come from the properties below, and
        /// extention is appended here.
        /// </summary>
        public List<string> GetMotionPathsForSecondEvolution()
        {
            List<string> paths = new List<string>();

            paths.Add( directoryPath + MotionNameSecondEvolutionStart + extention );
            paths.Add( directoryPath + MotionNameSecondEvolutionLoop + extention );

            return paths;
        }

        /// <summary>
        /// 覚醒モーション用の開始する
        /// </summary>
        /// <value>The name of the motion name second evolution start.</value>
        public string MotionNameSecondEvolutionStart {
            // Returns a bare motion name without folder or extension; callers that need a file
            // path add directoryPath and extention, as GetMotionPathsForSecondEvolution does.
            get {
                int motionType = (int)this.motionType;
                int jobType = (int)WeaponType;
                return Motion.GetAnimationNameByCommon( 8, motionType, jobType, JobStyleScene.Evolu ) + "_s";
            }
        }
        /// <summary>
        /// 覚醒モーション用のループする
        /// </summary>
        /// <value>The name of the motion name second evolution loop.</value>
        public string MotionNameSecondEvolutionLoop {
            // Same common motion 8 lookup as the start name, differing only in the _l suffix.
            get {
                int motionType = (int)this.motionType;
                int jobType = (int)WeaponType;
                return Motion.GetAnimationNameByCommon( 8, motionType, jobType, JobStyleScene.Evolu ) + "_l";
            }
        }

        /// <summary>
        /// SoulBoard needs only type motion 0 for this card.
        /// </summary>
        public List<string> GetMotionPathsSoulBoard()
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.SoulBoard ) + extention );

            return paths;
        }

        /// <summary>
        /// Common motions 9 and 10 are requested with motionType 0, so they vary only by weapon
        /// digit; type motion 0 keeps the card's motionType.
        /// </summary>
        public List<string> GetMotionPathsGachaPreview()
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 9, 0, jobType, JobStyleScene.Gacha ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 10, 0, jobType, JobStyleScene.Gacha ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.Gacha ) + extention );

            return paths;
        }

        /// <summary>
        /// Always returns common 6, the _s and _l halves of common 7, and the _s and _l halves of
        /// type 3. When isMulti is true it also adds the _s and _l halves of common 12, giving 5
        /// paths for false and 7 for true.
        /// </summary>
        public List<string> GetMotionPathsCharaGacha( bool isMulti )
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 6, 0, jobType, JobStyleScene.Gacha ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 7, 0, jobType, JobStyleScene.Gacha ) + "_s.anim" );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 7, 0, jobType, JobStyleScene.Gacha ) + "_l.anim" );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 3, motionType, jobType, JobStyleScene.Gacha ) + "_s.anim" );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 3, motionType, jobType, JobStyleScene.Gacha ) + "_l.anim" );

            if ( isMulti ) {
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 12, 0, jobType, JobStyleScene.Gacha ) + "_s.anim" );
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 12, 0, jobType, JobStyleScene.Gacha ) + "_l.anim" );
            }

            return paths;
        }

        /// <summary>
        /// Only type motion 0 in the Gacha scene, the same path that GetMotionPathsGachaPreview
        /// lists last.
        /// </summary>
        public List<string> GetMotionPathsGachaResult()
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.Gacha ) + extention );

            return paths;
        }

        /// <summary>
        /// Returns a single path rather than a list: common motion 7 with scene None and the card's
        /// motionType.
        /// </summary>
        public string GetMotionPathEventSitting()
        {
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;
            return directoryPath + Motion.GetAnimationNameByCommon( 7, motionType, jobType, JobStyleScene.None ) + extention;
        }

        /// <summary>
        /// rankType is used directly as the type motion id, so rank 2 requests type motion 2 under
        /// scene None.
        /// </summary>
        public string GetMotionPathExplore( int rankType )
        {
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;
            int motionId = rankType;
            return directoryPath + Motion.GetAnimationNameByType( motionId, motionType, jobType, JobStyleScene.None ) + extention;
        }

        /// <summary>
        /// The motion id is 14 plus slotIndex, so slot 0 gives 14 and slot 2 gives 16. motionType
        /// and the weapon digit are both passed as 0, so every card gets the same path for a given
        /// slot.
        /// </summary>
        public string GetMotionPathExploreDepature( int slotIndex )
        {
            int motionId = ( 14 + slotIndex );
            return directoryPath + Motion.GetAnimationNameByCommon( motionId, 0, 0, JobStyleScene.None ) + extention;
        }

        /// <summary>
        /// InGameで使用するアニメーションのパスを取得します
        /// </summary>
        public List<string> GetMotionPathInGame()
        {
            // Collects every motion a card may play in battle in a fixed order: shared common
            // motions, card-specific type motions, the rod or passive special motion, companion
            // motions, stage motions, combo chains, special attacks, then skill and adventure
            // motions. It reads the GlobalDataManager and InGameManager singletons, so the result
            // depends on the player data and stage loaded at call time. No duplicate removal is
            // done.
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;

            // Common motions 0 to 3, 9 and 10 use motionType 0, so they differ only by weapon
            // digit; common 6 below is the only common motion here that uses the card's
            // motionType.
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 0, 0, jobType, JobStyleScene.InGame ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 1, 0, jobType, JobStyleScene.InGame ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 2, 0, jobType, JobStyleScene.InGame ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 3, 0, jobType, JobStyleScene.InGame ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 9, 0, jobType, JobStyleScene.InGame ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 10, 0, jobType, JobStyleScene.InGame ) + extention );

            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 6, motionType, jobType, JobStyleScene.InGame ) + extention );

            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.InGame ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 1, motionType, jobType, JobStyleScene.InGame ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 2, motionType, jobType, JobStyleScene.InGame ) + extention );

            // Type motion 0 is requested twice, once above with the card's motionType and once
            // here with 0, so both variants are loaded.
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, 0, jobType, JobStyleScene.InGame ) + extention );

            // Type motion 1 with motionType 0 is split into _s and _l files rather than a single
            // .anim.
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 1, 0, jobType, JobStyleScene.InGame ) + "_s.anim" );
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 1, 0, jobType, JobStyleScene.InGame ) + "_l.anim" );

            //ロッド専用武器特殊アクション
            if ( Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction && jobType == (int)Refer.WeaponType.Rod ) {
                // When the player's rod special action is on, rod cards get type motion 6 and the
                // passive skill scan below is skipped.
                paths.Add( directoryPath + Motion.GetAnimationNameByType( 6, 0, jobType, JobStyleScene.InGame ) + extention );
            } else {
                // Otherwise the first passive slot whose id divided by 100000 equals 72 and whose
                // Num2 is positive supplies the motion id. For example, ps1Id 7212345 gives 72,
                // and ps1Num2 = 7 adds type motion 7. Later slots are tried only when earlier ones
                // fail, and type motion 5 is the fallback.
                const int rodType = 72;
                const int weaponFirstDigit = 100000;

                int ps1WeaponType = (int)ps1Id / weaponFirstDigit;
                int ps2WeaponType = (int)ps2Id / weaponFirstDigit;
                int ps3WeaponType = (int)ps3Id / weaponFirstDigit;

                if ( ps1WeaponType == rodType && (int)ps1Num2 > 0 ) {
                    paths.Add( directoryPath + Motion.GetAnimationNameByType( (int)ps1Num2, 0, jobType, JobStyleScene.InGame ) + extention );
                } else if ( ps2WeaponType == rodType && (int)ps2Num2 > 0 ) {
                    paths.Add( directoryPath + Motion.GetAnimationNameByType( (int)ps2Num2, 0, jobType, JobStyleScene.InGame ) + extention );
                } else if ( ps3WeaponType == rodType && (int)ps3Num2 > 0 ) {
                    paths.Add( directoryPath + Motion.GetAnimationNameByType( (int)ps3Num2, 0, jobType, JobStyleScene.InGame ) + extention );
                } else {
                    paths.Add( directoryPath + Motion.GetAnimationNameByType( 5, 0, jobType, JobStyleScene.InGame ) + extention );
                }
            }

            // 同行キャラ
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 201, 0, jobType, JobStyleScene.InGame ) + extention );

            // おまけキャラ
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 220, 0, jobType, JobStyleScene.InGame ) + extention );

            // 大砲ステージの時
            if ( Singleton<InGameManager>.I.existCannonWarp ) {
                // Cannon stages add common 13 in three parts, _s, _l and _e, each carrying its own
                // .anim.
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 13, 0, jobType, JobStyleScene.InGame ) + "_s.anim" );
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 13, 0, jobType, JobStyleScene.InGame ) + "_l.anim" );
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 13, 0, jobType, JobStyleScene.InGame ) + "_e.anim" );
            }

            // 温泉ステージの時
            if ( Singleton<InGameManager>.I.existHotSprings ) {
                // Hot spring stages add common 9 with the card's motionType as _i and _r files,
                // separate from the motionType 0 common 9 loaded earlier.
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 9, motionType, jobType, JobStyleScene.InGame ) + "_i.anim" );
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 9, motionType, jobType, JobStyleScene.InGame ) + "_r.anim" );
            }

            // 運搬ステージの時
            if ( Singleton<InGameManager>.I.existCarrying ) {
                // Carrying stages add common motions 22, 23 and 24, all with motionType 0.
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 22, 0, jobType, JobStyleScene.InGame ) + extention );
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 23, 0, jobType, JobStyleScene.InGame ) + extention );
                paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 24, 0, jobType, JobStyleScene.InGame ) + extention );
            }

            // コンボアニメーションの追加
            int comboMotionValue = 100;
            // ロッド専用武器特殊アクション
            if (WeaponType == Refer.WeaponType.Rod && Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction)
            {
                // Rod cards with the special action enabled shift the combo chain from 100 to 130.
                comboMotionValue = 130;
            }
            // One type motion per combo step: comboNum 3 loads 100, 101 and 102, or 130, 131 and
            // 132 in the rod case; comboNum 0 or less loads none.
            for ( int i = 0; i < (int)comboNum; i++ ) {
                paths.Add( directoryPath + Motion.GetAnimationNameByType( ( comboMotionValue + i ), 0, jobType, JobStyleScene.InGame ) + extention );
            }

            // These stay -1 unless a skill's hit data sets them; the >= 0 and > 0 tests below use
            // -1 to skip the related motions.
            int transformSkillNormalAttackMotionBaseId = -1;					// 化身中の通常攻撃モーション用ID
            int changeNormalAttackSkillMotionBaseId = -1;						// スキルによる通常攻撃変更モーション用ID
            int specialAttackMotionAddNum = -1;				// 特殊攻撃の回数を＋する値（基礎IDからの加算値）
            // The four action skill slots are scanned in order. Each matching slot calls
            // GetAttackMotionData, which can overwrite what an earlier slot wrote, so the last
            // matching slot wins.
            XorInt[] actionSkillIds = { asId1, asId2, asExtId1, asExtId2 };
            bool flgTransformSkill = false;	// 化身
            foreach ( XorInt actionSkillId in actionSkillIds ) {
                if ( this.IsTransfromSkill( (int)actionSkillId ) ) {
                    GetAttackMotionData( (int)actionSkillId, 73, ref transformSkillNormalAttackMotionBaseId, ref specialAttackMotionAddNum );
                    flgTransformSkill = true;
                }
            }
            // Changed-attack skills (effect 83) are considered only when no slot has a transform
            // skill (effect 73), so a card with both gets only the transform chain.
            if ( !flgTransformSkill ) {
                foreach ( XorInt actionSkillId in actionSkillIds ) {
                    if ( this.IsChangeNormalAttackSkill( (int)actionSkillId ) ) {
                        GetAttackMotionData( (int)actionSkillId, 83, ref changeNormalAttackSkillMotionBaseId, ref specialAttackMotionAddNum );
                    }
                }
            }
            // 化身中の通常攻撃専用モーション（BaseIDでComboNum分のモーションがあると仮定して配列に突っ込む）
            if ( transformSkillNormalAttackMotionBaseId >= 0 ) {
                // The transform base id is always 160 (set in GetAttackMotionData), so comboNum 3
                // loads 160, 161 and 162.
                for ( int i = 0 ; i < (int)comboNum ; i++ ) paths.Add( directoryPath + Motion.GetAnimationNameByType( ( transformSkillNormalAttackMotionBaseId + i ), 0, jobType, JobStyleScene.InGame ) + extention );
            }
            // 通常攻撃2
            if ( changeNormalAttackSkillMotionBaseId >= 0 ) {
                // The changed-attack base id comes from the hit data's num2: num2 140 with
                // comboNum 2 loads 140 and 141.
                for ( int i = 0 ; i < (int)comboNum ; i++ ) paths.Add( directoryPath + Motion.GetAnimationNameByType( ( changeNormalAttackSkillMotionBaseId + i ), 0, jobType, JobStyleScene.InGame ) + extention );
            }

            //! 特殊攻撃アニメーションの動的追加
            {
                // weaponType is a zero-based index into the per-weapon lists chargeTime,
                // chargeBestTime, justTouchLimit and rollingAttack; weapon digit 1 reads index 0.
                int weaponType = (int)WeaponType - 1;	// サーバがマスター0から開始してないので－１
                // specialCount is the next free offset above 190. Each special motion kind takes
                // the next slot, in the order charges, best time, touch, rolling.
                int specialCount = 0;
                // Charges and the best-time check run only when chargeTime has an entry for this
                // weapon; otherwise specialCount stays 0 and the touch attack starts at 190.
                if ( Singleton<GlobalDataManager>.I.m_Player.info.chargeTime.Count > weaponType ) {

                    if ( 0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[ weaponType ].ct.Count ) {
                        // Motions 180 and 181 are added once whenever the weapon has at least one
                        // charge stage.
                        paths.Add( directoryPath + Motion.GetAnimationNameByType( 180, 0, jobType, JobStyleScene.InGame ) + extention );
                        paths.Add( directoryPath + Motion.GetAnimationNameByType( 181, 0, jobType, JobStyleScene.InGame ) + extention );

                        specialCount = Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[ weaponType ].ct.Count;

                        // Charge stage i uses motion 190 + i, and specialCount was set to the
                        // stage count first so that later kinds land after the charges. Bow cards
                        // load each stage as _s and _e halves, while other weapons load one file.
                        // A positive specialAttackMotionAddNum also loads the shifted id 190 + i +
                        // add.
                        for ( int i = 0 ; i < Singleton<GlobalDataManager>.I.m_Player.info.chargeTime[ weaponType ].ct.Count ; ++i ) {
                            // チャージアニメーション
                            if ( (int)Refer.WeaponType.Bow == jobType ) {
                                paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + i ), 0, jobType, JobStyleScene.InGame ) + "_s.anim" );
                                paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + i ), 0, jobType, JobStyleScene.InGame ) + "_e.anim" );
                                if ( 0 < specialAttackMotionAddNum ) {
                                    paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + i + specialAttackMotionAddNum ), 0, jobType, JobStyleScene.InGame ) + "_s.anim" );
                                    paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + i + specialAttackMotionAddNum ), 0, jobType, JobStyleScene.InGame ) + "_e.anim" );
                                }
                            } else {
                                // チャージアニメーション
                                paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + i ), 0, jobType, JobStyleScene.InGame ) + extention );
                                if ( 0 < specialAttackMotionAddNum ) {
                                    paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + i + specialAttackMotionAddNum ), 0, jobType, JobStyleScene.InGame ) + extention );
                                }
                            }
                        }
                    }

                    if ( Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime.Count > weaponType &&
                        0 < Singleton<GlobalDataManager>.I.m_Player.info.chargeBestTime[ weaponType ].ct ) {
                        // Best time takes the slot right after the charges and has no shifted
                        // variant.
                        paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + specialCount ), 0, jobType, JobStyleScene.InGame ) + extention );
                        ++specialCount;
                    }
                }

                //タッチ攻撃
                if ( 0 < Singleton<GlobalDataManager>.I.m_Player.info.justTouchLimit[ weaponType ] ) {
                    // Worked example with 2 charge stages, best time set, touch and rolling
                    // active, and add 10: charges 190 and 191 (plus 200 and 201), best time 192,
                    // touch 193 (plus 203), rolling 194 (plus 204).
                    paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + specialCount ), 0, jobType, JobStyleScene.InGame ) + extention );
                    if ( 0 < specialAttackMotionAddNum ) {
                        paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + specialCount + specialAttackMotionAddNum ), 0, jobType, JobStyleScene.InGame ) + extention );
                    }
                    ++specialCount;
                }

                //回転攻撃
                if ( Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack.Count > weaponType &&
                    0 < Singleton<GlobalDataManager>.I.m_Player.info.rollingAttack[ weaponType ].rt ) {
                    // The rolling attack is included only when rollingAttack has an entry for this
                    // weapon with rt above 0.
                    paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + specialCount ), 0, jobType, JobStyleScene.InGame ) + extention );
                    if ( 0 < specialAttackMotionAddNum ) {
                        paths.Add( directoryPath + Motion.GetAnimationNameByType( ( 190 + specialCount + specialAttackMotionAddNum ), 0, jobType, JobStyleScene.InGame ) + extention );
                    }
                    ++specialCount;
                }
            }

            // アクションスキルで使われるモーションを追加します
            AddActionSkillMotionPath( (int)asId1, paths );
            // Every slot is passed even when it holds -1; AddActionSkillMotionPath adds nothing
            // for ids absent from ActionSkillTable.
            AddActionSkillMotionPath( (int)asId2, paths );
            AddActionSkillMotionPath( (int)asExtId1, paths );
            AddActionSkillMotionPath( (int)asExtId2, paths );

            // アドベンチャースキル
            AddAdventureSkillMotionPath( paths );

            return paths;
        }

        /// <summary>
        /// アクションスキルで使用するアニメーションのパスを追加
        /// </summary>
        private void AddActionSkillMotionPath( int actionSkillId, List<string> list )
        {
            // Unknown skill ids add nothing. Attack ids missing from AttackTable are skipped one
            // at a time rather than ending the loop.
            if ( ActionSkillTable.Datas.ContainsKey( actionSkillId ) ) {
                ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[ actionSkillId ];

                foreach ( int attackId in actionSkillData.attackIds ) {
                    if ( !AttackTable.Datas.ContainsKey( attackId ) ) {
                        continue;
                    }

                    // The attack's actionId names the action resource loaded through
                    // CharacterManager. A null result skips that attack; otherwise the object is
                    // cast to ActionObjectTable, and the explicit cast throws if the loaded object
                    // is another type.
                    UnityEngine.Object actionObjectPrefab = Singleton<CharacterManager>.I.LoadAction( AttackTable.Datas[ attackId ].actionId );
                    if ( actionObjectPrefab != null ) {
                        ActionObjectTable actionObjectTable = (ActionObjectTable)actionObjectPrefab;

                        foreach ( var actionObject in actionObjectTable.actionObjects ) {
                            // Entries without an animeName carry no motion and are skipped.
                            if ( string.IsNullOrEmpty( actionObject.animeName ) )
                                continue;

                            list.Add( directoryPath + actionObject.animeName + extention );
                            
                            // Touchable skills also load TouchActionLength tap variants per entry:
                            // animeName "x" with a length of 2 adds x.anim, x_tap_0.anim and
                            // x_tap_1.anim.
                            if ( actionSkillData.Touchable && actionObject != null ) {
                                for ( int touchIndex = 0 ; touchIndex < actionSkillData.TouchActionLength ; touchIndex++ ) {
                                    string touchAnimeName = directoryPath + actionObject.animeName + "_tap_" + touchIndex + extention;
                                    list.Add( touchAnimeName );
                                }
                            }
                        }
                    }
                }
            }
        }

        private void AddAdventureSkillMotionPath( List<string> list )
        {
            // Adventure motions apply only to adventure quests; for other quests the method
            // returns with the list unchanged.
            if ( !Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsAdventureQuest )
                return;

            int asId = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillId;
            // RiderLance cards use the quest's rider-specific skill id instead of adSkillId.
            if ( WeaponType == Refer.WeaponType.RiderLance )
                asId = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillIdRider;

            AddActionSkillMotionPath( asId, list );
            
            // プレイヤーのスキルを取得
            Refer.AdventureSkill skillType = (Refer.AdventureSkill)Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adType;

            // The quest's adType, cast to AdventureSkill, and the card's weapon type choose extra
            // names, which get the folder and .anim added.
            List<string> animeNames = Motion.GetAdventureSkillAnimationNames( skillType, WeaponType );
            foreach ( var animeName in animeNames ) {
                list.Add( directoryPath + animeName + extention );
            }
        }

        /// <summary>
        /// Guard used before any direct Datas lookup: negative ids such as the -1 defaults, an
        /// unloaded table and unknown ids all return false.
        /// </summary>
        private bool IsActionSkillData( int skillId )
        {
            if ( skillId < 0 ) return false;
            if ( ActionSkillTable.Datas == null ) return false;
            if ( !ActionSkillTable.Datas.ContainsKey( skillId ) ) return false;

            return true;
        }

        /// <summary>
        /// Returns true as soon as any known attack of the skill has a hit whose effect equals
        /// effectId. It indexes Datas without a key check, so callers run IsActionSkillData first,
        /// as IsTransfromSkill and IsChangeNormalAttackSkill do.
        /// </summary>
        private bool IsTargetStatus( int effectId, int skillId )
        {
            ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[ skillId ];

            foreach ( int attackId in actionSkillData.attackIds ) {
                if ( !AttackTable.Datas.ContainsKey( attackId ) ) {
                    continue;
                }
                AttackTable.Data attackData = AttackTable.Datas [ attackId ];
                if ( attackData.hitDatas.Exists( hit => hit.effect == effectId ) ){
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Effect 73 marks the skills whose normal attacks GetMotionPathInGame replaces with the
        /// chain starting at 160.
        /// </summary>
        private bool IsTransfromSkill( int skillId )
        {
            if ( !IsActionSkillData( skillId ) )
                return false;

            return IsTargetStatus( 73, skillId );
        }

        /// <summary>
        /// Effect 83 marks the skills whose normal-attack chain starts at the matching hit's num2.
        /// </summary>
        private bool IsChangeNormalAttackSkill( int skillId )
        {
            if ( !IsActionSkillData( skillId ) )
                return false;
            return IsTargetStatus( 83, skillId );
        }

        /// <summary>
        /// Only hits with the given effect and a value of 0 count. Every known attack is checked,
        /// and a later match overwrites an earlier one. When nothing matches, both ref values keep
        /// what the caller passed in, which is -1 on the first call.
        /// </summary>
        private void GetAttackMotionData( int skillId, int ef, ref int NormalAttackMotionBaseId, ref int SpecialAttackMotionAddNum )
        {
            // 通常攻撃変化スキルを取得
            ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[ skillId ];
            // A null entry resets both outputs to -1, dropping values that an earlier skill slot
            // wrote.
            if ( actionSkillData == null ) {
                NormalAttackMotionBaseId = -1;
                SpecialAttackMotionAddNum = -1;
                return;
            }
            // skillの効果フラグが指定のエフェクトで作動するhitDataを取り出す。
            foreach ( int attackId in actionSkillData.attackIds ) {
                if ( !AttackTable.Datas.ContainsKey( attackId ) ){
                    continue;
                }
                AttackTable.Data attackData = AttackTable.Datas[ attackId ];

                AttackTable.HitData hitData = attackData.hitDatas.Find( hit => hit.effect == ef && hit.value == 0 );
                if ( hitData != null ) {
                    // 化身専用モーション開始ID取得
                    if ( ef == 73 ){
                        // For effect 73 the base id is fixed at 160 whatever num2 holds. In both
                        // cases statVal2 becomes the offset added to the special attack motion
                        // ids.
                        NormalAttackMotionBaseId = 160;
                    } else {
                        NormalAttackMotionBaseId = hitData.num2;
                    }
                    SpecialAttackMotionAddNum = hitData.statVal2;
                }
            }
        }

        // リアンワンダーランド ポータル遷移キャラのアニメーション・表情パスを返す
        public List<string> GetMotionPathsPortalLobby()
        {
            // Portal type motion 0, followed by the six emotion motions from GetMotionEmotionPaths
            // for the Portal scene.
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.Portal ) + extention );
            paths.AddRange( GetMotionEmotionPaths( JobStyleScene.Portal ) );
            return paths;
        }

        /// <summary>
        /// リアンワンダーランド キャラクター同行キャラのアニメーション・表情パスを返す
        /// </summary>
        public List<string> GetMotionPathsJoin()
        {
            // Same first path as the portal lobby list, without the emotion motions.
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;
            paths.Add( directoryPath + Motion.GetAnimationNameByType( 0, motionType, jobType, JobStyleScene.Portal ) + extention );
            return paths;
        }

        /// <summary>
        /// Common motions 30 to 35 in order, with the card's motionType and the caller's scene;
        /// always six paths.
        /// </summary>
        public List<string> GetMotionEmotionPaths( JobStyleScene scene )
        {
            List<string> paths = new List<string>();
            int motionType = (int)this.motionType;
            int jobType = (int)WeaponType;
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 30, motionType, jobType, scene ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 31, motionType, jobType, scene ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 32, motionType, jobType, scene ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 33, motionType, jobType, scene ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 34, motionType, jobType, scene ) + extention );
            paths.Add( directoryPath + Motion.GetAnimationNameByCommon( 35, motionType, jobType, scene ) + extention );
            return paths;
        }

        /// <summary>
        /// Rarity 2 or less, including 0 and negative values, gives the _n frame; 3 and 4 give _s;
        /// 5 and above give _g.
        /// </summary>
        public string GetFrameSpriteName()
        {
            if ( rarity <= 2 ) {
                return "card_frame_n";
            } else if ( rarity <= 4 ) {
                return "card_frame_s";
            } else {
                return "card_frame_g";
            }
        }

        /// <summary>
        /// Falls back to the sword base for any value not listed. WeaponType is a raw cast of the
        /// id digit, so digits outside the enum also land here.
        /// </summary>
        public string GetFrameBGSpriteName()
        {
            switch ( WeaponType ) {
            case Refer.WeaponType.Sword:          return "CharaBase_swd"; // 剣
            case Refer.WeaponType.Axe:            return "CharaBase_axe"; // 斧
            case Refer.WeaponType.Bow:            return "CharaBase_bow"; // 弓
            case Refer.WeaponType.Rod:            return "CharaBase_rod"; // 杖
            case Refer.WeaponType.Glove:          return "CharaBase_glv"; // グラブ
            case Refer.WeaponType.Spear:          return "CharaBase_lnc"; // ランス
            case Refer.WeaponType.DoubleSword:    return "CharaBase_wswd"; // 双剣
            case Refer.WeaponType.RiderLance:     return "CharaBase_ride"; // 騎乗ランス
            } //switch

            return "CharaBase_swd";
        }

        /// <summary>
        /// Same mapping and fallback as GetFrameBGSpriteName, with the card_elm_ prefix.
        /// </summary>
        public string GetWeaponBGSpriteName()
        {
            switch ( WeaponType ) {
            case Refer.WeaponType.Sword:          return "card_elm_swd"; // 剣
            case Refer.WeaponType.Axe:            return "card_elm_axe"; // 斧
            case Refer.WeaponType.Bow:            return "card_elm_bow"; // 弓
            case Refer.WeaponType.Rod:            return "card_elm_rod"; // 杖
            case Refer.WeaponType.Glove:          return "card_elm_glv"; // グラブ
            case Refer.WeaponType.Spear:          return "card_elm_lnc"; // ランス
            case Refer.WeaponType.DoubleSword:    return "card_elm_wswd"; // 双剣
            case Refer.WeaponType.RiderLance:     return "card_elm_ride"; // 騎乗ランス
            } //switch

            return "card_elm_swd";
        }
        
        public string GetWeaponIconSpriteName()
        {
            // The instance form goes through WeaponType, so it returns the same name as the int
            // overload called with cId.
            return GetWeaponIconSpriteName( WeaponType );
        }
        
        /// <summary>
        /// Uses the same hundred-thousands digit rule as cIdToWeaponType, so no Param instance is
        /// needed.
        /// </summary>
        public static string GetWeaponIconSpriteName( int cardId )
        {
            Refer.WeaponType weaponType = (Refer.WeaponType)( ( cardId / ( 100000 ) % 10 ) );
            return GetWeaponIconSpriteName( weaponType );
        }
        
        /// <summary>
        /// Private overload shared by both public forms; unlisted values give elm_swd.
        /// </summary>
        static string GetWeaponIconSpriteName( Refer.WeaponType type )
        {
            switch ( type ) {
            case Refer.WeaponType.Sword:           return "elm_swd"; // 剣
            case Refer.WeaponType.Axe:             return "elm_axe"; // 斧
            case Refer.WeaponType.Bow:             return "elm_bow"; // 弓
            case Refer.WeaponType.Rod:             return "elm_rod"; // 杖
            case Refer.WeaponType.Glove:           return "elm_glv"; // グラブ
            case Refer.WeaponType.Spear:           return "elm_lnc"; // ランス
            case Refer.WeaponType.DoubleSword:     return "elm_wswd"; // 双剣
            case Refer.WeaponType.RiderLance:      return "elm_ride"; // 騎乗ランス
            } //switch

            return "elm_swd";
        }

        /// <summary>
        /// Result backgrounds follow the same weapon mapping with the bg_ prefix and the sword
        /// fallback.
        /// </summary>
        public string GetResultBGSpriteName()
        {
            switch ( WeaponType ) {
            case Refer.WeaponType.Sword:			return "bg_swd"; // 剣
            case Refer.WeaponType.Axe:			return "bg_axe"; // 斧
            case Refer.WeaponType.Bow:			return "bg_bow"; // 弓
            case Refer.WeaponType.Rod:			return "bg_rod"; // 杖
            case Refer.WeaponType.Glove:			return "bg_glv"; // グラブ
            case Refer.WeaponType.Spear:			return "bg_lnc"; // ランス
            case Refer.WeaponType.DoubleSword:	return "bg_wswd"; // 双剣
            case Refer.WeaponType.RiderLance:	return "bg_ride"; // 騎乗ランス
            } //switch

            return "bg_swd";
        }

        /// <summary>
        /// レアリティの星のイメージを取得します。
        /// </summary>
        public string GetRaritySpriteName()
        {
            // An evolveStep of exactly 2 overrides rarity with the evolution star; every other
            // step, including values above 2, uses the rarity star.
            switch ( (int)evolveStep ) {
            case 2:
                return string.Format( "icn_raritystar_evol" );
            }
            // The 00 format pads to at least two digits: rarity 5 gives icn_raritystar_05, and
            // rarity 12 gives icn_raritystar_12.
            return string.Format( "icn_raritystar_{0:00}", rarity );
        }
        /// <summary>
        /// イメージファイルのパスを取得します。
        /// </summary>
        public string GetImagePath( ImageKind kind )
        {
            // Uses cardId, which is cId; modelId plays no part in image paths.
            return GetImagePath( kind, this.cardId );
        }
        /// <summary>
        /// イメージファイルのパスを取得します。
        /// </summary>
        public static string GetImagePath( ImageKind kind, int cardId )
        {
            // Icon shares its case with default, so an undefined kind value gets the 0_icon folder
            // while the file suffix still uses its raw number. For example, Bust with cardId 100
            // gives Card/1_bust/card_100_1.png.
            string maskKindStr = string.Empty;
            switch ( kind ) {
            case ImageKind.Icon:
            default:
                maskKindStr = "0_icon";
                break;
            case ImageKind.Bust:
                maskKindStr = "1_bust";
                break;
            case ImageKind.Full:
                maskKindStr = "2_full";
                break;
            case ImageKind.Evol:
                maskKindStr = "3_evol";
                break;
            }

            string path = string.Format( "Card/{0}/card_{1}_{2}.png", maskKindStr, cardId, (int)kind );
            return path;
        }

        public string GetIconMaskPath()
        {
            return GetIconMaskPath( this.cardId );
        }

        public static string GetIconMaskPath( int cardId )
        {
            // The mask sits next to the Icon image with an _m suffix: cardId 100 gives
            // Card/0_icon/card_100_0_m.png.
            string path = string.Format( "Card/0_icon/card_{0}_0_m.png", cardId );
            return path;
        }

        public static string GetNPCTalkIconPath( NPCIndex npc )
        {
            // Helena gives Card/Talk/icn_helena.png.
            return string.Format( "Card/Talk/icn_{0}.png", npc.ToString().ToLower() );
        }

        public static string GetNPCTalkIconMaskPath( NPCIndex npc )
        {
            // Same lower-cased name with an _m suffix for the mask.
            return string.Format( "Card/Talk/icn_{0}_m.png", npc.ToString().ToLower() );
        }

        public static Refer.WeaponType GetNPCTalkIconWeaponType( NPCIndex npc )
        {
            // Raretta has no case here and, like any unlisted value, gets the Sword fallback.
            switch ( npc ) {

            case NPCIndex.Baron:			return Refer.WeaponType.Axe;
            case NPCIndex.Helena:			return Refer.WeaponType.Bow;
            case NPCIndex.Catra:			return Refer.WeaponType.Glove;
            }

            //Master val fallback
            return Refer.WeaponType.Sword;
        }

        /// <summary>
        /// A rar of 4 or more uses the rare frame; lower values, including 0, use the normal frame.
        /// </summary>
        public static string GetEvolFrameImagePath( int rar )
        {
            string path = "Card/frame/";
            if ( 4 <= rar ) {
                path += "evol_rare.png";
            } else {
                path += "evol_normal.png";
            }
            return path;
        }
        
        /// <summary>
        /// Only RiderLance cards in Area, Gacha, Town or InGame get _rider; every other combination
        /// returns an empty string.
        /// </summary>
        public static string GetActionCommonExtension( Refer.WeaponType weaponType, JobStyleScene scene )
        {
            string ret = string.Empty;
            if ( weaponType == Refer.WeaponType.RiderLance ) {
                switch ( scene ) {
                case JobStyleScene.Area:
                case JobStyleScene.Gacha:
                case JobStyleScene.Town:
                case JobStyleScene.InGame:
                    ret = "_rider";
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Always returns an empty string; neither argument is read.
        /// </summary>
        public static string GetActionTypeExtension( Refer.WeaponType weaponType, JobStyleScene scene )
        {
            string ret = string.Empty;
            return ret;
        }

        /// <summary>
        /// Same rule and result as GetActionCommonExtension.
        /// </summary>
        public static string GetAnimationCommonExtension( Refer.WeaponType weaponType, JobStyleScene scene )
        {
            string ret = string.Empty;
            if ( weaponType == Refer.WeaponType.RiderLance ) {
                switch ( scene ) {
                case JobStyleScene.Area:
                case JobStyleScene.Gacha:
                case JobStyleScene.Town:
                case JobStyleScene.InGame:
                    ret = "_rider";
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// RiderLance cards get _walker in the six scenes listed. Area, Gacha, Town, InGame and
        /// None return empty, so for a rider card this method and GetAnimationCommonExtension never
        /// both return a suffix.
        /// </summary>
        public static string GetAnimationTypeExtension( Refer.WeaponType weaponType, JobStyleScene scene )
        {
            string ret = string.Empty;
            if ( weaponType == Refer.WeaponType.RiderLance ) {
                switch ( scene ) {
                case JobStyleScene.SoulBoard:
                case JobStyleScene.Evolu:
                case JobStyleScene.Portal:
                case JobStyleScene.Inn:
                case JobStyleScene.TeamEdit:
                case JobStyleScene.Equip:
                    ret = "_walker";
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Chooses the model prefab variant using the same scenes as the common extensions: a rider
        /// card uses the _rider prefab in Area, Gacha, Town and InGame, and the base prefab
        /// elsewhere.
        /// </summary>
        public static string GetModelTypeExtension( Refer.WeaponType weaponType, JobStyleScene scene )
        {
            string ret = string.Empty;
            if ( weaponType == Refer.WeaponType.RiderLance ) {
                switch ( scene ) {
                case JobStyleScene.Area:
                case JobStyleScene.Gacha:
                case JobStyleScene.Town:
                case JobStyleScene.InGame:
                    ret = "_rider";
                    break;
                }
            }
            return ret;
        }


        // シーンごとのモデルパスを取得します
        public string GetModelPath(JobStyleScene scene)
        {
            // Uses modelId, not cId, so the weapon digit here comes from the model id.
            return GetModelPath( this.modelId, scene );
        }

        // シーンごとのモデルパスを取得します（CardModel.Param / ビジター用）
        public static string GetModelPath(int modelId, JobStyleScene scene)
        {
            // The weapon digit uses the same rule as cIdToWeaponType, and d8 pads to eight digits.
            // For example, modelId 1234567 has digit 1234567 / 100000 % 10 = 2 and gives
            // ply_01234567 plus any suffix.
            string extention = GetModelTypeExtension( (Refer.WeaponType)( modelId / 100000 % 10 ), scene );
            return string.Format( "Character/Prefabs/Player/ply_{0:d8}{1}.prefab", modelId, extention );
        }

        /// <summary>
        /// カードモデルデータの詳細が存在しているかを返します
        /// </summary>
        public bool IsValidDetail()
        {
            // Only desc is checked. operator + fills desc from the detail's text, so a Param
            // becomes valid once a detail with non-empty text is merged.
            if ( string.IsNullOrEmpty(desc) ) return false;

            return true;
        }
        #endregion


        // ユーザーが所持しているカードかどうかを返します
        public bool HasAlreadyJoined {
            get {
                // Any non-zero haveFlag counts as owned, not just 1.
                return haveFlag != 0;
            }
        }

        // Trade状態を返します
        public TradeState GetTradeState()
        {
            // Unchecked cast: 0, 1 and 2 map to Deny, Allow and Exchanged, and other values come
            // back as unnamed states.
            return (TradeState)tradeType;
        }

        public bool IsInExplore {
            get {
                // Any non-zero value counts as dispatched; IsInExploreDeck applies the same rule
                // to isInExploreDeck.
                int ret = ( isInExplore != 0 ) ? 1 : 0;
                return ret != 0;
            }
        }

        public bool IsInExploreDeck {
            get {
                int ret = ( isInExploreDeck != 0 ) ? 1 : 0;
                return ret != 0;
            }
        }

        public enum TradeState
        {
            Deny = 0,
            Allow,
            Exchanged
        }

        
        /// <summary>
        /// クエスト中のキャラの情報をユーザーカードに追加します。
        /// </summary>
        /// <param name="p">P.</param>
        public static CardModel.Param operator + ( CardModel.Param p, DeckUserCardDetailModel.CardDetail t )
        {
            // Changes p in place and returns the same object, so both p = p + detail and a bare p
            // + detail update p. Only the description, voice name, leader skill fields and the
            // listed action skill fields are overwritten; stats, passive skills, EX skills and
            // every other field keep their values.
            p.desc = t.text;

            p.cvName = t.cvName;

            p.lsId = t.lsId;
            p.lsName = t.lsName;
            p.lsDesc = t.lsDesc;

            p.lsNum1 = t.lsNum1;
            p.lsNum2 = t.lsNum2;
            p.lsNum3 = t.lsNum3;
            p.lsNum4 = t.lsNum4;

            p.asId1 = t.asId1;
            p.asDesc1 = t.asDesc1;
            p.asSp1 = t.asSp1;
            p.asRange1 = t.asRange1;
            p.asCancel1 = t.asCancel1;
            p.asRecast1 = t.asRecast1;
            p.asHitFlg1 = t.asHitFlg1;

            p.asId2 = t.asId2;
            p.asDesc2 = t.asDesc2;
            p.asSp2 = t.asSp2;
            p.asRange2 = t.asRange2;
            p.asCancel2 = t.asCancel2;
            p.asRecast2 = t.asRecast2;
            p.asHitFlg2 = t.asHitFlg2;

            return p;
        }
    }


}

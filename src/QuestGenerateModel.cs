/*
 * Describes the data that a quest generate request returns, along with small helpers that read it.
 * result holds a Param whose nested types lay out stages, monsters, skills, attacks, statuses,
 * continue costs and handicaps, and most flag properties just test an int or XorInt against 0 or
 * 1. CreateQuestToken turns an int into a 32-character lowercase MD5 hex string. Stage's Drop
 * methods gather drop ids across enemies, treasure boxes and placement objects.
 * ActionSkill.GetTouchEffectIds and Attack.GetEffectIds walk attack data and actions loaded
 * through CharacterManager to collect effect ids, and Attack.GetEffectIds also registers summoned
 * monsters. RequestSendForm and RequestCoop are plain field holders with no logic beyond
 * RequestCoop's gameType alias.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class QuestGenerateModel : BaseModel
{
    /// <summary>
    /// Starts as an empty Param whose list fields are all initialized to empty lists, though
    /// retryInfo inside it starts null.
    /// </summary>
    public Param result = new Param();

    /// <summary>
    /// Request path for quest generation; RequestCoop.path holds a separate coop path.
    /// </summary>
    public static string addres = "ajax/quest/generate";

    public static string CreateQuestToken()
    {
        // Seeds the token with the hash of the current local time, so two calls made within the
        // same DateTime tick give the same token.
        return CreateQuestToken(System.DateTime.Now.GetHashCode());
    }

    /// <summary>
    /// Turns key into a token by taking its decimal text as UTF-8 bytes, hashing it with MD5 and
    /// writing each of the 16 digest bytes as two lowercase hex digits, which gives a 32-character
    /// string. The same key always gives the same token, and a negative key hashes text that starts
    /// with a minus sign.
    /// </summary>
    public static string CreateQuestToken(int key)
    {
        var data = Encoding.UTF8.GetBytes(key.ToString());
        var hashed = MD5.Create().ComputeHash(data);
        // The x2 format pads each byte to two digits, so a byte of 10 becomes 0a rather than a,
        // which keeps the length fixed at 32.
        return string.Concat(hashed.Select(i => i.ToString("x2")).ToArray());
    }

    /// <summary>
    /// クエスト情報
    /// </summary>
    [System.Serializable]
    public class Param
    {
        public string qt;
        public string ct;

        public int scenarioFlag;
        public int timeAttackFlag;
        public int timeAttackVal;

        public int questGameType;
        public int questGameVal;

        public int totalFloor;

        public int adSkillId;

        public int adSkillIdRider;

        /// <summary>
        /// Unlike the list fields this is not initialized here, so it stays null until assigned and
        /// readers of Enable or blankTime need a value first.
        /// </summary>
        public QuestGenerateModel.RetryInfo retryInfo;
        public int adType;
        public int boostType;

        /// <summary>
        /// クエスト達成条件リスト
        /// </summary>
        public List<SubMission> subMission = new List<SubMission>();

        /// <summary>
        /// Each Stage carries its own enemy, warp, treasure, placement object and door lists.
        /// </summary>
        public List<Stage> stageDatas = new List<Stage>();

        public List<Monster> monsters = new List<Monster>();

        public List<ActionSkill> actionSkills = new List<ActionSkill>();

        public List<Attack> attacks = new List<Attack>();

        public List<Status> statuses = new List<Status>();

        /// <summary>
        /// コンティニューコスト
        /// </summary>
        public ContinueCostList continueCostList = new ContinueCostList();
        /// <summary>
        /// 最大コンティニュー数 
        /// </summary>
        public int maxContinueCount = int.MaxValue;
        public List<UserContinueToken> userContinueTokens = new List<UserContinueToken>();

        /// <summary>
        /// Returns the messages list itself, not a copy, so edits made through either name show in
        /// both.
        /// </summary>
        public System.Collections.Generic.List<string> startingDialogs
        {
            get
            {
                return messages;
            }
        }

        public bool IsAdventureQuest
        {
            get
            {
                // True only when adSkillId, adType and adSkillIdRider are all positive; for
                // example, adSkillId 5, adType 2 and adSkillIdRider 0 gives false.
                return this.adSkillId > 0 && this.adType > 0 && this.adSkillIdRider > 0;
            }
        }

        public string GetAdventureIconPath()
        {
            // Builds the path from adType alone, so adType 3 gives
            // TexturesDL/Icon/AdventureSkill/icn_3.png. It doesn't check IsAdventureQuest, so
            // adType 0 still gives icn_0.png.
            return "TexturesDL/Icon/AdventureSkill/icn_" + this.adType.ToString() + ".png";
        }

        /// <summary>
        /// Starts with every value at 0, so all of its Is and IsBanOn properties read false until
        /// values are set.
        /// </summary>
        public Handicap handicap = new Handicap();

        /// <summary>
        /// Per-user additions, each TownParams carrying the userId it belongs to.
        /// </summary>
        public List<TownParams> playerAddParams = new List<TownParams>();

        public List<string> messages = new List<string>();

        public List<CoopInitialPosition> initPos = new List<CoopInitialPosition>();

        /// <summary>
        /// ロット報酬クエストの討伐対象、null=未確認や通常クエスト
        /// </summary>
        public string lotObjective = string.Empty;

        /// <summary>
        /// Starts with startId and endId at 0, so both tip indexes read 0.
        /// </summary>
        public QuestTips tips = new QuestTips();

        public Crusade crusade = new Crusade();
    }

    public class Crusade
    {
        public int flag;
        public int floor;
        public int eventId;
        public int continueCount;
        public int continueCost;
    }


    /// <summary>
    /// Holds 1-based tip ids and exposes them as 0-based indexes.
    /// </summary>
    [System.Serializable]
    public class QuestTips
    {
        public int startId;
        public int endId;
        /// <summary>
        /// Converts the 1-based startId into a 0-based index and clamps zero and negatives to 0, so
        /// startId 5 gives 4 while startId 0 or -2 gives 0.
        /// </summary>
        public int startTipsIndex { get { return startId <= 0 ? 0 : startId - 1; } }
        /// <summary>
        /// Same conversion for endId, so endId 1 and endId 0 both give index 0.
        /// </summary>
        public int endTipsIndex { get { return endId <= 0 ? 0 : endId - 1; } }
    }

    /// <summary>
    /// Adds only a userId to the fields inherited from UserStatusModel.AddParameter.
    /// </summary>
    [System.Serializable]
    public class TownParams : UserStatusModel.AddParameter
    {
        public int userId;
    }

    /// <summary>
    /// Each Is property reads a single field and is true for any non-zero value, so 1 and 2 both
    /// count as set.
    /// </summary>
    [System.Serializable]
    public class Handicap {
        /// <summary>
        /// 制限状態
        /// </summary>                      
        public int handicapFlag;
        /// <summary>
        /// プレイヤー初期HP
        /// </summary>                      
        public XorInt InitHP = 0;
        /// <summary>
        /// プレイヤー初期HP上書きフラグ
        /// </summary>                      
        public XorInt ForceFlgInitHP = 0;
        /// <summary>
        /// プレイヤー初期TP
        /// </summary>                      
        public XorInt InitSP = 0;
        /// <summary>
        /// プレイヤー初期SP上書きフラグ
        /// </summary>                      
        public XorInt ForceFlgInitSP = 0;
        /// <summary>
        /// プレイヤーSP回復量の補正値
        /// </summary>                      
        public XorInt AddSPR = 0;
        /// <summary>
        /// 回復禁止
        /// </summary>                      
        public XorInt BanHeal = 0;
        /// <summary>
        /// 通常攻撃禁止
        /// </summary>                      
        public XorInt BanNearAttack = 0;
        /// <summary>
        /// 遠隔攻撃禁止
        /// </summary>                      
        public XorInt BanFarAttack = 0;
        /// <summary>
        /// 援助禁止
        /// </summary>                      
        public XorInt BanReinforcement = 0;
        /// <summary>
        /// 操作禁止
        /// </summary>                      
        public XorInt BanOperation = 0;

        /// <summary>
        /// ハンデが付与されているか
        /// </summary>                      
        public bool IsHandicap
        {
            // handicapFlag is a plain int, while every other flag here is an XorInt compared
            // against 0.
            get { return handicapFlag != 0; }
        }

        /// <summary>
        /// 初期HPが上書きされるか
        /// </summary>                      
        public bool IsHandicapHP
        {
            // Only the force flag decides this, so InitHP can be 0 while the flag is set and the
            // override still applies.
            get { return ForceFlgInitHP != 0; }
        }

        /// <summary>
        /// 初期TPが上書きされるか
        /// </summary>                      
        public bool IsHandicapSP
        {
            // Reads ForceFlgInitSP, not InitSP or AddSPR, so a non-zero AddSPR alone leaves this
            // false.
            get { return ForceFlgInitSP != 0; }
        }

        /// <summary>
        /// 回復が禁止されているか
        /// </summary>                      
        public bool IsBanOnHeal
        {
            // Non-zero BanHeal turns this on; no other field affects it.
            get { return BanHeal != 0; }
        }
        
        /// <summary>
        /// 通常攻撃が禁止されているか
        /// </summary>                      
        public bool IsBanOnNearAttack
        {
            get { return BanNearAttack != 0; }
        }

        /// <summary>
        /// 遠隔攻撃が禁止されているか
        /// </summary>                      
        public bool IsBanOnFarAttack
        {
            get { return BanFarAttack != 0; }
        }

        /// <summary>
        /// 援助が禁止されているか
        /// </summary>                      
        public bool IsBanOnReinforcement
        {
            get { return BanReinforcement != 0; }
        }

        /// <summary>
        /// 操作が禁止されているか
        /// </summary>                      
        public bool IsBanOnOperation
        {
            // Like the other bans, this reads one field and ignores handicapFlag, so a ban can
            // read true while IsHandicap is false.
            get { return BanOperation != 0; }
        }
    }

    [System.Serializable]
    public class ContinueCostList
    {
        public int one;

        public int all;
    }

    [System.Serializable]
    public class CoopInitialPosition
    {
        public float posX;
        public float posZ;
        public float rotateY;
        public int slotIndex;
        /// <summary>
        /// Projects the position onto the ground plane with y fixed at 0, and rotateY and slotIndex
        /// are not part of it; posX 2.5 and posZ -1 give (2.5, 0, -1).
        /// </summary>
        public Vector3 StartPosition { get { return new Vector3(posX, 0.0f, posZ); } }
    }
    [System.Serializable]
    public class RetryInfo
    {
        /// <summary>
        /// Raw int behind Enable, where any non-zero value, not only 1, counts as on.
        /// </summary>
        public int enable;
        /// <summary>
        /// 0:出さない 1:出す
        /// </summary>
        public bool Enable { get { return enable != 0; } }
        public int blankTime;
    }

    /// <summary>
    /// Plain request fields; retry is a bool while acceptLostBoost and bBoostType are ints.
    /// </summary>
    public class RequestSendForm
    {
        ///<summary>
        /// クエストトークン
        ///</summary>
        public string qt;
        ///<summary>
        /// クエスト id
        ///</summary>
        public int qid;
        ///<summary>
        /// 条件付け id
        ///</summary>
        public int did;
        ///<summary>
        /// 報酬設定 id
        ///</summary>
        public int fid;
        ///<summary>
        /// 報酬カード設定id
        ///</summary>
        public int fcid;
        ///<summary>
        /// 報酬武器設定id
        ///</summary>
        public int fwid;
        ///<summary>
        /// 難易度
        ///</summary>
        public int hard;
        ///<summary>
        /// リトライしているか
        ///</summary>
        public bool retry;
        ///<summary>
        /// 貢献ポイントが減算されてもOKか
        ///</summary>
        public int acceptLostBoost;
        ///<summary>
        /// サポーター指定無し時にブースト使用するのか
        ///</summary>
        public int bBoostType;
    }

    /// <summary>
    /// gameType is a property over gt, so setting either one changes the same stored value.
    /// </summary>
    public class RequestCoop
    {
        public string id;      // Slot ID
        public string questToken;  // クエスト取得時のハッシュコード
        public int gt;      // 1=FreeBattle
        public int gameType { get { return gt; } set { gt = value; } }
        /// <summary>
        /// Static, so one shared path serves every RequestCoop.
        /// </summary>
        public static string path = "ajax/coop/coopgenerate";
    }

    /// <summary>
    /// comparer and checkValue are stored as given; nothing in this class applies the comparison.
    /// </summary>
    [System.Serializable]
    public class SubMission
    {
        ///<summary>
        /// 条件ID ( プログラムで定義 )
        ///</summary>
        public int id;
        ///<summary>
        /// カテゴリ ( プログラムで定義 )
        ///</summary>
        public int category;
        ///<summary>
        /// リスナーを付けるオブジェクト名
        ///</summary>
        public string listenerObjectName;
        ///<summary>
        /// 比較数値
        ///</summary>
        public int checkValue;
        ///<summary>
        /// 比較子
        ///</summary>
        public string comparer;
        ///<summary>
        /// クリア状態 0:未クリア 1:クリア
        ///</summary>
        public int clearFlag;
    }

    /// <summary>
    /// The three Drop methods scan stageEnemies, stageTreasures and stageObjects in that order,
    /// build a new list on each call and keep duplicates.
    /// </summary>
    [System.Serializable]
    public class Stage
    {
        /// <summary>
        /// Enemy.appear: group enemies appear together by a flag (Refer.AppearCondition.FlagSwitch).
        /// </summary>
        public enum Enemy_appear
        {
            none = 0,
            /// <summary>
            /// Takes the value 1, following none at 0.
            /// </summary>
            group,
        }

        ///<summary>
        /// ステージID(プログラムで決める0から順番に)
        ///</summary>
        public int stageId;
        public int mapId;
        public string ev;
        public string evArg;
        public string sTalk;
        public string eTalk;
        ///<summary>
        /// ルートID サーバここでは使用しない
        ///</summary>
        public int routeId;
        public int atkId;
        public int hideMapFlag;
        public string sCaption;
        public int cameraFixFlg;
        public bool IsHideMapStage
        {
            get
            {
                // Only hideMapFlag 1 counts, so 0, 2 or any other value reads as not hidden.
                return (hideMapFlag == 1 ? true : false);
            }
        }

        /// <summary>
        /// Separate from stageEnemies; nothing in Stage links entries of the two lists.
        /// </summary>
        public List<EnemyParam> stageEnemyParams = new List<EnemyParam>();
        ///<summary>
        /// ステージにいる敵リスト
        ///</summary>
        public List<Enemy> stageEnemies = new List<Enemy>();
        ///<summary>
        /// ワープ
        ///</summary>
        public List<Warp> stageWarps = new List<Warp>();
        ///<summary>
        /// 宝箱
        ///</summary>
        public List<TreasureBox> stageTreasures = new List<TreasureBox>();
        ///<summary>
        /// ステージオブジェクト ( 破壊オブジェクト、会話オブジェクト等 )
        ///</summary>
        public List<PlacementObject> stageObjects = new List<PlacementObject>();
        ///<summary>
        /// ドア
        ///</summary>
        public List<Door> stageDoors = new List<Door>();

        ///<summary>
        /// 強制敗北フラグ(0:通常、1:ターゲット死亡時に敗北)
        ///</summary>
        public int failedTargetDeath = 1;

        /// <summary>
        /// Collects weapon drop ids from enemies, then treasures, then placement objects, skipping
        /// entries whose weaponId is 0. Duplicates are kept, so two enemies with weaponId 7 add 7
        /// twice.
        /// </summary>
        public System.Collections.Generic.List<int> DropWeaponIds()
        {
            var list = new System.Collections.Generic.List<int>();

            foreach (var enemy in stageEnemies)
            {
                if (enemy.weaponId == 0) continue;

                list.Add(enemy.weaponId);
            }

            foreach (var box in stageTreasures)
            {
                if (box.weaponId == 0) continue;

                list.Add(box.weaponId);
            }

            foreach (var pc in stageObjects)
            {
                if (pc.weaponId == 0) continue;

                list.Add(pc.weaponId);
            }

            return list;
        }

        /// <summary>
        /// Same order as DropWeaponIds, but FindAll keeps only positive itemIds; a stage with no
        /// entries gives an empty list.
        /// </summary>
        public System.Collections.Generic.List<int> DropItemIds()
        {
            var list = new System.Collections.Generic.List<int>();

            foreach (var enemy in stageEnemies.FindAll((i) => i.itemId > 0))
            {
                list.Add(enemy.itemId);
            }

            foreach (var box in stageTreasures.FindAll((i) => i.itemId > 0))
            {
                list.Add(box.itemId);
            }

            foreach (var pc in stageObjects.FindAll((i) => i.itemId > 0))
            {
                list.Add(pc.itemId);
            }

            return list;
        }

        /// <summary>
        /// Ornament counterpart of DropItemIds that keeps positive ornamentIds in enemy, treasure,
        /// object order.
        /// </summary>
        public System.Collections.Generic.List<int> DropOrnamentIds()
        {
            var list = new System.Collections.Generic.List<int>();

            foreach (var enemy in stageEnemies.FindAll((o) => o.ornamentId > 0))
            {
                list.Add(enemy.ornamentId);
            }

            foreach (var box in stageTreasures.FindAll((o) => o.ornamentId > 0))
            {
                list.Add(box.ornamentId);
            }

            foreach (var pc in stageObjects.FindAll((o) => o.ornamentId > 0))
            {
                list.Add(pc.ornamentId);
            }

            return list;
        }

        public bool IsCameraFix
        {
            // True only for cameraFixFlg 1; any other value leaves the camera unfixed.
            get { return cameraFixFlg == 1; }
        }

        /// <summary>
        /// Most stats are XorInt values, and maxHp is the only one given an explicit initial value.
        /// </summary>
        public class EnemyParam
        {
            public XorInt smonId;
            public XorInt monsterId;
            /// <summary>
            /// 1:外道
            /// </summary>
            public XorInt strongFlag;
            ///<summary>
            /// HP
            ///</summary>
            public XorInt hp;
            public XorInt maxHp = 0;
            ///<summary>
            /// ATK
            ///</summary>
            public XorInt atk;
            /// <summary>
            /// Def
            /// </summary>                      
            public XorInt def;
            /// <summary>
            /// 命中
            /// </summary>                      
            public XorInt hit;
            /// <summary>
            /// AGI
            /// </summary>                      
            public XorInt agi;
            /// <summary>
            /// EXP
            /// </summary>                      
            public XorInt exp;
            /// <summary>
            /// Gold（コイン）
            /// </summary>                      
            public XorInt gold;
            /// <summary>
            /// Aether
            /// </summary>                      
            public XorInt aether;
            /// <summary>
            /// AI
            /// </summary>                      
            public XorInt ai;

            /// <summary>
            /// 射程
            /// </summary>                      
            public float range;
            /// <summary>
            /// 大きさ
            /// </summary>                      
            public float scale;
            /// <summary>
            /// モーションスピード
            /// </summary>                      
            public float motionSpeed;
            public int hpBarNum;

            ///<summary>
            /// Level
            ///</summary>
            public XorInt level;

            ///<summary>
            /// 持つ武器ID
            ///</summary>
            public XorInt weaponId;

            public XorInt scoreKey1;
            public XorInt scoreVal1;
            public XorInt sv12;

            /// <summary>
            /// Read-only alias for sv12 with no setter, so writes must go to sv12 directly.
            /// </summary>
            public XorInt scoreVal1_2
            {
                get { return sv12; }
            }

            public bool IsHuman
            {
                get
                {
                    // Takes the eighth digit from the right of monsterId. For 30001234, dividing
                    // by 10000000 gives 3 and 3 % 10 is 3, so the result is true. For 130001234,
                    // 13 % 10 is 3, also true. For 20001234 the digit is 2, so the result is
                    // false.
                    return (int)monsterId / 10000000 % 10 == 3;
                }
            }
        }

        /// <summary>
        /// IsBoss and IsUsing treat any non-zero boss or usingType as set.
        /// </summary>
        [System.Serializable]
        public class Enemy
        {
            /// <summary>
            /// モンスターParam.IDが来る
            /// </summary>
            public int id;
            ///<summary>
            /// 1からステージ内で一意な数値
            ///</summary>
            public int spawnId;
            ///<summary>
            /// モンスター出現グループ track対応
            ///</summary>
            public int group;
            ///<summary>
            /// SmonTable参照ID
            ///</summary>
            public int smonId;
            ///<summary>
            /// モンスタードロップテーブルParam.ID
            ///</summary>
            public int dropId;
            ///<summary>
            /// モンスタードロップ個数
            ///</summary>
            public int dropNum;
            ///<summary>
            /// カードドロップテーブルParam.ID
            ///</summary>
            public int cardId;
            ///<summary>
            /// カードドロップ枚数
            ///</summary>
            public int cardNum;
            ///<summary>
            /// 武器ドロップテーブルParam.ID
            ///</summary>
            public int weaponId;
            ///<summary>
            /// 設備ドロップテーブルParam.ID
            ///</summary>
            public int ornamentId;
            ///<summary>
            /// アイテムドロップテーブルParam.ID
            ///</summary>
            public int itemId;
            ///<summary>
            /// 出現形態：一斉フラグ
            ///</summary>
            public int appear;
            ///<summary>
            /// 出現形態：参考値１
            ///</summary>
            public int val1;
            ///<summary>
            /// 出現形態：参考値２
            ///</summary>
            public int val2;
            ///<summary>
            /// 表示条件
            ///</summary>
            public int stageParam;
            ///<summary>
            /// 表示条件追加
            ///</summary>
            public int excludeType;
            ///<summary>
            /// クラスターid
            ///</summary>
            public int clusterId;
            ///<summary>
            /// ボスフラグ                           
            ///</summary>
            public int boss;
            ///<summary>
            /// 使用時種別フラグ
            ///</summary>
            public int usingType;
            ///<summary>
            /// オーナー設定
            ///</summary>
            public int ownerStageObjectId;
            /// <summary>
            /// 生存時間(秒)
            /// </summary>
            public float lifeTime;
            public bool IsBoss()
            {
                return (boss != 0);
            }
            public bool IsUsing()
            {
                return (usingType != 0);
            }
        }

        [System.Serializable]
        public class Warp
        {
            public int id;
            public int mapId;
            ///<summary>
            /// 1からステージ内で一意な数値
            ///</summary>
            public int spawnId;
            public int warpStageId;
            public int moveId;
        }

        [System.Serializable]
        public class TreasureBox
        {
            ///<summary>
            /// 宝箱Param.ID
            ///</summary>
            public int id;
            public int mapId;
            ///<summary>
            /// 1からステージ内で一意な数値
            ///</summary>
            public int spawnId;
            ///<summary>
            /// モンスタードロップテーブルParam.ID
            ///</summary>
            public int dropId;
            ///<summary>
            /// モンスタードロップ個数
            ///</summary>
            public int dropNum;
            ///<summary>
            /// カードドロップテーブルParam.ID
            ///</summary>
            public int cardId;
            ///<summary>
            /// 武器ドロップテーブルParam.ID
            ///</summary>
            public int weaponId;
            ///<summary>
            /// ステージ設備ドロップテーブルParam.ID
            ///</summary>
            public int ornamentId;
            ///<summary>
            /// アイテムドロップテーブルParam.ID
            ///</summary>
            public int itemId;
            ///<summary>
            /// レアリティ
            ///</summary>
            public int rarity;
            ///<summary>
            /// 使用していません
            ///</summary>
            public int scoreKey1;
            ///<summary>
            /// 使用していません
            ///</summary>
            public int scoreVal1;
        }

        /// <summary>
        /// Several values sit in short-named fields read through properties: dv1 through
        /// dropValue1, sv12 through scoreVal1_2 and te through talkEventName.
        /// </summary>
        [System.Serializable]
        public class PlacementObject
        {
            /// <summary>
            /// StagePlacementObjectParam.ID
            /// </summary>
            public int id;
            ///<summary>
            /// 1からステージ内で一意な数値
            ///</summary>
            public int spawnId;

            ///<summary>
            /// ステージ設備名
            ///</summary>
            public string name;
            ///<summary>
            /// HP
            ///</summary>
            public int hp;

            ///<summary>
            /// 攻撃力
            ///</summary>
            public int atk;

            /// <summary>
            /// ディフェンス
            /// </summary>
            public int def;

            /// <summary>
            /// ドロップ設定タイプ
            /// </summary>
            public int di;



            /// <summary>
            /// Read-only view of dv1, which is a field separate from dropId even though both carry
            /// the same summary.
            /// </summary>
            public int dropValue1
            {
                get { return dv1; }
            }

            /// <summary>
            /// dropId値
            /// </summary>
            public int dropId;

            /// <summary>
            /// dropId値
            /// </summary>
            public int dv1;

            /// <summary>
            /// ドロップ個数
            /// </summary>
            public int dropNum;

            /// <summary>
            /// カードドロップテーブルParam.ID
            /// </summary>
            public int cardId;
            /// <summary>
            /// カードドロップ枚数
            /// </summary>
            public int cardNum;
            /// <summary>
            /// 武器ドロップテーブルParam.ID
            /// </summary>
            public int weaponId;
            /// <summary>
            /// ステージ設備ドロップテーブルParam.ID
            /// </summary>
            public int ornamentId;
            /// <summary>
            /// アイテムドロップテーブルParam.ID
            /// </summary>
            public int itemId;

            /// <summary>
            /// ターゲットフラグ 0:ターゲットではない 1:ターゲット設定
            /// </summary>
            public int target;

            /// <summary>
            /// スコアキー１
            /// </summary>
            public int scoreKey1;
            /// <summary>
            /// スコアバリュー１
            /// </summary>
            public int scoreVal1;
            /// <summary>
            /// スコアバリュー１
            /// </summary>
            public int sv12;

            public int scoreVal1_2
            {
                get { return this.sv12; }
            }

            public int atkId;
            public int lv;
            public string te;
            /// <summary>
            /// Read-only view of te with no setter.
            /// </summary>
            public string talkEventName
            {
                get { return te; }
            }
        }

        [System.Serializable]
        public class Door
        {
            /// <summary>
            /// open0/close0: what opens or closes the door (values 6 and up are Door's own judges).
            /// </summary>
            public enum Type
            {
                /// <summary>
                /// Values run 0 to 5 in declaration order, from NONE at 0 through PASS_EVENT at 5.
                /// </summary>
                NONE = 0,
                BATTLE_ENEMY,
                SWITCH_HONLY,
                SECOND,
                SWITCH_NOT_H,
                PASS_EVENT,
            }

            ///<summary>
            /// 1からステージ内で一意な数値
            ///</summary>
            public int spawnId;
            ///<summary>
            /// ステージ設備名
            ///</summary>
            public string name;
            ///<summary>
            /// アクションオブジェクトの開始状態。 0 =>閉じている
            ///</summary>
            public int open0;
            ///<summary>
            /// アクションオブジェクトの開始状態の値1
            ///</summary>
            public int open0_val1;
            ///<summary>
            /// アクションオブジェクトの開始状態の値2
            ///</summary>
            public int open0_val2;
            ///<summary>
            /// アクションオブジェクトの終了状態。 0 =>閉じている
            ///</summary>
            public int close0;
            ///<summary>
            /// アクションオブジェクトの終了状態の値1
            ///</summary>
            public int close0_val1;
            ///<summary>
            /// アクションオブジェクトの終了状態の値2
            ///</summary>
            public int close0_val2;
        }
    }

    /// <summary>
    /// darkBlock and lightBlock read bb and wb, so the dark and light resistances are stored under
    /// those two short names.
    /// </summary>
    [System.Serializable]
    public class Monster
    {
        ///<summary>
        /// id
        ///</summary>
        public int id;
        ///<summary>
        /// モンスター名
        ///</summary>
        public string name;
        ///<summary>
        /// 火属性耐性
        ///</summary>
        public int fireBlock;
        ///<summary>
        /// 水属性耐性
        ///</summary>
        public int waterBlock;
        ///<summary>
        /// 雷属性耐性
        ///</summary>
        public int thunderBlock;

        public int darkBlock { get { return bb; } }
        public int lightBlock { get { return wb; } }
        /// <summary>
        /// 闇属性耐性
        /// </summary>
        public int bb;
        /// <summary>
        /// 光属性耐性
        /// </summary>
        public int wb;

        /// <summary>
        /// 斬耐性
        /// </summary>
        public int slashBlock;
        /// <summary>
        /// 打撃属性耐性
        /// </summary>
        public int beatBlock;
        /// <summary>
        /// 突き属性耐性
        /// </summary>
        public int stabBlock;
        /// <summary>
        /// 魔法属性耐性
        /// </summary>
        public int magicBlock;
        /// <summary>
        /// 射程、攻撃範囲(監視デバッグ用、移動デバッグ用)
        /// </summary>
        public float range;
        /// <summary>
        /// 攻撃角度(監視デバッグ用)
        /// </summary>
        public float angle;
        /// <summary>
        /// 移動速度(監視デバッグ用)
        /// </summary>
        public float speed;
        /// <summary>
        /// ノックバック利得
        /// </summary>
        public int knockBack1;
        /// <summary>
        /// ノックバック回復率
        /// </summary>
        public int knockBack2;
        /// <summary>
        /// ノックバック効果量
        /// </summary>
        public int knockBack3;
        /// <summary>
        /// 怯み値
        /// </summary>
        public int faint;
        /// <summary>
        /// 炎状態耐性
        /// </summary>
        public int flame;
        /// <summary>
        /// 鈍足状態
        /// </summary>                      
        public int slow;
        /// <summary>
        /// 痺れ状態
        /// </summary>                      
        public int shock;
        /// <summary>
        /// 毒状態
        /// </summary>                      
        public int poison;
        /// <summary>
        /// 暗闇状態(デバッファ置場)
        /// </summary>                      
        public int dark;
        /// <summary>
        /// 凍結状態
        /// </summary>                      
        public int freeze;
        /// <summary>
        /// 眠り状態(それ以外はふん縛る時間、0の場合は動きを封印しない)
        /// </summary>                      
        public int sleep;
        /// <summary>
        /// モデル番号
        /// </summary>
        public int modelId;
        /// <summary>
        /// モンスターモデル高さ
        /// </summary>
        public float height;

        /// <summary>
        /// 0:Normal
        /// 1:すりガラス
        /// 2:レンズゆがみ
        /// </summary>
        public int shaderType;

        public int skillId1;
        public int skillId2;
        public int skillId3;
        public int skillId4;
        public int skillId5;
        public int skillId6;
        public int skillId7;
        public int skillId8;
        public int skillId9;
        public int skillId10;
        public int skillId11;
        public int skillId12;
        /// <summary>
        /// Starts at 100, unlike the other ints, which start at 0.
        /// </summary>
        public int skillBlock = 100;
        public int race;
        public int race2;
        public int race3;
    }

    public class ActionSkill
    {
        public int skillId;
        public string name;
        public int sp;
        public float range;
        public int cancel;
        public int recast;
        public int hitFlg;     // 記録専用
        public int atkId1;
        public int atkId2;
        public int atkId3;
        public int atkId4;
        public int atkId5;
        public int ta;
        public int tal;
        public bool Touchable
        {
            // Only ta equal to 1 makes the skill touchable; any other value, including 2, does
            // not.
            get { return this.ta == 1; }
        }

        public int TouchActionLength
        {
            // Plain read of tal, which GetTouchEffectIds uses as the number of tap steps to load
            // for each attack.
            get { return this.tal; }
        }

        public int superArmor;

        public int invincible;

        public int category;

        public int attribute;

        /// <summary>
        /// Returns null, not an empty list, when the skill isn't touchable, so callers must check
        /// for it. Otherwise it loads every tap action of every listed attack and concatenates
        /// their effect ids, keeping duplicates.
        /// </summary>
        public List<int> GetTouchEffectIds()
        {
            if (!this.Touchable)
            {
                return null;
            }
            // Collects atkId1 to atkId5 in order and skips zeros, so atkId1 10, atkId2 0 and
            // atkId3 12 give [10, 12].
            var AtkIds = new List<int>();
            if (this.atkId1 != 0)
            {
                AtkIds.Add(this.atkId1);
            }
            if (this.atkId2 != 0)
            {
                AtkIds.Add(this.atkId2);
            }
            if (this.atkId3 != 0)
            {
                AtkIds.Add(this.atkId3);
            }
            if (this.atkId4 != 0)
            {
                AtkIds.Add(this.atkId4);
            }
            if (this.atkId5 != 0)
            {
                AtkIds.Add(this.atkId5);
            }
            var ids = new List<int>();
            foreach (var atkId in AtkIds)
            {
                // Looks the attack up in AttackTable.Datas using the id taken straight from the
                // skill fields.
                var actTable = AttackTable.Datas[atkId];
                // Runs TouchActionLength times, so tal 3 loads tap steps 0, 1 and 2, while tal 0
                // or less loads nothing and leaves the result empty.
                for (var i = 0; i < TouchActionLength; i++)
                {
                    var actId = CharacterStateAction.GetTapActId(actTable, i);
                    // The cast uses as, so a loaded action that isn't an ActionObjectTable is
                    // skipped the same way as a null one.
                    var act = Singleton<CharacterManager>.I.LoadAction(actId) as ActionObjectTable;
                    if (act != null)
                    {
                        ids.AddRange(act.GetEffectIds());
                    }
                }
            }
            return ids;
        }
    }

    public class Attack
    {
        public int atkId;
        public string name;
        public string actId;
        public List<HitInfo> hits = new List<HitInfo>();

        /// <summary>
        /// Builds the effect id list for one attack. It first adds the effects of the action named
        /// by actId, then goes through the hits in list order, adding each hit's own effect id and
        /// any extra ids its effect type implies. Ids aren't deduplicated, and summon hits also
        /// register monster data with CharacterManager.
        /// </summary>
        public List<int> GetEffectIds()
        {
            var ids = new List<int>();
            // A null or empty actId skips the action lookup but still scans every hit.
            if (string.IsNullOrEmpty(actId) == false)
            {
                // 攻撃アクションに含まれるエフェクト
                var act = Singleton<CharacterManager>.I.LoadAction(actId) as ActionObjectTable;
                if (act != null)
                {
                    ids.AddRange(act.GetEffectIds());
                }
            }

            foreach (var hit in hits)
            {
                var effectId = hit.GetEffectId();
                // GetEffectId returns -1 when nothing applies, so only positive ids are added.
                if (effectId > 0)
                {
                    ids.Add(effectId);
                }
                
                // 射出物
                if (hit.effect == (int)AttackTable.EffectType.ServantShootProjectileUses)
                {
                    // EffectId
                    if (hit.num0 > 0)
                    {
                        // Adds a run of three ids centred on num0, so num0 500 adds 499, 500 and
                        // 501.
                        ids.Add(hit.num0 - 1);
                        ids.Add(hit.num0);
                        ids.Add(hit.num0 + 1);
                    }

                    // Burret
                    var weaponID = hit.num1;
                    // num1 is matched against burretId in GlobalDataManager.projectileWeapons;
                    // Find returns null when nothing matches, and then no bullet effects are
                    // added.
                    var weapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find((o) => o.burretId == weaponID);
                    if (weapon != null)
                    {
                        ids.AddRange(weapon.GetEffectIds());
                    }
                }
                else if (hit.effect == (int)AttackTable.EffectType.ServantLineAttack)
                {
                    if (hit.num0 > 0)
                    {
                        // Line attacks add num0 and num0 + 1, so num0 700 adds 700 and 701.
                        ids.Add(hit.num0);
                        ids.Add(hit.num0 + 1);
                    }
                }
                //デコイ降臨
                else if (hit.effect == (int)AttackTable.EffectType.ServantDecoyCharacter ||
                        hit.effect == (int)AttackTable.EffectType.ServantOutsideDecoyCharacter ||
                        hit.effect == (int)AttackTable.EffectType.ServantTrapDecoyCharacter ||
                        hit.effect == (int)AttackTable.EffectType.ServantOutsideTrapDecoyCharacter ||
                        hit.effect == (int)AttackTable.EffectType.ServantDecoyCharacterTarget ||
                        hit.effect == (int)AttackTable.EffectType.ServantOutsideDecoyCharacterTarget
                    )
                {
                    // Every decoy variant adds the same four fixed ids, 2878 through 2881,
                    // whatever the hit's num fields hold.
                    for (int i = 1; i <= 4; i++)
                    {
                        ids.Add(2877 + i);
                    }
                }
                else if (hit.effect == (int)AttackTable.EffectType.ServantMultiAreaAttack)
                {
                    // 着弾エフェクト
                    if (hit.num0 > 0 && hit.num2 > 0)
                    {
                        // Needs both num0 and num2 to be positive, and num2 defaults to -1, so a
                        // hit without it adds nothing here. num0 300 and num2 450 add 300, 301,
                        // 302 and 450.
                        ids.Add(hit.num0);
                        ids.Add(hit.num0 + 1);
                        ids.Add(hit.num0 + 2);
                        ids.Add(hit.num2);
                    }
                }
                else if (hit.effect == (int)AttackTable.EffectType.ServantRollingShootProjectile)
                {
                    // 攻撃ヒットエフェクト
                    if (hit.num0 > 0)
                    {
                        ids.Add(hit.num0);
                        ids.Add(hit.num0 + 1);
                    }

                    // Burret
                    var weaponID = hit.val;
                    // Unlike the shoot and nailing cases, the bullet id here comes from val, not
                    // num1.
                    var weapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find((o) => o.burretId == weaponID);
                    if (weapon != null)
                    {
                        ids.AddRange(weapon.GetEffectIds());
                    }
                }
                else if (hit.effect == (int)AttackTable.EffectType.ServantRotateShootProjectile)
                {
                    if (hit.num0 > 0)
                    {
                        ids.Add(hit.num0);
                        // Adds num0 and then four fixed ids, 3671 through 3674, but only when num0
                        // is positive.
                        ids.Add(3671);
                        ids.Add(3672);
                        ids.Add(3673);
                        ids.Add(3674);
                    }
                }
                else if (hit.effect == (int)AttackTable.EffectType.ServantCoverShootArea)
                {
                    // orderId 0 marks a hit whose num0 is an effect id, while any other orderId
                    // treats num0 and num1 as two bullet ids to look up.
                    if (hit.orderId == 0)
                    {
                        // エフェクト
                        if (hit.num0 > 0)
                        {
                            ids.Add(hit.num0);
                            ids.Add(hit.num0 + 1);
                        }
                    }
                    else
                    {
                        // Burret1
                        var weaponID1 = hit.num0;
                        if (weaponID1 > 0)
                        {
                            // Each bullet id is looked up only when positive, and the two lookups
                            // are independent, so one can match while the other doesn't.
                            var weapon1 = Singleton<GlobalDataManager>.I.projectileWeapons.Find((o) => o.burretId == weaponID1);
                            if (weapon1 != null)
                            {
                                ids.AddRange(weapon1.GetEffectIds());
                            }
                        }

                        // Burret2
                        var weaponID2 = hit.num1;
                        if (weaponID2 > 0)
                        {
                            var weapon2 = Singleton<GlobalDataManager>.I.projectileWeapons.Find((o) => o.burretId == weaponID2);
                            if (weapon2 != null)
                            {
                                ids.AddRange(weapon2.GetEffectIds());
                            }
                        }
                    }
                }
                else if (hit.effect == (int)AttackTable.EffectType.ServantNailingShootProjectile)
                {
                    if (hit.num0 > 0)
                    {
                        ids.Add(hit.num0);
                        ids.Add(hit.num0 + 1);
                    }

                    // Burret
                    var weaponID = hit.num1;
                    // Same bullet lookup by num1 as in the shoot case, after adding num0 and num0
                    // + 1.
                    var weapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find((o) => o.burretId == weaponID);
                    if (weapon != null)
                    {
                        ids.AddRange(weapon.GetEffectIds());
                    }
                }
                else if (hit.effect == (int)AttackTable.EffectType.ServantMultiAreaAttackPattern2)
                {
                    // num1 is the count of hits that follow this one, and each is found by orderId
                    // baseOrderId + i; orderId 10 with num1 3 looks up orderIds 11, 12 and 13.
                    var hitNum = hit.num1;
                    var baseOrderId = hit.orderId;
                    for (var i = 1; i <= hitNum; i ++)
                    {
                        var hitInfo = hits.Find((otherHit) => otherHit.orderId == baseOrderId + i);
                        // A missing follower, or one with num0 of 0 or less, is skipped, and every
                        // other follower adds num0, num0 + 1 and num0 + 2.
                        if (hitInfo != null &&
                            hitInfo.num0 > 0)
                        {
                            // 着弾エフェクト
                            ids.Add(hitInfo.num0);
                            ids.Add(hitInfo.num0 + 1);
                            ids.Add(hitInfo.num0 + 2);
                        }
                    }
                }
                else if(hit.effect == (int)AttackTable.EffectType.ServantSummonsMonster)
                {
                    // Adds no ids here and instead builds an enemy carrying num0 as monsterId and
                    // passes it to CharacterManager.SetSummonsMonsterData. Because this runs
                    // inside GetEffectIds, the registration happens again on every call.
                    var enemy = new InGameManager.Enemy();
                    enemy.param.monsterId = hit.num0;
                    Singleton<CharacterManager>.I.SetSummonsMonsterData(enemy);
                }
            }

            return ids;
        }

        public class HitInfo
        {
            public int orderId;
            public int knockBack;
            public int knockBackSpeed;
            public int faint;
            public int stat;
            public int statGain;
            public int statVal1;
            public int statVal2;
            public int val;
            public int num0;
            public int num1;
            /// <summary>
            /// Starts at -1, so GetEffectId cases that read num2 stay off until it is set to a
            /// positive value.
            /// </summary>
            public int num2 = -1;
            public int targetType;
            public int target;
            public int effect;
            public int type;
            public string placementObjectId;
            public int elem;
            public int elemAtk;
            public int attribute;
            public int isLongRange;

            /// <summary>
            /// Picks one effect id by effect code. The ServantEffectEv, 83 and 102 cases read num0,
            /// the summon case reads val, and the other listed codes read num2. The first matching
            /// case wins, and -1 means none applies; effect 46 with num2 1200 returns 1200, but
            /// with num2 -1 it returns -1.
            /// </summary>
            public int GetEffectId()
            {
                if (effect == (int)AttackTable.EffectType.ServantEffectEv && num0 > 0)
                {
                    return num0;
                }
                else if (effect == 46 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 53 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 60 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 77 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 81 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 82 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 83 && num0 > 0)
                {
                    return num0;
                }
                else if (effect == 98 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 84 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 100 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 102 && num0 > 0)
                {
                    return num0;
                }
                else if (effect == 101 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == 47 && num2 > 0)
                {
                    return num2;
                }
                else if (effect == (int)AttackTable.EffectType.ServantSummonsMonster && val > 0)
                {
                    return val;
                }
                return -1;
            }
        }
    }

    /// <summary>
    /// Plain status entry holding a float time and three float values; no logic reads them here.
    /// </summary>
    public class Status
    {
        public int id;
        public int effectId;
        public int type;
        public float time;
        public float val1;
        public float val2;
        public float val3;
    }

    /// <summary>
    /// Pairs a userId with that user's continue token string.
    /// </summary>
    public class UserContinueToken
    {
        public int userId;
        public string continueToken;
    }
}

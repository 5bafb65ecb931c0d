/*
 * Plays a scripted conversation scene from a comma-separated text file. Open loads
 * "Event/<name>.txt", ParseEventData turns each line into a nested Command_ object found by name
 * through reflection, LoadAsync preloads every asset path those commands report, and Next then
 * runs them in order. A command's Play returns true to move straight on, or false to wait until a
 * tween, a transition, a tap or an outside receiver calls Next again. Per-side settings such as
 * names, pending emotions, talk types and talk shakes live in the shared Controller, where later
 * TALK and WAIT commands read or clear them. Running past the last command calls Close, which
 * fires the completion callbacks and unloads the preloaded assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


//シーン会話出力用
public class UI_Talk : UIController
{
    //-----------------------------------------
    // Constant.

    #region [ Const ]

    public enum State
    {
        /// <summary>
        /// Init until Open runs InitExec, Exec while a script plays, Exit once Close has run; both
        /// Open and Close branch on whether the state is Exec.
        /// </summary>
        Init = 0,
        Exec,
        Exit,
    }

    /// <summary>
    /// Each value also indexes the Controller lists, which are sized by Max, so NONE and the
    /// combined values each own a slot. Commands that move textures treat LR as L plus R and ALL as
    /// all three. An unparsable target name becomes NONE, which matches none of those branches.
    /// </summary>
    public enum Target
    {
        L = 0,
        C,
        R,
        LR,
        ALL,
        NONE,
        FRONT,

        Max,
    }

    /// <summary>
    /// Chosen by Command_IMG from the image path and passed to the emotion items'
    /// SetPositionByCharaType.
    /// </summary>
    public enum TalkCharaType
    {
        NORMAL = 0,
        CATORA,
        MAX
    }

    /// <summary>
    /// Parsed by name from EMO lines; NONE is the result for unknown names and is what each pending
    /// slot is reset to after it is shown.
    /// </summary>
    public enum EmoType
    {
        NONE = 0,
        SURPRISE,
        ATTENTION,
        IMPACT,
        ANGRY,
        SAD,
        JOY,
        LOVE,
        SWEAT,
        QUESTION,
        MAX
    }

    /// <summary>
    /// For any value but NORMAL, the value's name is appended to "UI/Prefabs/UI_TalkListItem" to
    /// pick the prefab of a TALK line, so SHOUT loads "UI/Prefabs/UI_TalkListItemSHOUT".
    /// </summary>
    public enum TalkType
    {
        NORMAL = 0,
        MONOLOGUE,
        STRONG,
        SHOUT,
        WHISPER,
        MAX,
    }

    /// <summary>
    /// One shared tween name for every talk item's move, so starting a move by this name can first
    /// stop the one still running on that item.
    /// </summary>
    private const string m_TweenNameMoveDown = "MoveDownTalkItem";
    #endregion

    //-----------------------------------------
    // Editor.

    #region [ Editor ]
    [SerializeField]
    string m_EventFileName = "sample";
    [SerializeField]
    private float m_MessageSpeed = 30.0f;

    public float MessageSpeed { get { return m_MessageSpeed; } }

    #region [ TalkListItem 設定 ]
    // トーク時の上部スクロール速度
    [SerializeField] public iTween.EaseType EaseTypeTalkDown;
    /// <summary>
    /// Used with EaseTypeTalkDown by MoveDownTalkItems and the single-argument MoveDownAlignPos;
    /// TALK lines instead pass the ease settings of their own item.
    /// </summary>
    [SerializeField] public float EaseTimeTalkDown;
    #endregion

    #endregion

    //-----------------------------------------

    #region [ Editor ]
    
    [SerializeField]
	private UITexture m_TextureBG;
    /// <summary>
    /// InitExec makes it clear; FADE with IN_BACK or OUT_BACK animates its alpha, tinted with the
    /// fade color.
    /// </summary>
    [SerializeField]
    private UITexture m_TextureFadeBG;

	[SerializeField]
	private UITexture m_TextureWall;
	/// <summary>
	/// Spun endlessly by the RotateBy tween that InitExec starts.
	/// </summary>
	[SerializeField]
	private UITexture m_TextureWallItem;

	[SerializeField]
	private UITexture m_TextureL;
	[SerializeField]
	private UITexture m_TextureC;
	[SerializeField]
	private UITexture m_TextureR;

    /// <summary>
    /// Moved along x and switched on or off by IN and OUT, while the matching m_Texture gets the
    /// fading alpha.
    /// </summary>
    [SerializeField]
    private GameObject m_AdjustTextureL;
    [SerializeField]
    private GameObject m_AdjustTextureC;
    [SerializeField]
    private GameObject m_AdjustTextureR;

    /// <summary>
    /// Per-side emotion items; ApplyEmotion routes a target to them and Command_IMG repositions
    /// them by chara type.
    /// </summary>
    [SerializeField]
    private UI_TalkEmoItem m_EmoItemL;
    [SerializeField]
    private UI_TalkEmoItem m_EmoItemC;
    [SerializeField]
    private UI_TalkEmoItem m_EmoItemR;

    /// <summary>
    /// Per-side shakers driven by ApplyShakeChara; m_ShakeBG is set directly by SHAKEBG and reset
    /// by InitExec, Destroy and CloseWindow.
    /// </summary>
    [SerializeField]
    private UI_TalkShake m_ShakeCharaL;
    [SerializeField]
    private UI_TalkShake m_ShakeCharaC;
    [SerializeField]
    private UI_TalkShake m_ShakeCharaR;
    [SerializeField]
    private UI_TalkShake m_ShakeBG;

    /// <summary>
    /// OpenWindow empties its label when it is set, and DestoyTalkItems drops the reference.
    /// </summary>
    private UI_TalkListItem m_TalkHead;
    /// <summary>
    /// Every talk line created since Open, oldest first; the last entry is the line now being
    /// shown, and the align and mask methods rely on that order.
    /// </summary>
    private List<UI_TalkListItem> m_TalkListItems;
    [SerializeField]
    private UIPanel m_TalkList;


	/// <summary>
	/// Slide tuning for IN and OUT: a side rests m_TestCharaInX from the center when shown and
	/// starts or ends m_TestCharaOutX away, so the 250 and 200 defaults give a 50-unit slide over
	/// m_TestCharaTime seconds.
	/// </summary>
	public float m_TestCharaOutX = 250.0f;
	public float m_TestCharaInX = 200.0f;
	public float m_TestCharaTime = 0.5f;
	public iTween.EaseType m_TestCharaOutEase = iTween.EaseType.easeOutQuart;
	public iTween.EaseType m_TestCharaInEase = iTween.EaseType.easeOutQuart;

    #endregion

    //-----------------------------------------
    // Envent.
    public class Controller
    {
        //-------------------------------------
        // MemberVariable.
        public List<string> m_Name;
        /// <summary>
        /// Every list has one slot per Target value, indexed by casting the Target. EMO, TALKTYPE,
        /// SHAKETALK, NAME and ALWAYSFOCUS write slots that TALK, WAIT and Focus read later.
        /// </summary>
        public List<EmoType> m_EmotionEffects;
        public List<TalkType> m_TalkTypes;
        public List<UI_TalkShake.Mode> m_ShakeTalkEffects;
        /// <summary>
        /// Copied into each new talk item and then cleared by TALK; WAIT, VOICE, InitExec and
        /// Destroy also clear it.
        /// </summary>
        public bool m_DoesSupressNextTalkSE;
        public List<bool> m_ForceFocuses;

        //-------------------------------------
        // Method.

        public Controller()
        {
            Init();
        }

        /// <summary>
        /// Rebuilds every list with Target.Max (7) entries. EmoType.NONE, TalkType.NORMAL and false
        /// are the zero values, so new slots start there, and name slots start null, which TALK
        /// reads as an empty name.
        /// </summary>
        public void Init()
        {
            m_Name = new List<string>(new string[(int)Target.Max]);
            m_EmotionEffects = new List<EmoType>(new EmoType[(int)Target.Max]);
            m_EmotionEffects.ForEach(x => x = EmoType.NONE);
            m_TalkTypes = new List<TalkType>(new TalkType[(int)Target.Max]);
            m_TalkTypes.ForEach(x => x = TalkType.NORMAL);
            m_ShakeTalkEffects = new List<UI_TalkShake.Mode>(new UI_TalkShake.Mode[(int)Target.Max]);
            m_ShakeTalkEffects.ForEach(x => x = UI_TalkShake.Mode.NONE);
            m_ForceFocuses = new List<bool>(new bool[(int)Target.Max]);
            m_ForceFocuses.ForEach(x => x = false);
        }
    }

    /// <summary>
    /// A single instance for the whole UI; InitExec calls Init on it each time a script opens, so
    /// no per-side setting carries over from an earlier scene.
    /// </summary>
    public Controller m_Controller = new Controller();

    //-----------------------------------------
    // Command.

    public class CommandBase
    {
        //---------------------------------
        // Property.

        public UI_Talk owner { get; set; }
        /// <summary>
        /// Set only by EVENT; a script that holds one still runs even when some other lines failed
        /// to parse.
        /// </summary>
        protected bool bImportantCommand = false;
        public bool IsImportant { get { return bImportantCommand; } }
        /// <summary>
        /// Cleared by Setup when a sound or cutscene name does not parse; ParseEventData then
        /// leaves the command out of the list.
        /// </summary>
        protected bool bValidCommand = true;
        public bool IsValid { get { return bValidCommand; } }

        // Target名からTarget型に変換
        public static Target ParseTarget(string str)
        {
            // Enum.Parse is case-sensitive here, so "l" or "Left" fall back to NONE just as an
            // empty field does.
            if (string.IsNullOrEmpty(str)) { return Target.NONE; }

            Target ret = Target.NONE;
            try
            {
                ret = (Target)System.Enum.Parse(typeof(Target), str);
            }
            catch (System.Exception e)
            {
                // convert failed.
            }
            return ret;
        }

        /// <summary>
        /// Receives the whole split line, so args[0] is the command name and the fields start at
        /// args[1]. ParseEventData sets owner before calling this, and Setup runs at parse time,
        /// before any command plays.
        /// </summary>
        public virtual void Setup(List<string> args)
        {

        }

        /// <summary>
        /// Called for a tap while this command is current, and true makes OnButton advance with
        /// Next. Only TALK overrides it, so taps on any other command do nothing.
        /// </summary>
        public virtual bool OnPress()
        {
            return false;
        }

        /// <summary>
        /// True tells Next to continue at once. False means the command finishes later, and
        /// something else must call Next.
        /// </summary>
        public virtual bool Play()
        {
            return true;
        }

        /// <summary>
        /// Used by the skip button: true lets the skip loop pass this command and false stops the
        /// loop on it. The base does nothing, so commands that do not override it, such as TALK,
        /// EMO and SE, are passed over without running.
        /// </summary>
        public virtual bool Skip()
        {
            return true;
        }

        // Assetの順次読み込み用パスリストの取得.(nullならロード対象無し.)
        public virtual List<string> GetAssetPaths()
        {
            return null;
        }
    }

    // 常時Focus.
    public class Command_ALWAYSFOCUS : CommandBase
    {
        private Target m_Target;
        private bool m_Focus;

        /// <summary>
        /// Expects "ALWAYSFOCUS,&lt;target&gt;,ON|OFF", and anything but an exact "ON" turns the
        /// focus off. Focus reads the flag, and OUT clears it for every side.
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_Focus = (args[2] == "ON") ? true : false;
        }

        public override bool Play()
        {
            this.owner.m_Controller.m_ForceFocuses[(int)m_Target] = m_Focus;
            return true;
        }
    }

    // WAIT.

    public class Command_WAIT : CommandBase
    {
        private Target m_Target;
        private float m_Time;
        private string m_TweenName = "commandwait";

        /// <summary>
        /// Expects "WAIT,&lt;target&gt;,&lt;seconds&gt;". float.Parse throws on a bad number, which
        /// ends parsing at this line.
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_Time = float.Parse(args[2]);
        }

        /// <summary>
        /// Matches TALK's version: the pending emotion of C, R and L is shown and then reset, so an
        /// EMO lasts for one WAIT or TALK. Slots stored under LR or ALL are not read here.
        /// </summary>
        private void AttatchEmotion()
        {
            var AttachAndSetNone = new System.Action<Target>((tgt) =>
            {
                var emotion = this.owner.m_Controller.m_EmotionEffects[(int)tgt];
                // アタッチ時に、そのターンでの感情は終了する.
                this.owner.ApplyEmotion(tgt, emotion);
                this.owner.m_Controller.m_EmotionEffects[(int)tgt] = EmoType.NONE;
            });
            AttachAndSetNone(Target.C);
            AttachAndSetNone(Target.R);
            AttachAndSetNone(Target.L);
        }

        /// <summary>
        /// Focuses the target and shows pending emotions at once, then waits m_Time seconds through
        /// a dummy 1-to-0 tween whose completion calls Next. It returns false so that Next does not
        /// also run straight away.
        /// </summary>
        public override bool Play()
        {
            this.owner.m_Controller.m_DoesSupressNextTalkSE = false;
            this.owner.Focus(m_Target);
            AttatchEmotion();

            System.Action<float> onUpdate = (val) =>
            {
            };

            System.Action onComplete = () =>
            {
                this.owner.Next();
            };

            iTween.ValueTo(this.owner.gameObject, iTween.Hash(
                "name", m_TweenName,
                "time", m_Time,
                "from", 1,
                "to", 0,
                "onupdate", onUpdate, 
                "oncomplete", onComplete
            ));
            return false;
        }

        /// <summary>
        /// Stopping the tween by name keeps its oncomplete from firing, so the skip loop's own
        /// index step is the only advance.
        /// </summary>
        public override bool Skip()
        {
            iTween.StopByName(this.owner.gameObject, m_TweenName);
            return true;
        }
    }

    // フォーカス時の顔ハメ
    public class Command_EMO : CommandBase
    {
        private Target m_Target;
        private EmoType m_Emotion;

        /// <summary>
        /// Unknown names give NONE; the match is case-sensitive.
        /// </summary>
        public static EmoType ParseEmoType(string str)
        {
            EmoType ret = EmoType.NONE;
            try
            {
                ret = (EmoType)System.Enum.Parse(typeof(EmoType), str);
            }
            catch (System.Exception e)
            {
                // convert failed.
            }
            return ret;
        }

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_Emotion = ParseEmoType(args[2]);
        }

        /// <summary>
        /// Only stores the emotion. It appears when the next TALK or WAIT runs AttatchEmotion, and
        /// only for L, C or R targets.
        /// </summary>
        public override bool Play()
        {
            this.owner.m_Controller.m_EmotionEffects[(int)m_Target]= m_Emotion;
            return true;
        }
    }
    // セリフの演出効果 
    public class Command_TALKTYPE : CommandBase
    {
        private Target m_Target;
        private TalkType m_TalkType;

        public static TalkType ParseTalkType(string str)
        {
            TalkType ret = TalkType.NORMAL;
            try
            {
                ret = (TalkType)System.Enum.Parse(typeof(TalkType), str);
            }
            catch (System.Exception e)
            {
                // convert failed.
            }
            return ret;
        }

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_TalkType = ParseTalkType(args[2]);
        }

        /// <summary>
        /// Stored per side and reset to NORMAL by the next TALK for that side, so it styles one
        /// line only.
        /// </summary>
        public override bool Play()
        {
            this.owner.m_Controller.m_TalkTypes[(int)m_Target] = m_TalkType;
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }
    public class Command_BG3D : CommandBase
    {
        private string m_Path = string.Empty;

        /// <summary>
        /// Rewrites the "Location/Prefab/" folder to "Location/Prefabv2/", so
        /// "Location/Prefab/a.prefab" becomes "Location/Prefabv2/a.prefab". The rewrite happens
        /// before GetAssetPaths, so the preloaded key and the key Load looks up are the same.
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Path = args[1];
            const string Prefab = "Location/Prefab/";
            const string Prefabv2 = "Location/Prefabv2/";
            if (m_Path.Contains(Prefab))
            {
                m_Path = m_Path.Replace(Prefab, Prefabv2);
            }
        }

        /// <summary>
        /// An empty path, or an asset that is not preloaded or is not a GameObject, hides the
        /// background. Otherwise the prefab is instantiated and its camera output fills
        /// m_TextureBG. Always returns true, and Skip does the same work.
        /// </summary>
        public override bool Play()
        {
            System.Func<GameObject, bool> setupBackline = (locationObject) =>
            {
                this.owner.m_TextureBG.gameObject.SetActive((locationObject != null));
                if (locationObject != null)
                {
                    this.owner.InstantiateLocationObject(locationObject);
                }
                return true;
            };

            if (string.IsNullOrEmpty(m_Path))
            {
                return setupBackline(null);
            }
            var background = this.owner.Load(m_Path);
            return setupBackline(background as GameObject);
        }

        public override bool Skip()
        {
            return Play();
        }

        public override List<string> GetAssetPaths()
        {
            if (string.IsNullOrEmpty(m_Path)) { return null; }
            var ret = new List<string>();
            ret.Add(m_Path);
            return ret;
        }
    }
    public class Command_BG : CommandBase
    {
        private string m_Path = string.Empty;

        public override void Setup(List<string> args)
        {
            m_Path = args[1];
        }

        /// <summary>
        /// Same flow as BG3D, but the asset is used directly as a Texture2D; an asset that is
        /// absent or is not a texture hides the background.
        /// </summary>
        public override bool Play()
        {
            System.Func<Texture2D, bool> setupBackline = (tex) =>
            {
                this.owner.m_TextureBG.gameObject.SetActive((tex != null));
                if (tex != null)
                {
                    this.owner.m_TextureBG.mainTexture = tex;
                }
                return true;
            };

            if (string.IsNullOrEmpty(m_Path))
            {
                return setupBackline(null);
            }
            var background = this.owner.Load(m_Path);
            return setupBackline(background as Texture2D);
        }

        public override bool Skip()
        {
            return Play();
        }

        public override List<string> GetAssetPaths()
        {
            if (string.IsNullOrEmpty(m_Path)) { return null; }
            var paths = new List<string>();
            paths.Add(m_Path);
            return paths;
        }
    }

    public class Command_IMG : CommandBase
    {
        private Target m_Target;
        private string m_Path = string.Empty;

        /// <summary>
        /// Expects "IMG,&lt;target&gt;,&lt;card id or path&gt;".
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_Path = args[2];
        }

        /// <summary>
        /// Loads from the preloaded set, so a path absent there yields null and the side's texture
        /// is cleared. The regex marks paths of the form "Card/Talk/catora&lt;something&gt;.png" or
        /// "Card/Talk/skytanuki&lt;something&gt;.png" as CATORA, so the emotion item is placed for
        /// that type; every other path is NORMAL.
        /// </summary>
        public override bool Play()
        {
            string path = GetImgPath();
            var image = this.owner.Load(path);
            var type = TalkCharaType.NORMAL;

            // catora or skytanuki.
            Regex reg = new Regex(@"^Card\/Talk\/(catora|skytanuki)(.+)\.png$");
            if (reg.IsMatch(path)) { type = TalkCharaType.CATORA; }

            // L is set for L, ALL and LR; C only for C and ALL; R for R, ALL and LR. NONE and
            // FRONT change nothing.
            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_TextureL.mainTexture = image as Texture;
                this.owner.m_EmoItemL.SetPositionByCharaType(type);
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                this.owner.m_TextureC.mainTexture = image as Texture;
                this.owner.m_EmoItemC.SetPositionByCharaType(type);
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_TextureR.mainTexture = image as Texture;
                this.owner.m_EmoItemR.SetPositionByCharaType(type);
            }
            return true;
        }

        public override List<string> GetAssetPaths()
        {
            var ret = new List<string>();
            ret.Add(GetImgPath());
            return ret;
        }

        /// <summary>
        /// A purely numeric field such as "1001" is a card id and is turned into that card's bust
        /// image path; any other text is used as the path itself. Play and GetAssetPaths both call
        /// this, so they agree on the key.
        /// </summary>
        private string GetImgPath()
        {
            string path = string.Empty;

            int id = 0;
            if (int.TryParse(m_Path, out id))
            {
                path = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, id);
            }
            else
            {
                path = m_Path;
            }
            return path;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // 名前
    public class Command_NAME : CommandBase
    {
        private Target m_Target;
        private string m_Name = string.Empty;

        /// <summary>
        /// Trims the name and substitutes the player's name when the script is parsed, not when the
        /// line plays.
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_Name = args[2].Trim();
            m_Name = m_Name.Replace("<HERO_NAME>", GlobalDataManager.I.m_Player.info.GetSanitizedName());
        }

        /// <summary>
        /// A name stays with its side until another NAME replaces it; a TALK whose side has no name
        /// is shown as MONOLOGUE.
        /// </summary>
        public override bool Play()
        {
            this.owner.m_Controller.m_Name[(int)m_Target] = m_Name;
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // 開く
    public class Command_OPEN : CommandBase
    {
        /// <summary>
        /// OpenWindow only clears the head label's text; it neither shows nor hides the UI.
        /// </summary>
        public override bool Play()
        {
            this.owner.OpenWindow();
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // 閉じる
    public class Command_CLOSE : CommandBase
    {
        /// <summary>
        /// CloseWindow clears emotions and every shake, and the script keeps running; Close is
        /// reached only when the command list ends.
        /// </summary>
        public override bool Play()
        {
            this.owner.CloseWindow();
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // インアニメ
    public class Command_IN : CommandBase
    {
        private Target m_Target;

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
        }

        /// <summary>
        /// v runs from 0 to 1, and per is the slide distance. With the defaults, 250 − 200 = 50, so
        /// at v = 0 L sits at x −250, C at −50 and R at 250, and at v = 1 they reach −200, 0 and
        /// 200. Any target other than L or C takes the R branch. Alpha equals v, and y is pinned to
        /// 20.
        /// </summary>
        private void UpdateParam(GameObject adjustTextureObject, UITexture tex, float v, Target target)
        {
            var per = this.owner.m_TestCharaOutX - this.owner.m_TestCharaInX;
            float calcW = per * (1.0f - v);
            float posX = (target == Target.L) ? -(this.owner.m_TestCharaInX + calcW) :
                             (target == Target.C) ? -(0.0f + calcW) :
                             (this.owner.m_TestCharaInX + calcW);
            
            var vec = adjustTextureObject.transform.localPosition;
            vec.x = posX;
            vec.y = 20.0f;
            adjustTextureObject.transform.localPosition = vec;
            Color color = tex.color;
            color.a = v;
            tex.color = color;
        }

        /// <summary>
        /// Dims the target first, then starts one tween per affected side, all named "in" on the
        /// owner object. count tracks the running tweens: each completion lowers it and the last
        /// one calls Next. When the target matches no side, count stays 0 and Play returns true, so
        /// the script moves on.
        /// </summary>
        public override bool Play()
        {
            this.owner.FocusColor(m_Target, false);
            int count = 0;
            var onComplete = new System.Action(() =>
            {
                if (--count <= 0) { this.owner.Next(); }
            });
            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                count++;
                this.owner.m_AdjustTextureL.gameObject.SetActive(true);
                System.Action<float> onUpdate = (val) =>
                {
                    this.UpdateParam(this.owner.m_AdjustTextureL, this.owner.m_TextureL, val, Target.L);
                };
                // Applies v = 0 before the tween starts, so the side is already at its start
                // position and fully transparent.
                onUpdate(0.0f);
                iTween.ValueTo(this.owner.gameObject, iTween.Hash(
                    "name", "in",
                    "from", 0,
                    "to", 1,
                    "time", this.owner.m_TestCharaTime,
                    "easetype", this.owner.m_TestCharaInEase,
                    "onupdate", onUpdate,
                    "oncomplete", onComplete
                ));
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                count++;
                this.owner.m_AdjustTextureC.gameObject.SetActive(true);
                System.Action<float> onUpdate = (val) =>
                {
                    this.UpdateParam(this.owner.m_AdjustTextureC, this.owner.m_TextureC, val, Target.C);
                };
                onUpdate(0.0f);
                iTween.ValueTo(this.owner.gameObject, iTween.Hash(
                    "name", "in",
                    "from", 0,
                    "to", 1,
                    "time", this.owner.m_TestCharaTime,
                    "easetype", this.owner.m_TestCharaInEase,
                    "onupdate", onUpdate,
                    "oncomplete", onComplete
                ));
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                count++;
                this.owner.m_AdjustTextureR.gameObject.SetActive(true);
                System.Action<float> onUpdate = (val) =>
                {
                    this.UpdateParam(this.owner.m_AdjustTextureR, this.owner.m_TextureR, val, Target.R);
                };
                onUpdate(0.0f);
                iTween.ValueTo(this.owner.gameObject, iTween.Hash(
                    "name", "in",
                    "from", 0,
                    "to", 1,
                    "time", this.owner.m_TestCharaTime,
                    "easetype", this.owner.m_TestCharaInEase,
                    "onupdate", onUpdate,
                    "oncomplete", onComplete
                ));
            }
            return (count <= 0);
        }

        /// <summary>
        /// Stops every "in" tween, so none of their completions calls Next, and puts each affected
        /// side straight into its end state (v = 1).
        /// </summary>
        public override bool Skip()
        {
            iTween.StopByName(this.owner.gameObject, "in");
            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_AdjustTextureL.gameObject.SetActive(true);
                this.UpdateParam(this.owner.m_AdjustTextureL, this.owner.m_TextureL, 1, Target.L);
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                this.owner.m_AdjustTextureC.gameObject.SetActive(true);
                this.UpdateParam(this.owner.m_AdjustTextureC, this.owner.m_TextureC, 1, Target.C);
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_AdjustTextureR.gameObject.SetActive(true);
                this.UpdateParam(this.owner.m_AdjustTextureR, this.owner.m_TextureR, 1, Target.R);
            }
            return true;
        }
    }

    // アウトアニメ
    public class Command_OUT : CommandBase
    {
        private Target m_Target;

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
        }

        /// <summary>
        /// Same mapping as IN but y is left alone. The tween runs v from 1 to 0, so with the
        /// defaults L moves from −200 to −250 while fading out.
        /// </summary>
        private void UpdateParam(GameObject adjustTextureObject, UITexture tex, float v, Target target)
        {
            var per = this.owner.m_TestCharaOutX - this.owner.m_TestCharaInX;
            float calcW = per * (1.0f - v);
            float posX = (target == Target.L) ? -(this.owner.m_TestCharaInX + calcW) :
                         (target == Target.C) ? -(0.0f + calcW) :
                         (this.owner.m_TestCharaInX + calcW);
            
            var vec = adjustTextureObject.transform.localPosition;
            vec.x = posX;
            adjustTextureObject.transform.localPosition = vec;
            Color color = tex.color;
            color.a = v;
            tex.color = color;
        }

        /// <summary>
        /// Besides the slide, this clears the target's emotion and shake, and the forced focus of
        /// every side, at the moment the slide starts.
        /// </summary>
        public override bool Play()
        {
            this.owner.FocusColor(m_Target, false);
            int count = 0;
            var onComplete = new System.Action(() =>
            {
                if (--count <= 0) { this.owner.Next(); }
            });
            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                count++;
                this.owner.m_AdjustTextureL.gameObject.SetActive(true);
                System.Action<float> onUpdate = (val) =>
                {
                    this.UpdateParam(this.owner.m_AdjustTextureL, this.owner.m_TextureL, val, Target.L);
                };
                onUpdate(1.0f);
                iTween.ValueTo(this.owner.gameObject, iTween.Hash(
                    "name", "out",
                    "from", 1,
                    "to", 0,
                    "time", this.owner.m_TestCharaTime,
                    "easetype", this.owner.m_TestCharaOutEase,
                    "onupdate", onUpdate,
                    "oncomplete", onComplete
                ));
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                count++;
                this.owner.m_AdjustTextureC.gameObject.SetActive(true);
                System.Action<float> onUpdate = (val) =>
                {
                    this.UpdateParam(this.owner.m_AdjustTextureC, this.owner.m_TextureC, val, Target.C);
                };
                onUpdate(1.0f);
                iTween.ValueTo(this.owner.gameObject, iTween.Hash(
                    "name", "out",
                    "from", 1,
                    "to", 0,
                    "time", this.owner.m_TestCharaTime,
                    "easetype", this.owner.m_TestCharaOutEase,
                    "onupdate", onUpdate,
                    "oncomplete", onComplete
                ));
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                count++;
                this.owner.m_AdjustTextureR.gameObject.SetActive(true);
                System.Action<float> onUpdate = (val) =>
                {
                    this.UpdateParam(this.owner.m_AdjustTextureR, this.owner.m_TextureR, val, Target.R);
                };
                onUpdate(1.0f);
                iTween.ValueTo(this.owner.gameObject, iTween.Hash(
                    "name", "out",
                    "from", 1,
                    "to", 0,
                    "time", this.owner.m_TestCharaTime,
                    "easetype", this.owner.m_TestCharaOutEase,
                    "onupdate", onUpdate,
                    "oncomplete", onComplete
                ));
            }

            this.owner.ApplyEmotion(m_Target, EmoType.NONE);
            this.owner.ApplyShakeChara(m_Target, UI_TalkShake.Mode.NONE);
            this.owner.ResetForceFocus();

            // 1つでも動いていたらTrue.もう動いていなければ継続させる.
            return (count <= 0);
        }

        /// <summary>
        /// Stops every "out" tween and hides the affected sides at once, with no fade.
        /// </summary>
        public override bool Skip()
        {
            iTween.StopByName(this.owner.gameObject, "out");
            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_AdjustTextureL.gameObject.SetActive(false);
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                this.owner.m_AdjustTextureC.gameObject.SetActive(false);
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_AdjustTextureR.gameObject.SetActive(false);
            }
            return true;
        }
    }

    // TALK.
    public class Command_TALK : CommandBase
    {
        //---------------------------------
        // Property.

        private Target m_Target;
        private UI_TalkListItem m_TalkListItem;
        private string m_Message = string.Empty;

        //---------------------------------
        // Method.

        public override void Setup(List<string> args)
        {
            // Expects "TALK,<target>,<message>". Because the line is split on commas, a literal
            // comma must be written as <c> and an apostrophe as <u>, and the two characters \n,
            // <BR> and <br> all become line breaks. Any text after a further comma is dropped.
            m_Target = UI_Talk.CommandBase.ParseTarget(args[1]);
            m_Message = args[2].Trim();
            // Replace Text.
            m_Message = m_Message.Replace("\\n", "\n");
            m_Message = m_Message.Replace("<c>", ",");
            m_Message = m_Message.Replace("<u>", "'");
            m_Message = m_Message.Replace("<BR>", "\n");
            m_Message = m_Message.Replace("<br>", "\n");
        }

        /// <summary>
        /// Takes this side's name, talk type and talk shake from the Controller and resets the last
        /// two, so they apply to this line only. A NORMAL line with an empty name becomes
        /// MONOLOGUE. The chosen prefab is placed under the talk list at the origin, handed the
        /// pending SE-suppress flag, and appended to m_TalkListItems.
        /// </summary>
        private void CreateTalkItem()
        {
            string name = this.owner.m_Controller.m_Name[(int)m_Target] ?? string.Empty;
            var target = m_Target;
            var talkType = this.owner.m_Controller.m_TalkTypes[(int)m_Target];
            this.owner.m_Controller.m_TalkTypes[(int)m_Target] = TalkType.NORMAL;
            var shakeMode = this.owner.m_Controller.m_ShakeTalkEffects[(int)m_Target];
            this.owner.m_Controller.m_ShakeTalkEffects[(int)m_Target] = UI_TalkShake.Mode.NONE;

            if (string.IsNullOrEmpty(name) && talkType == TalkType.NORMAL) { talkType = TalkType.MONOLOGUE; }
            
            GameObject itemObject = null;
            switch (talkType)
            {
                case TalkType.NORMAL:
                    itemObject = Object.Instantiate(Resources.Load("UI/Prefabs/UI_TalkListItem")) as GameObject;
                    break;
                default:
                    itemObject = Object.Instantiate(Resources.Load("UI/Prefabs/UI_TalkListItem" + talkType)) as GameObject;
                    break;
            }
            if (itemObject != null)
            {
                itemObject.transform.parent = this.owner.m_TalkList.transform;
                itemObject.transform.localScale = Vector3.one;
                itemObject.transform.localPosition = Vector3.zero;
                var talkListItem = itemObject.GetComponent<UI_TalkListItem>();
                talkListItem.owner = this.owner;
                talkListItem.ShakeMode = shakeMode;
                talkListItem.m_DoesSupressTalkSE = this.owner.m_Controller.m_DoesSupressNextTalkSE;
                this.owner.m_Controller.m_DoesSupressNextTalkSE = false;
                m_TalkListItem = talkListItem;
                // The player's name is substituted here, at play time, while NAME and REWARDCHARA
                // substitute it at parse time.
                m_Message = m_Message.Replace("<HERO_NAME>", GlobalDataManager.I.m_Player.info.GetSanitizedName());
                talkListItem.Setup(name, target, m_Message);
                this.owner.m_TalkListItems.Add(talkListItem);
            }
        }

        private void AttatchEmotion()
        {
            var AttachAndSetNone = new System.Action<Target>((tgt) =>
            {
                var emotion = this.owner.m_Controller.m_EmotionEffects[(int)tgt];
                // アタッチ時に、そのターンでの感情は終了する.
                this.owner.ApplyEmotion(tgt, emotion);
                this.owner.m_Controller.m_EmotionEffects[(int)tgt] = EmoType.NONE;
            });
            AttachAndSetNone(Target.C);
            AttachAndSetNone(Target.R);
            AttachAndSetNone(Target.L);
        }

        /// <summary>
        /// The item must exist before Focus and Activate run. The list is re-aligned and masked in
        /// StartTalk's callback, after which each item tweens to its aligned slot. Returns false,
        /// so the line waits for a tap, which reaches OnPress.
        /// </summary>
        public override bool Play()
        {
            CreateTalkItem();
            this.owner.Focus(m_Target);
            m_TalkListItem.Activate();

            m_TalkListItem.StartTalk(() =>
            {
                this.owner.UpdateTalkItemsAlignPos();
                this.owner.UpdateTalkItemsMask();
                this.owner.MoveDownAlignPos(m_TalkListItem.mEaseDownType, m_TalkListItem.mEaseDownTime, () => { });
            });

            AttatchEmotion();
            return false;
        }

        // Input.
        public override bool OnPress()
        {
            // Whatever FinishTalk returns goes back to OnButton, where true advances the script.
            // The callback snaps every item to its aligned position instead of letting it ease
            // there.
            return m_TalkListItem.FinishTalk(()=> {
                this.owner.UpdateTalkItemsAlignPos();
                this.owner.SkipMoveDown();
            });
        }
    }

    // Eventメソッドを呼び出す.
    public class Command_EVENT : CommandBase
    {
        private string m_MethodName = string.Empty;

        /// <summary>
        /// Marks the command important, which lets the script run even when other lines failed to
        /// parse; the method name is used exactly as written.
        /// </summary>
        public override void Setup(List<string> args)
        {
            bImportantCommand = true;
            m_MethodName = args[1];
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            // With the debug flag set, the event is skipped and the script continues at once.
            // Otherwise the owner object gets a SendMessage carrying this UI_Talk, and Play
            // returns false, so Next has to be called from outside for the script to go on.
            if (owner.DebugEventCommandSkip) { return true; }
            owner.SendEvent(m_MethodName);
            return false;
        }

        /// <summary>
        /// Skipping still fires the event, and because Play returns false the skip loop stops on
        /// this command.
        /// </summary>
        public override bool Skip()
        {
            return Play();
        }
    }
    // VOICE.
    public class Command_VOICE : CommandBase
    {
        //-------------------------------------
        // Property.

        public string m_Path;

        public override void Setup(List<string> args)
        {
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            // Only clears the SE-suppress flag. GetAssetPaths returns an empty list, so nothing is
            // preloaded for it.
            this.owner.m_Controller.m_DoesSupressNextTalkSE = false;
            return true;
        }

        public override List<string> GetAssetPaths()
        {
            var ret = new List<string>();
            return ret;
        }
    }
    // SE.
    public class Command_SE : CommandBase
    {
        private SoundManager.SE m_Index;

        /// <summary>
        /// Expects "SE,&lt;name&gt;", where name is a SoundManager.SE enum name; a name that does
        /// not parse marks the command invalid, and ParseEventData then drops it.
        /// </summary>
        public override void Setup(List<string> args)
        {
            try
            {
                m_Index = (SoundManager.SE)System.Enum.Parse(typeof(SoundManager.SE), args[1]);
            }
            catch (System.Exception e)
            {
                // convert failed.
                this.bValidCommand = false;
            }
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            if (bValidCommand)
            {
                SoundManager.I.Play(m_Index);
            }
            return true;
        }
    }
    // 都度選択jingle
    public class Command_JINGLE : CommandBase
    {
        private SoundManager.JINGLE m_Index;

        /// <summary>
        /// Same rule as SE, but with SoundManager.JINGLE names.
        /// </summary>
        public override void Setup(List<string> args)
        {
            try
            {
                m_Index = (SoundManager.JINGLE)System.Enum.Parse(typeof(SoundManager.JINGLE), args[1]);
            }
            catch (System.Exception e)
            {
                // convert failed.
                this.bValidCommand = false;
            }
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            if (bValidCommand)
            {
                SoundManager.I.Play(m_Index);
            }
            return true;
        }
    }
    // BGM.
    public class Command_BGM : CommandBase
    {
        private SoundManager.BGM m_Index;

        /// <summary>
        /// owner is set before Setup runs, so the literal "Original" takes the BGM index that
        /// InitExec saved when the scene opened.
        /// </summary>
        public override void Setup(List<string> args)
        {
            if (args[1].Equals("Original"))
            {
                this.m_Index = (null != this.owner) ? this.owner.m_OriginalBGMIndex : SoundManager.BGM.None;
                return;
            }

            try
            {
                m_Index = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM), args[1]);
            }
            catch (System.Exception e)
            {
                // convert failed.
                this.bValidCommand = false;
            }
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            // Index values 1 to 134 play; None and anything outside that range stop the BGM.
            // During a skip, only the last BGM passed is played, once the loop ends.
            if (bValidCommand)
            {
                //None以外
                if (0 < (int)m_Index && (int)m_Index < 135)
                {
                    SoundManager.I.Play(m_Index);
                }
                else
                {// Noneなら消す
                    SoundManager.I.StopBGM();
                }

            }
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }
    // POS
    public class Command_POS : CommandBase
    {
        //-------------------------------------
        // Property.

        private Target m_Target;
        private Vector3 m_Position;

        //-------------------------------------
        // Method.

        public override void Setup(List<string> args)
        {
            // Expects "POS,<target>,<x>,<y>,<z>". A field that is not a number becomes 0, so
            // "POS,L,10,up,5" gives (10, 0, 5). Fewer than five fields throws and ends parsing.
            m_Target = ParseTarget(args[1]);
            float x = 0.0f;
            float y = 0.0f;
            float z = 0.0f;
            float.TryParse(args[2], out x);
            float.TryParse(args[3], out y);
            float.TryParse(args[4], out z);
            m_Position = new Vector3(x, y, z);
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_TextureL.transform.localPosition = m_Position;
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                this.owner.m_TextureC.transform.localPosition = m_Position;
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_TextureR.transform.localPosition = m_Position;
            }
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    // SCALE
    public class Command_SCALE : CommandBase
    {
        //-------------------------------------
        // Property.

        private Target m_Target;
        private Vector3 m_Scale;

        //-------------------------------------
        // Method.

        public override void Setup(List<string> args)
        {
            // Same format and fallback as POS; an unparsable field gives 0, which flattens that
            // axis of the scale.
            m_Target = ParseTarget(args[1]);
            float x = 0.0f;
            float y = 0.0f;
            float z = 0.0f;
            float.TryParse(args[2], out x);
            float.TryParse(args[3], out y);
            float.TryParse(args[4], out z);
            m_Scale = new Vector3(x, y, z);
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            if (m_Target == Target.L || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_TextureL.transform.localScale = m_Scale;
            }
            if (m_Target == Target.C || m_Target == Target.ALL)
            {
                this.owner.m_TextureC.transform.localScale = m_Scale;
            }
            if (m_Target == Target.R || m_Target == Target.ALL || m_Target == Target.LR)
            {
                this.owner.m_TextureR.transform.localScale = m_Scale;
            }
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }
    // FADE
    public class Command_FADE : CommandBase
    {
        private string m_Type;
        private float m_Time;
        private Color m_Color;
        private bool m_Complete;

        /// <summary>
        /// Expects "FADE,&lt;type&gt;,&lt;seconds&gt;,&lt;color&gt;", where color is BLACK, WHITE
        /// or three float fields r,g,b; "FADE,OUT,0.5,1,0,0" fades to red. Alpha is forced to 1 in
        /// the float form, and a missing g or b field throws during parsing.
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Type = args[1];
            float.TryParse(args[2], out m_Time);
            string color = args[3];
            switch (color)
            {
                case "BLACK":
                    m_Color = Color.black;
                    break;
                case "WHITE":
                    m_Color = Color.white;
                    break;
                default:
                    float.TryParse(args[3], out m_Color.r);
                    float.TryParse(args[4], out m_Color.g);
                    float.TryParse(args[5], out m_Color.b);
                    m_Color.a = 1.0f;
                    break;
            }
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            // IN and IN_FRONT run TransitionManager.ColorIn, and OUT and OUT_FRONT run ColorOut;
            // each calls Next on completion. IN_BACK fades m_TextureFadeBG from opaque to clear
            // and OUT_BACK from clear to opaque, in the fade color. Any other type returns true at
            // once.
            switch (this.m_Type)
            {
                case "IN":
                case "IN_FRONT":
                    {
                        var info = new TransitionManager.TransitionInfo();
                        info.color = m_Color;
                        info.time = m_Time;
                        info.onComplete = () =>
                        {
                            this.owner.Next();
                        };
                        TransitionManager.I.ColorIn(info);
                    }
                    break;
                case "OUT":
                case "OUT_FRONT":
                    {
                        var info = new TransitionManager.TransitionInfo();
                        info.color = m_Color;
                        info.time = m_Time;
                        info.onComplete = () =>
                        {
                            this.owner.Next();
                        };
                        TransitionManager.I.ColorOut(info);
                    }
                    break;
                case "IN_BACK":
                    {
                        System.Action<float> onUpdate = (val) =>
                        {
                            this.owner.m_TextureFadeBG.color = new Color(this.m_Color.r, this.m_Color.g, this.m_Color.b, val);
                        };

                        System.Action onComplete = () =>
                        {
                            this.owner.Next();
                        };

                        iTween.ValueTo(this.owner.gameObject, iTween.Hash(
                            "name", "TextureFadeBG",
                            "from", 1,
                            "to", 0,
                            "time", m_Time,
                            "onupdate", onUpdate,
                            "oncomplete", onComplete
                        ));
                    }
                    break;
                case "OUT_BACK":
                    {
                        System.Action<float> onUpdate = (val) =>
                        {
                            this.owner.m_TextureFadeBG.color = new Color(this.m_Color.r, this.m_Color.g, this.m_Color.b, val);
                        };

                        System.Action onComplete = () =>
                        {
                            this.owner.Next();
                        };

                        iTween.ValueTo(this.owner.gameObject, iTween.Hash(
                            "name", "TextureFadeBG",
                            "from", 0,
                            "to", 1,
                            "time", m_Time,
                            "onupdate", onUpdate,
                            "oncomplete", onComplete
                        ));
                    }
                    break;
                default:
                    //引数が足りない場合はさくっと次へ.
                    return true;
            }
            
            return false;
        }

        /// <summary>
        /// The front transitions are started again and return false, so the skip loop stops here
        /// and the transition's completion calls Next. The back fades stop their tween and jump to
        /// the end alpha, 0 for IN_BACK and 1 for OUT_BACK, and the loop goes on.
        /// </summary>
        public override bool Skip()
        {
            switch (this.m_Type)
            {
                case "IN":
                case "IN_FRONT":
                    {
                        var info = new TransitionManager.TransitionInfo();
                        info.color = m_Color;
                        info.time = m_Time;
                        info.onComplete = () =>
                        {
                            this.owner.Next();
                        };
                        TransitionManager.I.ColorIn(info);
                    }
                    break;
                case "OUT":
                case "OUT_FRONT":
                    {
                        var info = new TransitionManager.TransitionInfo();
                        info.color = m_Color;
                        info.time = m_Time;
                        info.onComplete = () =>
                        {
                            this.owner.Next();
                        };
                        TransitionManager.I.ColorOut(info);
                    }
                    break;
                case "IN_BACK":
                case "OUT_BACK":
                    iTween.StopByName(this.owner.gameObject, "TextureFadeBG");
                    this.owner.m_TextureFadeBG.color = new Color(m_Color.r, m_Color.g, m_Color.b, (m_Type == "IN_BACK") ? 0.0f : 1.0f);
                    return true;
                default:
                    //引数が足りない場合はさくっと次へ.
                    return true;
            }
            return false;
        }
    }

    //-------------------------------
    // Command Shake
    public class Command_SHAKEBase : CommandBase
    {
        /// <summary>
        /// Unknown or empty names give UI_TalkShake.Mode.NONE; the match is case-sensitive.
        /// </summary>
        public static UI_TalkShake.Mode ParseShakeMode(string str)
        {
            UI_TalkShake.Mode ret = UI_TalkShake.Mode.NONE;
            try
            {
                ret = (UI_TalkShake.Mode)System.Enum.Parse(typeof(UI_TalkShake.Mode), str);
            }
            catch (System.Exception e)
            {
                // convert failed.
            }
            return ret;
        }
    }

    /// <summary>
    /// Applies at once to the background shaker.
    /// </summary>
    public class Command_SHAKEBG : Command_SHAKEBase
    {
        private UI_TalkShake.Mode m_ShakeMode;

        public override void Setup(List<string> args)
        {
            m_ShakeMode = Command_SHAKEBase.ParseShakeMode(args[1]);
        }

        public override bool Play()
        {
            this.owner.m_ShakeBG.SetShakeMode(m_ShakeMode);
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    public class Command_SHAKECHARA : Command_SHAKEBase
    {
        private Target m_Target;
        private UI_TalkShake.Mode m_ShakeMode;

        /// <summary>
        /// Applies at once to the target's shaker; OUT, CLOSE, InitExec and Destroy reset it to
        /// NONE.
        /// </summary>
        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_ShakeMode = Command_SHAKEBase.ParseShakeMode(args[2]);
        }

        public override bool Play()
        {
            this.owner.ApplyShakeChara(m_Target, m_ShakeMode);
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    public class Command_SHAKETALK : Command_SHAKEBase
    {
        private Target m_Target;
        private UI_TalkShake.Mode m_ShakeMode;

        public override void Setup(List<string> args)
        {
            m_Target = ParseTarget(args[1]);
            m_ShakeMode = Command_SHAKEBase.ParseShakeMode(args[2]);
        }

        /// <summary>
        /// Only stored. The next TALK on this side hands it to its talk item and resets the slot.
        /// </summary>
        public override bool Play()
        {
            this.owner.m_Controller.m_ShakeTalkEffects[(int)m_Target] = m_ShakeMode;
            return true;
        }

        public override bool Skip()
        {
            return Play();
        }
    }


    //-----------------------------------------
    // Cutscene.

    public class OpenCutSceneRequest {
        /// <summary>
        /// Payload sent to the owner object with SendMessage("OpenCutScene"); talk lets the
        /// receiver reach back to this UI.
        /// </summary>
        public UI_Talk talk;
        public string pathCutScene;
        public SoundManager.BGM bgmIndex;
        public SoundManager.SE seIndex;
    }

    // CUTSCENE.
    public class Command_CUTSCENE : CommandBase
    {
        private SoundManager.BGM m_IndexBGM;
        private SoundManager.SE m_IndexSE;

        private string m_pathCutscene;
        private string m_nameBGM;

        //-------------------------------------
        // Method.

        public override void Setup(List<string> args)
        {
            //Cutsceneサブフォルダを指定させない
            m_pathCutscene = "CutScene/Prefabs/" + args[1]+".prefab";

            // Expects "CUTSCENE,<prefab name>,<bgm>,<se>", and the name becomes
            // "CutScene/Prefabs/<name>.prefab". An empty bgm field means None and the literal
            // "Original" means the saved BGM. The SE field must parse, or the command is marked
            // invalid and dropped.
            m_IndexBGM = SoundManager.BGM.None;
            if (!string.IsNullOrEmpty(args[2]))
            {
                m_nameBGM = args[2];
                if (m_nameBGM.Equals("Original"))
                {
                    this.m_IndexBGM = (null != this.owner) ? this.owner.m_OriginalBGMIndex : SoundManager.BGM.None;
                }
                else
                {
                    try
                    {
                        m_IndexBGM = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM), m_nameBGM);
                    }
                    catch (System.Exception e)
                    {
                        this.bValidCommand = false;
                    }
                }
            }

            try
            {
                m_IndexSE = (SoundManager.SE)System.Enum.Parse(typeof(SoundManager.SE), args[3]);
            }
            catch (System.Exception e)
            {
                //  XXX : Cutsceneは最終トレーニングの会話【以外】で使われる想定.
                this.bValidCommand = false;
            }
 
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            // Works like EVENT: it sends the request to the owner and waits for a Next from
            // outside, and the debug flag skips it.
            if (owner.DebugEventCommandSkip) { return true; }
            owner.OpenCutScene(m_pathCutscene, m_IndexBGM, m_IndexSE);
            return false;
        }

        public override bool Skip()
        {
            return Play();
        }

        // Assetの順次読み込み用パスリストの取得.(nullならロード対象無し.)
        public override List<string> GetAssetPaths()
        {
            if (string.IsNullOrEmpty(m_pathCutscene)) { return null; }
            var ret = new List<string>();
            ret.Add(m_pathCutscene);
            return ret;
        }
    }

    //-----------------------------------------------
    // command reward chara.

    public class OpenRewardCharaRequest {
        public UI_Talk talk;
        public CardModel.Param card;
        public string message;
    }

    // REWARDCHARA.
    public class Command_REWARDCHARA : CommandBase
    {
        //-------------------------------------
        // Property.

        private int m_modelId;
        private string m_message;

        //-------------------------------------
        // Method.

        public override void Setup(List<string> args)
        {
            // A model id that is not a number stays 0; the message gets the player's name at parse
            // time.
            m_modelId = 0;
            bool flag_success = int.TryParse(args[1], out m_modelId);
            m_message = args[2];
            m_message = m_message.Replace("<HERO_NAME>", GlobalDataManager.I.m_Player.info.GetSanitizedName());
        }

        //-------------------------------------
        // Method.

        public override bool Play()
        {
            // OpenRewardChara calls Next itself when the player holds no card with this id. Play
            // still returns false, so the Next that called Play does not advance a second time.
            if (owner.DebugEventCommandSkip) { return true; }
            owner.OpenRewardChara(m_modelId, m_message);
            return false;
        }

        public override bool Skip()
        {
            return Play();
        }
    }

    //-------------------------------------
    // MemberVariable.
    
    private State m_State = State.Init;
    /// <summary>
    /// When true, Close also runs Destroy, which tears down the talk items, the location object and
    /// the render texture and deactivates the UI.
    /// </summary>
    public bool m_AutoDestroy = true;

    /// <summary>
    /// Receives the EVENT, CUTSCENE and REWARDCHARA messages; Open sets it and Destroy clears it,
    /// and with it null those messages are not sent.
    /// </summary>
    private GameObject m_Owner;
    /// <summary>
    /// Captured from SoundManager in InitExec, so BGM and CUTSCENE can return to it with
    /// "Original".
    /// </summary>
    private SoundManager.BGM m_OriginalBGMIndex;
    /// <summary>
    /// Both callbacks run once when the script ends and are then cleared; the second one receives
    /// whether the skip button was used.
    /// </summary>
    public System.Action m_OnComplete;
    public System.Action<bool> m_OnCompleteSkipCheck;
    private bool m_HasTalkSkiped;

    private List<CommandBase> m_Commands = new List<CommandBase>();
    /// <summary>
    /// Starts at −1 so that Next, which increments before reading, plays index 0 first. After a
    /// skip it may equal m_Commands.Count.
    /// </summary>
    private int m_CommandIndex = -1;

    /// <summary>
    /// Preloaded assets keyed by the exact path each command reported; LoadAsync replaces the whole
    /// map and Close unloads it.
    /// </summary>
    private Dictionary<string, AssetModel> m_Resource = new Dictionary<string, AssetModel>();

    private Target lastTarget = Target.NONE;
    public Target LastTarget { get { return lastTarget; } private set { lastTarget = value; } }
    
    /// <summary>
    /// Local position of instantiated location prefabs, 1000 units along z under the game manager.
    /// </summary>
    private Vector3 DefaultLocationPosition = new Vector3(0, 0, 1000f);

    /// <summary>
    /// When set, EVENT, CUTSCENE and REWARDCHARA return true from Play and are passed over without
    /// messaging the owner.
    /// </summary>
    public bool DebugEventCommandSkip { get; set; }
    public bool DebugAutoTextSkip { get; set; }

    //-------------------------------------
    // Method.

    public UI_Talk()
    {
    }

    //MessageManagerから取ってきたデータ
    public string BodyLabelMessageSource { get; set; }

    /// <summary>
    /// 1024×512, ARGB32, with a 24-bit depth buffer. Any earlier texture is destroyed first, so at
    /// most one exists at a time.
    /// </summary>
    public void CreateRenderTexture() {
        DestroyRenderTexture();
        this.bgRenderTexture = new RenderTexture(1024, 512, 24, RenderTextureFormat.ARGB32);
    }
    public void DestroyRenderTexture() {
        if(this.bgRenderTexture != null) {
            Destroy(this.bgRenderTexture);
            this.bgRenderTexture = null;
        }
    }
    public RenderTexture bgRenderTexture;
    GameObject locationPrefabObject;

    /// <summary>
    /// True once the skip button has been pressed since the last Open.
    /// </summary>
    public bool HasLastTalkSkiped {
        get {
            return m_HasTalkSkiped;
        }
    }

    /// <summary>
    /// 開く
    /// </summary>
    public void Open(string fileName, GameObject owner)
    {
        this.DestroyFinger(true);
        // Calling Open while a script is still running ends that script instead of starting a new
        // one: Close fires the callbacks, and the new fileName is ignored.
        if (m_State == State.Exec)
        {
            Close();
            if (m_OnComplete != null)
            {
                m_OnComplete();
                m_OnComplete = null;
            }
            if (m_OnCompleteSkipCheck != null) {
                m_OnCompleteSkipCheck(this.m_HasTalkSkiped);
                m_OnCompleteSkipCheck = null;
            }
            return;
        }
        
		this.m_Owner = owner;
        this.m_EventFileName = fileName;
        InitExec();

    	// The UI stays hidden and a frontal collider blocks input while the script text and its
    	// assets load; both are undone just before the first command runs.
    	this.gameObject.SetActive(false);
        UIManager.I.CommonUI.FrontalCollider = true;

        System.Action onLoadAsyncComplete = () =>
        {
            this.gameObject.SetActive(true);
            UIManager.I.CommonUI.FrontalCollider = false;

            OpenWindow();
            Next();
        };
        
        System.Action onParseEventDataComplete = () =>
        {
            LoadAsync(m_Commands, onLoadAsyncComplete);
        };

        System.Action<string> onComplete = (text) =>
        {
            ParseEventData(text, onParseEventDataComplete);
        };
        // The three callbacks chain in the reverse of their declaration order: Import reads the
        // text, ParseEventData builds m_Commands, LoadAsync preloads their assets, and only then
        // does the first Next run.
        Import(m_EventFileName, onComplete);
    }

    /// <summary>
    /// Must run before parsing. It clears m_Commands and the Controller, resets textures, positions
    /// and effects, and records the current BGM that "Original" later refers to.
    /// </summary>
    private void InitExec()
    {
        m_State = State.Exec;
        iTween.Stop(this.gameObject);

        m_Commands.Clear();
        m_CommandIndex = -1;

        m_Controller.Init();

        m_TextureBG.gameObject.SetActive(false);
        m_TextureFadeBG.color = new Color(1, 1, 1, 0);
        m_TextureL.transform.localScale = Vector3.one;
        m_TextureC.transform.localScale = Vector3.one;
        m_TextureR.transform.localScale = Vector3.one;
        m_TextureL.transform.localPosition = Vector3.zero;
        m_TextureC.transform.localPosition = Vector3.zero;
        m_TextureR.transform.localPosition = Vector3.zero;
        m_AdjustTextureL.gameObject.SetActive(false);
        m_AdjustTextureC.gameObject.SetActive(false);
        m_AdjustTextureR.gameObject.SetActive(false);

        // iTween's RotateBy counts in whole turns, so this turns the wall item by −1 full turn
        // around z every 210 seconds and repeats.
        iTween.RotateBy(this.m_TextureWallItem.gameObject, iTween.Hash(
            "z", -1,
            "islocal", true,
            "time", 210.0f,
            "easetype", iTween.EaseType.linear,
            "looptype", iTween.LoopType.loop
        ));

        if (m_TalkListItems == null)
        {
            m_TalkListItems = new List<UI_TalkListItem>();
        }
        else
        {
            m_TalkListItems.Clear();
        }

        ApplyEmotion(Target.ALL, EmoType.NONE);
        ApplyShakeChara(Target.ALL, UI_TalkShake.Mode.NONE);
        m_ShakeBG.SetShakeMode(UI_TalkShake.Mode.NONE);
        m_Controller.m_DoesSupressNextTalkSE = false;

        m_OriginalBGMIndex = SoundManager.I.m_LastBgmIndex;
        this.m_HasTalkSkiped = false;
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        // The state check lets this run only once per script; later calls return at once.
        // Callbacks fire after the optional Destroy, and then the preloaded assets are unloaded
        // and garbage collection is forced.
        if (m_State != State.Exec) { return; }

        m_State = State.Exit;

        if (m_AutoDestroy)
        {
            Destroy();
        }
        if (m_OnComplete != null)
        {
            m_OnComplete();
            m_OnComplete = null;
        }
        if (m_OnCompleteSkipCheck != null) {
            m_OnCompleteSkipCheck(this.m_HasTalkSkiped);
            m_OnCompleteSkipCheck = null;
        }
        ResourceManager.I.Unload(m_Resource.Keys.ToList(), this);
        Util.GCCollect();
        m_Resource.Clear();
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public void Destroy()
    {
        // Frees the render texture and the location object, stops the voice and the tweens on this
        // object, clears commands, effects and talk items, and deactivates the UI. It does not
        // change m_State.
        DestroyRenderTexture();
        DestroyLocationObject();
        
        SoundManager.I.StopVoice();
        iTween.Stop(this.gameObject);

        m_Owner = null;
        m_Commands.Clear();
        ApplyEmotion(Target.ALL, EmoType.NONE);
        ApplyShakeChara(Target.ALL, UI_TalkShake.Mode.NONE);
        m_ShakeBG.SetShakeMode(UI_TalkShake.Mode.NONE);
        m_Controller.m_DoesSupressNextTalkSE = false;
        DestoyTalkItems();
        gameObject.SetActive(false);
    }

    public void OpenWindow()
    {
        if (this.m_TalkHead != null)
        {
            this.m_TalkHead.LabelMessage.text = string.Empty;
        }
    }

    /// <summary>
    /// Stops the fade tween by name and makes the fade overlay clear white, undoing FADE IN_BACK or
    /// OUT_BACK.
    /// </summary>
    public void ResetBGSprite()
    {
        iTween.StopByName("TextureFadeBG");
        this.m_TextureFadeBG.color = new Color(1, 1, 1, 0);
    }

    public void CloseWindow()
    {
        ApplyEmotion(Target.ALL, EmoType.NONE);
        ApplyShakeChara(Target.ALL, UI_TalkShake.Mode.NONE);
        m_ShakeBG.SetShakeMode(UI_TalkShake.Mode.NONE);
    }

    /// <summary>
    /// Drives the script: each command whose Play returns true leads straight into the next,
    /// recursively, until one returns false or the list ends, which calls Close. For example, IMG,
    /// NAME, TALK plays IMG and NAME at once and then stops on TALK until a tap.
    /// </summary>
    public void Next()
    {
        m_CommandIndex++;
        if (m_CommandIndex < m_Commands.Count)
        {
            if (m_Commands[m_CommandIndex].Play())
            {
                Next();
            }
        }
        else
        {
            Close();
        }

    }

    private void AppendTalkListItem(UI_TalkListItem talkListItem)
    {
    }

    /// <summary>
    /// Calls Destruct on each item but does not empty the list; InitExec clears it on the next
    /// Open.
    /// </summary>
    private void DestoyTalkItems()
    {
        m_TalkHead = null;
        m_TalkListItems.ForEach(x => x.Destruct());
    }

    /// <summary>
    /// Completes any running move, then snaps each item to its aligned position, so the list is
    /// laid out at once after a tap.
    /// </summary>
    private void SkipMoveDown()
    {
        m_TalkListItems.ForEach(item =>
        {
            iTween.StopAndCompleteByName(item.gameObject, m_TweenNameMoveDown);
            item.transform.localPosition = item.AlignedLocalPosition;
        });
    }

    /// <summary>
    /// Moves every item down by downSize from where it is now; onComplete is given to each item's
    /// tween, so it runs once per item.
    /// </summary>
    private void MoveDownTalkItems(int downSize, System.Action onComplete)
    {
        var MoveDown = new System.Action<UI_TalkListItem>(item =>
      {
          var vec = item.gameObject.transform.localPosition + Vector3.down * downSize;

          iTween.StopByName(item.gameObject, m_TweenNameMoveDown);
          iTween.MoveTo(item.gameObject, iTween.Hash(
                  "name", m_TweenNameMoveDown,
                  "position", vec,
                  "islocal", true,
                  "time", EaseTimeTalkDown,
                  "easetype", EaseTypeTalkDown,
                  "oncomplete", onComplete
              ));

      });

        m_TalkListItems.ForEach(x => MoveDown(x));
    }

    /// <summary>
    /// Tweens every item to its AlignedLocalPosition with the inspector ease settings. onComplete
    /// is attached only to the oldest item (index 0); the others get an empty action.
    /// </summary>
    private void MoveDownAlignPos(System.Action onComplete)
    {
        var MoveDown = new System.Action<UI_TalkListItem>(item =>
        {
            System.Action onNothing = () => { };

            bool isTop = (m_TalkListItems.IndexOf(item) == 0);

            System.Action tweenMove = () =>
            {
                iTween.StopByName(item.gameObject, m_TweenNameMoveDown);
                iTween.MoveTo(item.gameObject, iTween.Hash(
                  "name", m_TweenNameMoveDown,
                  "position", item.AlignedLocalPosition,
                  "islocal", true,
                  "time", EaseTimeTalkDown,
                  "easetype", EaseTypeTalkDown,
                  "oncomplete", isTop ? onComplete : onNothing
                ));
            };

            tweenMove();

        });

        m_TalkListItems.ForEach(x => MoveDown(x));
    }

    /// <summary>
    /// Same as the overload above but with an ease chosen by the caller, which TALK takes from its
    /// own item.
    /// </summary>
    private void MoveDownAlignPos(iTween.EaseType easetype, float easetime, System.Action onComplete)
    {
        var MoveDown = new System.Action<UI_TalkListItem>(item =>
        {
            System.Action onNothing = () => { };

            bool isTop = (m_TalkListItems.IndexOf(item) == 0);

            System.Action tweenMove = () =>
            {
                iTween.StopByName(item.gameObject, m_TweenNameMoveDown);
                iTween.MoveTo(item.gameObject, iTween.Hash(
                  "name", m_TweenNameMoveDown,
                  "position", item.AlignedLocalPosition,
                  "islocal", true,
                  "time", easetime,
                  "easetype", easetype,
                  "oncomplete", isTop ? onComplete : onNothing
                ));
            };

            tweenMove();

        });

        m_TalkListItems.ForEach(x => MoveDown(x));
    }

    // Align Bottom position.
    private void UpdateTalkItemsAlignPos()
    {
        // The newest item keeps its current position, and each older one is placed below the item
        // after it by that item's height. If the newest is at y 0 with height 100 and the next
        // older has height 80, the three newest align at 0, −100 and −180.
        int last = m_TalkListItems.Count - 1;
        Vector3 pos = m_TalkListItems[last].transform.localPosition;
        int size = m_TalkListItems[last].GetItemSize();
        m_TalkListItems[last].AlignedLocalPosition = pos;
        for (int i = last - 1; i >= 0; i--)
        {
            Vector3 next_pos = pos + Vector3.down * size;
            m_TalkListItems[i].AlignedLocalPosition = next_pos;
            size = m_TalkListItems[i].GetItemSize();
            pos = next_pos;
        }
    }

    private void UpdateTalkItemsMask()
    {
        // Every item except the newest gets a mask color chosen by its index. WatchTalkListScroll
        // is then restarted by name, so only one copy of it runs.
        int last = m_TalkListItems.Count - 1;
        for (int i = last - 1; i >= 0; i--)
        {
            m_TalkListItems[i].ApplyMaskColor(i);
        }

        StopCoroutine("WatchTalkListScroll");
        StartCoroutine("WatchTalkListScroll");
    }

    private void ClearTalkItemsMask()
    {
        int last = m_TalkListItems.Count - 1;
        for (int i = last; i >= 0; i--)
        {
            m_TalkListItems[i].ClearMaskColor();
        }
    }

    /// <summary>
    /// Checks once per frame until the panel's clip offset y drops below −20, then clears every
    /// mask.
    /// </summary>
    private IEnumerator WatchTalkListScroll()
    {
        while (m_TalkList.clipOffset.y >= -20.0f)
        {
            yield return new WaitForEndOfFrame();
        }
        ClearTalkItemsMask();
    }

    /// <summary>
    /// Empties the texts and hides the backgrounds but keeps the item objects.
    /// </summary>
    private void HideTalkItems() {
        m_TalkListItems.ForEach(x =>
        {
            x.SpriteWindowBG.gameObject.SetActive(false);
            x.SpriteNameBG.gameObject.SetActive(false);
            x.LabelMessage.text = string.Empty;
            x.LabelName.text = string.Empty;
        });
    }

    #region Setup.
    /// <summary>
    /// Routes the emotion to the matching emotion items; NONE and FRONT match no case and change
    /// nothing.
    /// </summary>
    private void ApplyEmotion(Target target, EmoType emoType)
    {
        switch (target)
        {
            case Target.ALL:
                m_EmoItemC.Emote(emoType);
                m_EmoItemL.Emote(emoType);
                m_EmoItemR.Emote(emoType);
                break;
            case Target.C:
                m_EmoItemC.Emote(emoType);
                break;
            case Target.L:
                m_EmoItemL.Emote(emoType);
                break;
            case Target.LR:
                m_EmoItemL.Emote(emoType);
                m_EmoItemR.Emote(emoType);
                break;
            case Target.R:
                m_EmoItemR.Emote(emoType);
                break;
        }
    }

    /// <summary>
    /// Same routing as ApplyEmotion, but for the character shakers.
    /// </summary>
    private void ApplyShakeChara(Target target, UI_TalkShake.Mode shakeMode)
    {
        switch (target)
        {
            case Target.ALL:
                m_ShakeCharaC.SetShakeMode(shakeMode);
                m_ShakeCharaL.SetShakeMode(shakeMode);
                m_ShakeCharaR.SetShakeMode(shakeMode);
                break;
            case Target.C:
                m_ShakeCharaC.SetShakeMode(shakeMode);
                break;
            case Target.L:
                m_ShakeCharaL.SetShakeMode(shakeMode);
                break;
            case Target.LR:
                m_ShakeCharaL.SetShakeMode(shakeMode);
                m_ShakeCharaR.SetShakeMode(shakeMode);
                break;
            case Target.R:
                m_ShakeCharaR.SetShakeMode(shakeMode);
                break;
        }
    }
    #endregion

    #region Command.

    /// <summary>
    /// Lights the focused side or sides at full color and dims the rest to 0.75. A side bobs when
    /// focus moves to it, and with LR both sides bob on every call. Any side with a forced-focus
    /// flag is then re-lit, and the target is remembered. With target NONE every side is dimmed
    /// unless forced.
    /// </summary>
    public void Focus(Target target)
    {
        FocusDepth(Target.L, (target == Target.L || target == Target.LR));
        FocusColor(Target.L, (target == Target.L || target == Target.LR));
        if (LastTarget != target && (target == Target.L) || target == Target.LR){ FocusFirst(Target.L); }

        FocusDepth(Target.C, target == Target.C);
        FocusColor(Target.C, target == Target.C);
        if (LastTarget != target && target == Target.C) { FocusFirst(Target.C); }

        FocusDepth(Target.R, (target == Target.R || target == Target.LR));
        FocusColor(Target.R, (target == Target.R || target == Target.LR));
        if (LastTarget != target && (target == Target.R) || target == Target.LR) { FocusFirst(Target.R); }

        // 強制フォーカスの場合.
        var ForceFocus = new System.Action<Target>((tgt) =>
        {
            if (m_Controller.m_ForceFocuses[(int)tgt])
            {
                this.FocusDepth(tgt, true);
                this.FocusColor(tgt, true);
            }
        });
        ForceFocus(Target.R);
        ForceFocus(Target.C);
        ForceFocus(Target.L);

        LastTarget = target;
    }

    /// <summary>
    /// Clears the forced-focus flag of every slot; OUT calls it.
    /// </summary>
    public void ResetForceFocus()
    {
        for (int i = 0; i < m_Controller.m_ForceFocuses.Count; i++)
        {
            m_Controller.m_ForceFocuses[i] = false;
        }
    }

    /// <summary>
    /// Moves the side's texture up 20 units and back along a three-point path over 0.3 seconds. The
    /// path starts and ends at the current position, so the side ends where it began. Targets other
    /// than L, C and R do nothing.
    /// </summary>
    public void FocusFirst(Target target)
    {
        var path = new Vector3[3];
        switch (target)
        {
            case Target.L:
                path[0] = m_TextureL.gameObject.transform.localPosition;
                path[1] = (new Vector3(0, 20, 0)) + m_TextureL.gameObject.transform.localPosition;
                path[2] = m_TextureL.gameObject.transform.localPosition;
                iTween.MoveTo(m_TextureL.gameObject, iTween.Hash(
                    "path", path,
                    "islocal", true,
                    "movetopath", false,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutSine
                ));
                break;
            case Target.C:
                path[0] = m_TextureC.gameObject.transform.localPosition;
                path[1] = (new Vector3(0, 20, 0)) + m_TextureC.gameObject.transform.localPosition;
                path[2] = m_TextureC.gameObject.transform.localPosition;
                iTween.MoveTo(m_TextureC.gameObject, iTween.Hash(
                    "path", path,
                    "islocal", true,
                    "movetopath", false,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutSine
                ));
                break;
            case Target.R:
                path[0] = m_TextureR.gameObject.transform.localPosition;
                path[1] = (new Vector3(0, 20, 0)) + m_TextureR.gameObject.transform.localPosition;
                path[2] = m_TextureR.gameObject.transform.localPosition;
                iTween.MoveTo(m_TextureR.gameObject, iTween.Hash(
                    "path", path,
                    "islocal", true,
                    "movetopath", false,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutSine
                ));
                break;
        }
    }

    // コマンドで指定したオブジェクトの深度を最前へ.
    public void FocusDepth(Target target, bool isEnable)
    {
        switch (target)
        {
            case Target.L:
                break;
            case Target.C:
                break;
            case Target.R:
                break;
        }
    }

    /// <summary>
    /// Changes RGB only, 1.0 when focused and 0.75 when dimmed; alpha is kept, and IN and OUT
    /// animate it separately.
    /// </summary>
    public void FocusColor(Target target, bool isEnable)
    {
        switch (target)
        {
            case Target.L:
                {
                    var col = m_TextureL.color;
                    col.r = col.g = col.b = ((isEnable) ? 1.0f : 0.75f);
                    m_TextureL.color = col;
                }
                break;
            case Target.C:
                {
                    var col = m_TextureC.color;
                    col.r = col.g = col.b = ((isEnable) ? 1.0f : 0.75f);
                    m_TextureC.color = col;
                }
                break;
            case Target.R:
                {
                    var col = m_TextureR.color;
                    col.r = col.g = col.b = ((isEnable) ? 1.0f : 0.75f);
                    m_TextureR.color = col;
                }
                break;
        }
    }

    /// <summary>
    /// Stops any voice, then asks the owner object to run the named method through SendMessage,
    /// with this UI as the argument. With no owner, nothing is sent and the script waits on the
    /// EVENT.
    /// </summary>
    public void SendEvent(string methodName)
    {
        SoundManager.I.StopVoice();
        if (m_Owner != null)
        {
            m_Owner.SendMessage(methodName, this);
        }
    }

    // カットシーンを開く.
    public void OpenCutScene(string _pathCutScene, SoundManager.BGM _bgmIndex, SoundManager.SE _seIndex) {

        // Same pattern as SendEvent, with the fixed method name "OpenCutScene" and the request
        // object as the argument.
        var _OpenCutSceneRequest = new OpenCutSceneRequest {
            talk = this,
            pathCutScene = _pathCutScene,
            bgmIndex = _bgmIndex,
            seIndex = _seIndex
        };

        SoundManager.I.StopVoice();
        if (m_Owner != null)
        {
            m_Owner.SendMessage("OpenCutScene", _OpenCutSceneRequest);
        }

    }

    //-------------------------------------

    public void OpenRewardChara(int modelId, string _message) {
        // get_reward.csvのmodel_id.
        var _card = GlobalDataManager.I.m_Player.stockCards.Find(x=>x.modelId == modelId);
        // When the player's stock cards hold no card with this model id, no message is sent and
        // the script advances here instead.
        if (_card != null) {
            var _request = new OpenRewardCharaRequest {
                talk = this,
                card = _card,
                message = _message,
            };

            SoundManager.I.StopVoice();
            if (m_Owner != null) {
                m_Owner.SendMessage("OpenRewardChara", _request);
            }
        } else {
            Next();
        }
    }

    #endregion

    //-----------------------------------------------
    // UI_Talkの入力を受け取る.(外からInputできない状態でも継続して良いもの.全部ではない.)
    //  - 音声制御.
    //-----------------------------------------------
    public void NotifyOnButton(GameObject buttonObj) {
        // Public entry point for button input routed to this UI from elsewhere.
        OnButton(buttonObj);
    }

    /// <summary>
    /// Replaces any current location object and parents the new one under InGameManager or, failing
    /// that, OutGameManager at DefaultLocationPosition. Its child named BGCamera, when present,
    /// renders into a fresh render texture, and m_TextureBG shows that texture in either case.
    /// </summary>
    public void InstantiateLocationObject(GameObject prefab) {
        DestroyLocationObject();
        this.locationPrefabObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
        if (InGameManager.IsValid()) {
            this.locationPrefabObject.transform.parent = InGameManager.I.transform;
        } else if (OutGameManager.IsValid()) {
            this.locationPrefabObject.transform.parent = OutGameManager.I.transform;
        }
        this.locationPrefabObject.transform.localPosition = DefaultLocationPosition;
        this.locationPrefabObject.transform.localScale = Vector3.one;
        
        {
            var bgCameraTransform = this.locationPrefabObject.transform.FindChild("BGCamera");
            var bgCamera = (bgCameraTransform != null) ? bgCameraTransform.GetComponent<Camera>() : null;
            CreateRenderTexture();
            if(bgCamera != null) {
                var rect = bgCamera.rect;
                bgCamera.targetTexture = this.bgRenderTexture;
                // なんかRectが壊れるのでバックアップ復帰...
                bgCamera.rect = rect;
            }    
            this.m_TextureBG.mainTexture = this.bgRenderTexture;
        }
    }

    /// <summary>
    /// Also clears m_TextureBG's texture.
    /// </summary>
    public void DestroyLocationObject() {
        if(null != this.locationPrefabObject) {
            Destroy(this.locationPrefabObject);
        }
        this.locationPrefabObject = null;
        this.m_TextureBG.mainTexture = null;
    }

    private void OnButton(GameObject buttonObj) {
        switch (buttonObj.name) {
            // Skip walks the commands from the current one. BGM commands are only remembered, so
            // just the last one passed is played, once, after the loop. Every other command's Skip
            // runs, and the first to return false stops the loop at its own index and is left to
            // call Next itself. The index steps past each command handled, and reaching the end
            // closes the scene.
            case "Button Skip Talk":
                {
                    m_HasTalkSkiped = true;

                    // LINQ's Skip starts the sequence at the current command itself, so the
                    // command now waiting is included.
                    var skip = m_Commands.Skip(m_CommandIndex);
                    Command_BGM last = null;
                    foreach (var command in skip) {
                        ApplyEmotion(Target.ALL,EmoType.NONE);
                        if(command as Command_BGM != null) {
                            last = (Command_BGM)command;
                        }else if(command.Skip() == false) {
                            break;
                        }
                        m_CommandIndex += 1;
                    }
                    
                    if(last != null) {
                        last.Play();
                        last = null;
                    }

                    if (m_CommandIndex >= m_Commands.Count) { Close(); }
                }
                break;
            case "Sprite Window BG":
            default:
                // Taps are ignored before the first command and after the last. Otherwise the
                // current command's OnPress decides, and only when it returns true are emotions
                // cleared, the panel scroll reset and Next called.
                if (0 <= this.m_CommandIndex && this.m_CommandIndex < this.m_Commands.Count) {
                    if (m_Commands[m_CommandIndex].OnPress()) {
                        ApplyEmotion(Target.ALL, EmoType.NONE);
                        Util.ClearPanelScroll(this.m_TalkList, Vector3.zero);
                        Next();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// アップデートオープンウィンドウ
    /// </summary>
    public void OpenRecommendUpdate(System.Action onComplete)
    {
        // Shows an OK dialog with a common warning message and runs onComplete whatever result the
        // dialog returns.
        var message = MessageManager.I.GetMessage(Message.Common_msg.WARN_SCRIPT_NO_COMPATIBLE);

        var openCallback = new System.Action<Dialog.Result>(sel =>
        {
            onComplete();
        });
        UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, openCallback);
    }

    /// <summary>
    /// コマンドリストインポート
    /// </summary>
    private void Import(string file_name, System.Action<string> onComplete) {
        string path = "Event/" + file_name + ".txt";
        string text = string.Empty;

        var loadRequested = new System.Action<AssetModel>(asset =>
        {
            string loadedText = (asset.asset as TextAsset == null) ? string.Empty : (asset.asset as TextAsset).text ?? string.Empty;
            text = loadedText.Clone() as string;
            asset.UnloadAssetBundle(true);
            if (onComplete != null) {
                onComplete(text);
            }
        });
        ResourceManager.I.LoadAsyncRequest(path, this, loadRequested);
    }

    public static CommandBase CreateInstanceCommand(string command)
    {
        // Nested types are found by their runtime name "UI_Talk+Command_<NAME>", so "TALK" maps to
        // Command_TALK. The match is case-sensitive, and an unknown name returns null.
        var type = System.Type.GetType("UI_Talk+Command_" + command);
        if (type == null) { return null; }
        return System.Activator.CreateInstance(type) as CommandBase;
    }

    private void ParseEventData(string text, System.Action onComplete)
    {
        // Lines are split on '\n' and trimmed, which also drops a trailing '\r'. Blank lines are
        // skipped, and every other line is split on commas, with field 0 naming the command.
        // "NAME,L,Guide" creates Command_NAME with args ["NAME","L","Guide"].
        string[] lines = text.Split('\n');

        int line = 0;
        string command_name = string.Empty;

        bool hasImportantCommand = false;
        bool hasInvalidCommand = false;

        try
        {
            foreach (string buffer in lines)
            {
                string buffer_trim = buffer.Trim();
                if (buffer_trim.Length <= 0) { continue; }

                string[] param = buffer_trim.Split(',');
                var args = new List<string>(param);
                command_name = args[0];

                var type = System.Type.GetType("UI_Talk+Command_" + command_name);
                // An unknown command name, or a line with too few fields for its Setup, throws
                // here. The catch below then ends parsing at that line and counts the script as
                // holding an invalid command: commands already added are kept and the rest of the
                // file is not read.
                var command = System.Activator.CreateInstance(type) as CommandBase;
                command.owner = this;
                command.Setup(args);
                if (command.IsImportant) { hasImportantCommand = true; }
                if (command.IsValid)
                {
                    m_Commands.Add(command);
                }
                else
                {
                    hasInvalidCommand = true;
                }
            }
        }
        catch(System.Exception e)
        {
            hasInvalidCommand = true;
        }
        // The script runs when every line parsed and was valid, or when it holds an EVENT even
        // though some lines failed. Otherwise the frontal collider is released, a warning dialog
        // opens, and the scene closes once the dialog is dismissed.
        if (hasInvalidCommand == false || hasImportantCommand == true)
        {
            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            UIManager.I.CommonUI.FrontalCollider = false;
            this.OpenRecommendUpdate(() =>
            {
                this.Close();
            });
        }
    }

    //-----------------------------------------------
    // Asset ロード.

    // Assetの順次読み込み用パスリストの取得.(nullならロード対象無し.)
    private void LoadAsync(List<CommandBase> commands, System.Action onComplete)
    {
        // Gathers every command's asset paths in script order. Null or empty lists are skipped,
        // and a path reported twice is listed twice.
        var paths = new List<string>();
        foreach (var command in commands)
        {
            var buffer = command.GetAssetPaths();
            if (buffer == null || buffer.Count <= 0) { continue; }
            paths.AddRange(buffer);
        }
        LoadAsync(paths, onComplete);
    }

    private void LoadAsync(List<string> paths, System.Action onComplete)
    {
        var loadRequested = new System.Action<AssetsModel>(assets =>
        {
            // On a load error the player chooses between retrying with the same paths and leaving
            // for the fatal out-game scene; onComplete runs only after a successful load.
            if (assets.Error != App.Network.Error.None)
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, sel =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        LoadAsync(paths, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }
            // The results replace m_Resource, and the Play methods later look assets up through
            // Load by the same path strings.
            this.m_Resource = assets.results;
            if (onComplete != null)
            {
                onComplete();
            }
        });
        ResourceManager.I.LoadAsyncRequest(paths, this, loadRequested);
    }

    private Object Load(string path)
    {
        // Commands never load on demand here: a path that no GetAssetPaths reported returns null.
        if (!this.m_Resource.ContainsKey(path))
        {
            return null;
        }
        return this.m_Resource[path].asset;
    }
}

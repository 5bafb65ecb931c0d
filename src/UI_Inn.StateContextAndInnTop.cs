/*
 * Loads the inn room and weapon shop scenes and tears them down again. It also runs the inn's
 * screens through a small state machine keyed by the State enum. StateContext.ChangeState records
 * the previous and current state and lets the active State_Base close, which may animate over
 * time. Only after that close finishes does it hide every place panel and build the next state
 * object by reflection. State_InnEnter plays the room's entry animation, then hands over to
 * State_InnTop or to a pending initial state. State_InnTop slides menus and characters in and out,
 * reorders the four character placement slots from button input, and creates tutorial talks and
 * fingers that it destroys again when it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Inn : UIController
{
    /// <summary>
    /// Coroutine that loads each scene only when its instance is missing. It waits for the room by
    /// yielding once per frame until the load callback runs. It issues the shop request and returns
    /// without waiting for it, so the shop can still be loading when this finishes and callers must
    /// rely on m_bShopLoaded or m_WeaponShop.
    /// </summary>
    IEnumerator LoadAsyncBG_Impl()
    {
        // ロードフラグレイズ
        if (m_InnBG == null)
        {
            // The callback lambda captures bgLoading, and clearing it there is what ends the yield
            // loop below.
            bool bgLoading = true;
            // Stays false until the callback has finished building the room, and Cleanup only
            // destroys m_InnBG while it is true.
            m_bRoomLoaded = false;
            Singleton<ResourceManager>.I.LoadAsyncRequest("OutGame/MyRoom/myroom.prefab", this, (asset) =>
            {
                bgLoading = false;
                m_InnBG = UnityEngine.Object.Instantiate(asset.asset) as GameObject;
                m_InnBGRenderers = m_InnBG.GetComponentsInChildren<Renderer>();
                m_InnBGAnimation = m_InnBG.GetComponentInChildren<Animation>();
                m_InnBG.transform.parent = Singleton<OutGameManager>.I.transform;
                m_InnBG.transform.localScale = Vector3.one;
                m_InnBG.transform.localPosition = Vector3.zero;
                // The first camera in the order GetComponentsInChildren returns becomes the
                // background camera and the last becomes the player camera. With a single camera
                // in the prefab both fields would hold the same camera.
                List<Camera> camera_list = new List<Camera>(m_InnBG.GetComponentsInChildren<Camera>());
                m_InnBGCamera = camera_list.First();
                m_InnPlayerCamera = camera_list.Last();
                // The room starts hidden, and the states switch the cameras on when they open.
                m_InnBG.gameObject.SetActive(false);
                // Builds the four placement slots. Slot i starts with m_Index and m_PlacementIndex
                // both equal to i, and its empty parent object sits at the entry position under
                // the room.
                for (int i = 0; i < 4; i++)
                {
                    CharacterInfo characterInfo = new CharacterInfo();
                    characterInfo.m_Index = characterInfo.m_PlacementIndex = i;
                    GameObject obj = new GameObject();
                    obj.transform.parent = m_InnBG.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = CharacterInfo.PosTopCharaIn;
                    obj.name = "CharacterParent" + i;
                    characterInfo.m_CharacterParent = obj;

                    m_InnCharacterInfos.Add(characterInfo);
                }
                // Set only after all four slots exist, so a true flag means the room and its slot
                // parents are complete.
                m_bRoomLoaded = true;
            }, true, false, true);
            while (bgLoading) yield return null;
        }
        // ロードフラグレイズ
        if (m_WeaponShop == null)
        {
            m_bShopLoaded = false;
            // Cleared before each fresh shop load, so a new shop instance does not see a weapon
            // left from a previous one.
            Singleton<GlobalDataManager>.I.m_LastEnhancedWeapon = null;
            Singleton<ResourceManager>.I.LoadAsyncRequest("OutGame/WeaponShop/weaponshop_v3.prefab", this, (asset) =>
            {
                GameObject shopInstance = UnityEngine.Object.Instantiate(asset.asset) as GameObject;
                shopInstance.transform.parent = Singleton<OutGameManager>.I.transform;
                shopInstance.transform.localScale = Vector3.one;
                // The shop shares the room's parent but sits 50 units along x, so the two scenes
                // do not overlap.
                shopInstance.transform.localPosition = Vector3.right * 50.0f;
                shopInstance.AddComponent<MaterialDisposer>();
                m_WeaponShop = shopInstance.GetComponent<UI_WeaponShop>();
                m_WeaponShop.gameObject.SetActive(false);
                m_bShopLoaded = true;
            }, true, false, true);
        }
    }

    /// <summary>
    /// Textures are unloaded while the renderer array is still held, then the resource manager
    /// releases everything requested with this as owner. Instances are destroyed only if their load
    /// callback has already set the flag, and the UI prefab goes last.
    /// </summary>
    public void Cleanup()
    {
        CleanUpBGMaterial();
        Singleton<ResourceManager>.I.Unload(this);
        if (m_bShopLoaded)
        {
            UnityEngine.Object.Destroy(m_WeaponShop.gameObject);
            m_WeaponShop = null;
        }
        if (m_bRoomLoaded)
        {
            UnityEngine.Object.Destroy(m_InnBG.gameObject);
            m_InnBG = null;
        }
        DestroyUIPrefab();
    }


    /// <summary>
    /// Destroys any existing talk first, but does not store the new one in m_SimpleTalk. A caller
    /// must assign it there for DestroySimpleTalk to remove it later.
    /// </summary>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        DestroySimpleTalk();

        var simpeTalkPrefab = Resources.Load("UI/Prefabs/UI_SimpleTalk");
        GameObject dupPanel = UnityEngine.Object.Instantiate(simpeTalkPrefab) as GameObject;
        dupPanel.transform.parent = parent.transform;
        dupPanel.transform.localScale = UnityEngine.Vector3.one;

        var simpleTalk = dupPanel.GetComponent<UI_SimpleTalk>();
        return simpleTalk;
    }

    private void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            UnityEngine.Object.Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// Unloads the main texture of every material on the cached room renderers. Nulling the array
    /// afterwards makes a second call do nothing.
    /// </summary>
    private void CleanUpBGMaterial()
    {
        if (m_InnBGRenderers != null)
        {
            foreach (Renderer renderer in m_InnBGRenderers)
            {
                foreach (Material material in renderer.materials)
                {
                    Resources.UnloadAsset(material.mainTexture);
                }
            }
        }
        m_InnBGRenderers = null;
    }

    #region ステート

    /// <summary>
    /// ステート用コンテキスト
    /// </summary>
    public class StateContext : UIInnStateContext<State_Base>
    {
        /// <summary>
        /// The UI_Inn whose panels are toggled and which is handed to each new state.
        /// </summary>
        public UI_Inn owner;
        /// <summary>
        /// Holds the state being left, so the next state's Open can choose its entry animation from
        /// it.
        /// </summary>
        public State m_OldState;
        public State m_CurrentState;

        /// <summary>
        /// Both enum fields are updated before the close starts, even when that close is
        /// asynchronous. For example, going from InnEnter to InnTop gives m_OldState = InnEnter, so
        /// InnTop's Open plays the slide-in. Any exception raised while calling Close or the
        /// immediate setup is logged, and while the old state object is still set both enum fields
        /// are restored, so this method does not throw.
        /// </summary>
        public void ChangeState(State state)
        {
            State_Base prevState = State;
            State prevOldState = m_OldState;
            m_OldState = m_CurrentState;
            m_CurrentState = state;

            try
            {
                // State is the active state object held by the base context. It is null on the
                // first change, so setup happens immediately then.
                if (State != null)
                {
                    State.Close(state, () =>
                    {
                        this.SetupState(state);
                    });
                }
                else
                {
                    this.SetupState(state);
                }
            }
            catch (Exception e)
            {
                if (State == prevState)
                {
                    m_CurrentState = m_OldState;
                    m_OldState = prevOldState;
                }
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Every place panel is hidden here so that each state's Open only has to enable its own.
        /// The class is found from the enum name: State.InnTop becomes "UI_Inn+State_InnTop", the
        /// nested class, so every enum member needs a matching nested State_ class.
        /// </summary>
        private void SetupState(State state)
        {
            owner.m_PlaceInnTop.SetActive(false);
            owner.m_PlaceInnCardEdit.SetActive(false);
            owner.m_PlaceInnWeaponEdit.SetActive(false);
            owner.m_PlaceWeapon.SetActive(false);
            owner.m_PlaceWeaponTop.SetActive(false);
            owner.m_PlaceWeaponCreate.SetActive(false);
            owner.m_PlaceWeaponSell.SetActive(false);
            owner.m_PlaceWeaponTrade.SetActive(false);
            owner.m_PlaceCardTrade.SetActive(false);
            owner.m_PlaceCardTradeExec.SetActive(false);

            Type t = Type.GetType("UI_Inn+State_" + state);
            State_Base nextState = Activator.CreateInstance(t) as State_Base;

            // Every Open reads owner, so it must be set before the object becomes the current
            // state.
            nextState.owner = owner;
            State = nextState;

        }
    }

    /// <summary>
    /// ステート基底クラス
    /// </summary>
    public class State_Base : UIInnState
    {
        public UI_Inn owner;

        /// <summary>
        /// These input hooks do nothing by default, and a state overrides only the ones it handles.
        /// </summary>
        virtual public void OnButton(GameObject buttonObj) { }
        virtual public void OnButtonPress(GameObject buttonObj) { }
        virtual public void OnButtonRelease(GameObject buttonObj) { }
        virtual public void OnButtonDragOut(GameObject buttonObj) { }

        /// <summary>
        /// Entering a state always runs its Open.
        /// </summary>
        public override void OnEnter()
        {
            Open();
        }

        virtual public void Open()
        {
        }

        /// <summary>
        /// Finishes at once by default. An override that animates must still end by calling
        /// onComplete or base.Close, or the next state is never set up.
        /// </summary>
        virtual public void Close(State nextState, Action onComplete)
        {
            if (onComplete != null)
                onComplete();
        }
    }

    /// <summary>
    /// ステート：なし
    /// </summary>
    public class State_None : State_Base
    {
    }

    /// <summary>
    /// ステート：宿屋ルームでターゲットカメラ接近
    /// </summary>
    public class State_InnEnter : State_Base
    {
        /// <summary>
        /// Hides the top and bottom menus and shows the room camera with the shop camera off. When
        /// a different initial state is pending, it jumps straight there and resets initialState so
        /// later entries take the normal path. The IN animation then plays with an empty callback.
        /// Otherwise every slot goes back to its own index before the animation, and InnTop starts
        /// when it ends.
        /// </summary>
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
            owner.m_PlaceInn.SetActive(true);
            owner.m_InnBGCamera.gameObject.SetActive(true);
            owner.m_WeaponShop.SetCameraActive(false);
            
            // 初期ステート確認
            if (owner.initialState != State.InnEnter)
            {
                owner.m_StateContext.ChangeState(owner.initialState);
                owner.initialState = State.InnEnter;
                owner.PlayAnimation(owner.m_InnBGAnimation, "IN", () =>
                {
                });
            }
            else
            {
                // Valid characters sort by m_Index and the others by the list count (4), which
                // places them last. Whatever that order is, the loop gives each entry
                // m_PlacementIndex = m_Index, which undoes any rotation made on the top screen.
                var charaTable = from w in owner.m_InnCharacterInfos orderby (w.IsValid()) ? w.m_Index : owner.m_InnCharacterInfos.Count select w;
                foreach (var v in charaTable.Select((v, i) => new { v, i }))
                {
                    v.v.m_PlacementIndex = v.v.m_Index;
                }

                // アニメーション開始
                owner.PlayAnimation(owner.m_InnBGAnimation, "IN", () =>
                {
                    owner.m_StateContext.ChangeState(State.InnTop);
                });
            }
        }
    }

    /// <summary>
    /// ステート：宿屋トップ
    /// </summary>
    public partial class State_InnTop : State_Base
    {
        /// <summary>
        /// Holds the single finger used for the weapon buttons. It is separate from the list of
        /// deck edit fingers, and CloseImp destroys both.
        /// </summary>
        private GameObject m_TutorialFinger;
        private UI_SimpleTalk m_SimpleTalk;

        List<GameObject> m_TutorialFingers = new List<GameObject>();

        /// <summary>
        /// Shows the room, both cameras, the top menus and a fully transparent background sprite.
        /// It then sets up the command menu and moves characters onto the Player layer. After that
        /// it may play the slide-in, and last it runs the tutorial talks, which come before the
        /// fingers.
        /// </summary>
        public override void Open()
        {
            // Camera MyRoom上にアクティブなエフェクトが残っているので強制削除.
            var blureffectMyRoom = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
            // Removes any BlurEffect still on the room camera before the screen is shown.
            if(blureffectMyRoom != null)
            {
                GameObject.Destroy(blureffectMyRoom);
            }

            // シーン遷移済みフラグ破棄
            owner.DidCalledChangeScene = false;
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            owner.m_InnSpriteBG.gameObject.SetActive(true);
            owner.m_InnSpriteBG.alpha = 0.0f;
            owner.m_PlaceInn.SetActive(true);
            owner.m_PlaceInnTop.SetActive(true);
            owner.m_InnBGCamera.gameObject.SetActive(true);
            owner.m_InnPlayerCamera.gameObject.SetActive(true);
            owner.m_WeaponShop.SetCameraActive(false);
            owner.SetOverAll(false);

            // コンポーネントシステム
            UpdateInnTopView();
            // コマンドメニュー表示
            if (owner.MenuInnTop != null)
                owner.MenuInnTop.Setup();

            // レイヤー変更
            foreach (CharacterInfo chara in owner.m_InnCharacterInfos)
            {
                if (chara.m_Character != null)
                {
                    Util.SetLayerInChildren(chara.m_Character.transform, "Player");
                }
            }

            // カメラ演出
            float t = 0.7f;
            // The slide-in runs only when arriving from None, InnEnter or the edit and trade
            // states. Coming from any other state leaves the menus and characters where they are.
            // SetOverAll is turned on for the slide-in and turned off again only by the deck edit
            // tween's oncomplete.
            if (owner.m_StateContext.m_OldState == State.None ||
                owner.m_StateContext.m_OldState == State.InnEnter ||
                owner.m_StateContext.m_OldState == State.InnWeaponEdit ||
                owner.m_StateContext.m_OldState == State.CardTrade ||
                owner.m_StateContext.m_OldState == State.CardTradeExec ||
                owner.m_StateContext.m_OldState == State.InnCardEdit)
            {
                Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1f);
                owner.SetOverAll(true);
                System.Action completeCallback = delegate ()
                {
                    owner.SetOverAll(false);
                };
                if (owner.MenuInnTop != null)
                {
                    // Each element starts off screen at x = -960, or +960 for the weapon pivot,
                    // and tweens to x = 0 over 0.7 seconds with easeOutQuad.
                    owner.MenuInnTop.PivotButtonDeckEdit.transform.localPosition = new Vector3(-960.0f, 0f);
                    iTween.MoveTo(owner.MenuInnTop.PivotButtonDeckEdit, iTween.Hash("x", 0f, "islocal", true, "time", t, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", completeCallback));
                }
                if (owner.MenuWeaponTop != null)
                {
                    owner.MenuInnTop.PivotButtonWeapon.transform.localPosition = new Vector3(960.0f, 0f);
                    iTween.MoveTo(owner.MenuInnTop.PivotButtonWeapon, iTween.Hash("x", 0f, "islocal", true, "time", t, "easetype", iTween.EaseType.easeOutQuad));
                }
                owner.m_PlaceInnTopUserInfo.transform.localPosition = new Vector3(-960.0f, 0f);
                iTween.MoveTo(owner.m_PlaceInnTopUserInfo, iTween.Hash("x", 0f, "islocal", true, "time", t, "easetype", iTween.EaseType.easeOutQuad));
                // Only slots that hold a spawned character walk, each to the stand position of its
                // current placement.
                foreach (CharacterInfo info in owner.m_InnCharacterInfos)
                {
                    if (info.m_Character != null)
                        owner.WalkCharacter(info, CharacterInfo.CharaStandPosTable[info.m_PlacementIndex], t);
                }
            }

            TutorialInnTopDescription();

            // グッドジョブ会話処理
            TutorialSimpleTalk();

            // チュートリアルフィンガー
            TutorialFinger();
        }

        /// <summary>
        /// Installs a scene change hook that marks DidCalledChangeScene before continuing, and Open
        /// clears that mark on return. The close runs as a coroutine on owner because the state
        /// object cannot run one itself.
        /// </summary>
        public override void Close(State nextState, Action onComplete)
        {
            Singleton<OutGameManager>.I.m_OnChangeScene = delegate(System.Action oncomplete)
            {
                owner.DidCalledChangeScene = true;
                oncomplete();
            };

            owner.StartCoroutine(CloseImp(nextState, onComplete));
        }

        /// <summary>
        /// For the three edit and trade targets, it reverses the slide-in over 1 second and walks
        /// every slot out, including empty ones, then waits that second. Other targets skip
        /// straight to cleanup. Fingers and the talk are always destroyed before base.Close lets
        /// the context set up the next state.
        /// </summary>
        IEnumerator CloseImp(State nextState, Action onComplete)
        {
            // 他シーンに移動する可能性のあるボタンは完了まで押せないようにしておく
            if (nextState == State.InnCardEdit || nextState == State.InnWeaponEdit || nextState == State.CardTrade)
            {
                Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(1f);

                if (owner.MenuInnTop.PivotButtonDeckEdit != null)
                {
                    owner.MenuInnTop.PivotButtonDeckEdit.transform.localPosition = Vector3.zero;
                    iTween.MoveTo(owner.MenuInnTop.PivotButtonDeckEdit, iTween.Hash("x", -960f, "islocal", true, "time", 1f, "easetype", iTween.EaseType.easeOutQuad));
                }
                if (owner.MenuInnTop.PivotButtonWeapon != null)
                {
                    owner.MenuInnTop.PivotButtonWeapon.transform.localPosition = Vector3.zero;
                    iTween.MoveTo(owner.MenuInnTop.PivotButtonWeapon, iTween.Hash("x", 960f, "islocal", true, "time", 1f, "easetype", iTween.EaseType.easeOutQuad));
                }
                owner.m_PlaceInnTopUserInfo.transform.localPosition = Vector3.zero;
                iTween.MoveTo(owner.m_PlaceInnTopUserInfo, iTween.Hash("x", -960f, "islocal", true, "time", 1f, "easetype", iTween.EaseType.easeOutQuad));
                foreach (CharacterInfo info in owner.m_InnCharacterInfos)
                {
                    owner.WalkCharacter(info, CharacterInfo.PosTopCharaOut, 1f);
                }
                yield return new WaitForSeconds(1f);
            }

            foreach (var obj in m_TutorialFingers)
            {
                GameObject.Destroy(obj);
            }
            m_TutorialFingers.Clear();
            if (m_TutorialFinger != null)
            {
                UnityEngine.Object.Destroy(m_TutorialFinger);
                m_TutorialFinger = null;
            }

            DestroySimpleTalk();

            base.Close(nextState, onComplete);
        }

        /// <summary>
        /// The L button calls RotationCharacterPlacement with true and the R button calls it with
        /// false.
        /// </summary>
        public override void OnButton(GameObject buttonObj)
        {
            switch (buttonObj.name)
            {
                case "Button Character Rotation L":
                    this.RotationCharacterPlacement(true);
                    break;
                case "Button Character Rotation R":
                    this.RotationCharacterPlacement(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles a drag that starts on one character select button and ends over another. The
        /// pressed button's number gives the source slot, and UICamera.lastHit gives the target.
        /// For example, pressing "Button Character Select 2" and releasing over "Button Character
        /// Select 0" gives source 2 and target 0. Releasing over anything whose name does not parse
        /// as a number does nothing.
        /// </summary>
        public override void OnButtonRelease(GameObject buttonObj)
        {
            if (!buttonObj.name.Contains("Button Character Select "))
                return;
            RaycastHit hit = UICamera.lastHit;
            if (hit.collider == null)
                return;
            if (hit.collider.gameObject == null)
                return;
            string selectString = buttonObj.name.Replace("Button Character Select ", string.Empty);
            int selectIndex = 0;
            if (!int.TryParse(selectString, out selectIndex))
                return;
            CharacterInfo srcInfo = owner.GetCharacterInfoByPlacementIndex(selectIndex);

            string tgtString = hit.collider.gameObject.name.Replace("Button Character Select ", string.Empty);
            int tgtIndex = 0;
            if (!int.TryParse(tgtString, out tgtIndex))
                return;
            CharacterInfo tgtInfo = owner.GetCharacterInfoByPlacementIndex(tgtIndex);

            // The release is ignored while the source character is not idle or its parent is still
            // running the "walk" tween.
            if (srcInfo.m_Character != null && !(srcInfo.m_Character.StateContext.CurrentState is CharacterStateIdle))
                return;
            if (srcInfo.m_CharacterParent != null && iTween.IsRunningByName(srcInfo.m_CharacterParent, "walk"))
                return;

            // Releasing on the same slot makes the front character emote, or swaps a valid
            // non-front character into slot 0.
            if (srcInfo.m_PlacementIndex == tgtInfo.m_PlacementIndex) // 選択キャラクターと押したボタンのキャラクターが一致
            {
                if (srcInfo.m_PlacementIndex == 0) // 一番手前のキャラクター
                {
                    owner.CharacterEmotion(0);
                }
                else if (srcInfo.IsValid())
                {
                    this.ReplaceCharacterPlacement(srcInfo, owner.GetCharacterInfoByPlacementIndex(0));
                }
            }
            else // 選択キャラクターと押したボタンのキャラクターが異なる
            {
                // Different slots turn into a single rotation call. When the target's stand
                // position has a larger x than the source's, it rotates the same way as the L
                // button, and otherwise the same way as the R button.
                var distance = CharacterInfo.CharaStandPosTable[tgtInfo.m_PlacementIndex] - CharacterInfo.CharaStandPosTable[srcInfo.m_PlacementIndex];
                this.RotationCharacterPlacement(distance.x > 0);
            }
        }

        #region 各種ツールチュートリアル用処理

        private void TutorialInnTopDescription()
        {
        }

        /// <summary>
        /// Unlike the outer method, this one keeps the talk in this state's m_SimpleTalk, so
        /// CloseImp can remove it. Only one talk lives at a time, because each call destroys the
        /// previous one.
        /// </summary>
        private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
        {
            DestroySimpleTalk();

            var simpeTalkPrefab = Resources.Load("UI/Prefabs/UI_SimpleTalk");
            GameObject dupPanel = UnityEngine.Object.Instantiate(simpeTalkPrefab) as GameObject;
            dupPanel.transform.parent = parent.transform;
            dupPanel.transform.localScale = UnityEngine.Vector3.one;

            m_SimpleTalk = dupPanel.GetComponent<UI_SimpleTalk>();
            return m_SimpleTalk;
        }

        private void DestroySimpleTalk()
        {
            if (m_SimpleTalk != null)
            {
                UnityEngine.Object.Destroy(m_SimpleTalk.gameObject);
                m_SimpleTalk = null;
            }
        }

        /// <summary>
        /// Each of the three talks appears while its tutorial step is active and its save flag is
        /// still unset. The flag is set only in the talk's close callback, so a talk keeps
        /// returning until the player closes it. If several conditions hold, each later talk
        /// destroys the earlier one.
        /// </summary>
        private void TutorialSimpleTalk()
        {
            // デッキ編集画面から遷移後または初回の場合のウィンドウ表示
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial()
                    && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_deck_edit"))
            {
                var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

                var openInfo = new UI_SimpleTalk.OpenInfo();
                var pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_GOTO_DECK_2);
                pageInfo.SetCharacter(10400010);
                openInfo.m_PageInfos.Add(pageInfo);

                simpleTalk.Open(openInfo, () =>
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_deck_edit");
                    DestroySimpleTalk();
                });
            }

            // ポータル画面から遷移後のテレパスウィンドウ表示
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToPortalTutorial()
               && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("goto_portal"))
            {
                Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
                var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

                var openInfo = new UI_SimpleTalk.OpenInfo();
                var pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_PORTAL_GOTO_PORTAL);
                pageInfo.SetCharacter(10400010);
                openInfo.m_PageInfos.Add(pageInfo);

                simpleTalk.Open(openInfo, () =>
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("goto_portal");
                    DestroySimpleTalk();
                });
            }

            // 強化編集画面のテレパスウィンドウ表示
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial()
               && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("weapon_enhance"))
            {
                Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
                var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

                var openInfo = new UI_SimpleTalk.OpenInfo();
                var pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_ENHANCE);
                pageInfo.SetCharacter(20600000);
                openInfo.m_PageInfos.Add(pageInfo);

                simpleTalk.Open(openInfo, () =>
                        {
                            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("weapon_enhance");
                            DestroySimpleTalk();
                        });
            }
        }

        /// <summary>
        /// CreateFinger instantiates the finger prefab at the origin of the given parent at unit
        /// scale.
        /// </summary>
        private void TutorialFinger()
        {
            Func<GameObject, GameObject> CreateFinger = (parent) =>
            {
                var fingerPrefab = Resources.Load("UI/Prefabs/UI_Finger");
                GameObject dupPanel = UnityEngine.Object.Instantiate(fingerPrefab) as GameObject;
                dupPanel.transform.parent = parent.transform;
                dupPanel.transform.localScale = UnityEngine.Vector3.one;
                dupPanel.transform.localPosition = UnityEngine.Vector3.zero;
                return dupPanel;
            };

            // デッキ編集ボタン
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial())
            {
                // Deck edit fingers go into the list, so they never replace the single weapon
                // finger.
                m_TutorialFingers.Add(CreateFinger(owner.MenuInnTop.ButtonDeckEdit.gameObject));
            }

            // 未ソウルボードチュートリアル中にボタンが消えていたら最初からやり直し.
            if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd()
               && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("unit_soulboard_learn_end"))
            {
                // If the soul board tutorial has not ended and learn_end was never recorded, all
                // five flags are cleared. That includes unit_soulboard_start, so the check below
                // then always passes and the tutorial starts over from its talk.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("unit_soulboard_start");            // ソウルボード開始処理
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("unit_soulboard_learn");           // ソウルボードラーンSTART(プレイヤーが押した時)
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("unit_soulboard_end");             // ソウルボード終了(デバッグボタンを押した時)
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("unit_soulboard_learn_start");      // ソウルボードラーンSTART(ソウルボード画面から戻ってきた時)
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("unit_soulboard_learn_end");        // ソウルボードラーンEND(戻ってきて、吹き出しテキスト送り最終あと)
            }
            // ソウルボードチュートリアル
            if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd()
                    && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("unit_soulboard_start"))
            {
                var simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

                var openInfo = new UI_SimpleTalk.OpenInfo();
                var pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_GOTO_SOUL);
                pageInfo.SetCharacter(20600000);
                openInfo.m_PageInfos.Add(pageInfo);

                // Closing the talk records the start flag, destroys the talk and any weapon
                // finger, and then has the menu point a finger at the soul board button.
                simpleTalk.Open(openInfo, () =>
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("unit_soulboard_start");

                    DestroySimpleTalk();

                    // 一度閉じているかもしれないため消す
                    if (m_TutorialFinger != null)
                    {
                        UnityEngine.Object.Destroy(m_TutorialFinger.gameObject);
                        m_TutorialFinger = null;
                    }

                    // ソウルボードボタンを指し示す
                    Singleton<OutGameManager>.I.Menu.UIFingerCreateFinger(this.owner.m_InnUnitBar.m_ButtonSoulBoard.gameObject, true, true, true, 0f, 0f, string.Empty);
                });
            }

            // 武器装備ボタン
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial())
            {
                // Only one weapon finger is kept. When both the equip and enhance steps are
                // active, the enhance finger on the menu's weapon button replaces the equip
                // finger.
                if (m_TutorialFinger != null)
                {
                    UnityEngine.Object.Destroy(m_TutorialFinger.gameObject);
                    m_TutorialFinger = null;
                }
                m_TutorialFinger = CreateFinger(owner.m_InnUnitBar.m_ButtonChangeWeapon.gameObject);
            }
            // 武器強化ボタン
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
            {
                if (m_TutorialFinger != null)
                {
                    UnityEngine.Object.Destroy(m_TutorialFinger.gameObject);
                    m_TutorialFinger = null;
                }
                m_TutorialFinger = CreateFinger(owner.MenuInnTop.ButtonWeapon.gameObject);
            }
        }
        #endregion
    }
    #endregion
}

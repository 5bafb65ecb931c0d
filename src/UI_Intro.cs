/*
 * Runs the intro shown before the first quest: it prepares the account and quest data, then plays
 * a text prologue and a cut scene before handing over to the in-game scene. Open clears the
 * generated-quest token and loads three intro assets. RequestNext then chains server requests:
 * registration when there is no account token, otherwise the deck, world, area, quest-list and
 * quest-generation calls. Each request stores its result in the GlobalDataManager singleton and,
 * on error, asks Yes/No, where Yes retries and No goes to the Fatal out-game scene. Once a quest
 * exists, m_StateContext runs State_Prologue, State_CutScene and State_Exit, each switched from a
 * fade-completion callback. Clicks on "Collider BG" reach the current state, which may offer a
 * skip dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イントロ(UI).
/// </summary>
public class UI_Intro : UIController 
{
    /// <summary>
    /// 状態インデックス.
    /// </summary>
    public enum StateIndex
    {
        /// <summary>
        /// Member names must match the nested State_ classes exactly, because CreateState builds
        /// the type name from the enum value's name; Prologue resolves to State_Prologue.
        /// </summary>
        Prologue = 0,   /// 本編前文章パート.
        CutScene,       /// カットシーンパート.
        Exit,           /// 終了通知.
    }

    /// <summary>
    /// 追加データロードパス - 本編前文章用.
    /// </summary>
    private const string pathPrologue = "OutGame/OpeningText/Opening_text02.prefab";

    /// <summary>
    /// 追加データロードパス - カットシーン用.
    /// </summary>
    private const string pathCutScene = "CutScene/Prefabs/CutScene_0000.prefab";

    /// <summary>
    /// 追加データロードパス - カットシーン用.
    /// </summary>
    private const string pathLightMapTex = "CutScene/Textures/CutScene_0000_LightMapFar.exr";

    /// <summary>
    /// 状態コンテキスト.
    /// </summary>
    private UIStateContext<State_Base> m_StateContext = new UIStateContext<State_Base>();

    /// <summary>
    /// 状態生成.
    /// </summary>
    /// <param name="stateIndex"></param>
    /// <returns></returns>
    public State_Base CreateState(StateIndex stateIndex)
    {
        // Starts as null so that any failure in the try block ends with null being returned rather
        // than an exception reaching the caller.
        State_Base state = null;
        try
        {
            // '+' is the runtime separator for nested type names, so StateIndex.CutScene gives
            // "UI_Intro+State_CutScene".
            Type type = Type.GetType("UI_Intro+State_" + stateIndex);
            // If GetType finds nothing, or the instance is not a State_Base, the exception raised
            // here or on the next line is swallowed by the empty catch, and null comes back.
            state = Activator.CreateInstance(type) as State_Base;
            // owner gives the state access to this controller's m_StateContext and CreateState.
            // The states use these to install the next state from their own callbacks.
            state.owner = this;
        }
        catch (Exception)
        {
        }

        // Callers assign this result directly to CurrentState, so a null leaves the context
        // without a state; OnButton checks for that case.
        return state;
    }

    /// <summary>
    /// 毎フレーム更新.
    /// </summary>
    void Update () 
    {
        // Forwards the frame tick to the state context that holds the current intro state.
        m_StateContext.Update();
    }

    /// <summary>
    /// UIの準備
    /// </summary>
    /// <param name="onComplete">更新完了コールバック.</param>
    public override void Open(Action<bool> onComplete)
    {
        // Emptying qt forces RequestNext onto the network path, so a new quest is generated on
        // every Open. A non-empty qt is what later ends RequestNext's recursion.
        Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt = string.Empty;
        // Assets are requested before any data fetch, so the prologue and cut-scene states can
        // later take them from ResourceManager by path.
        this.RequestAssets(() => 
        {
            this.RequestNext(onComplete);
        });
    }

    /// <summary>
    /// Works as a loop through recursion: each fetching branch calls RequestNext again when it
    /// finishes, and only the branch that finds qt set starts the prologue and reports completion.
    /// On a fresh install it runs registration, then RequestNext, then the fetch chain and
    /// generation, then RequestNext again, then the prologue.
    /// </summary>
    public void RequestNext(Action<bool> onComplete)
    {
        // RequestQuestGenerate replaces m_CurrentGeneratedQuest with the server result, and that
        // result's qt is checked here on the next pass.
        if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt))
        {
            // An empty saved token means this device has not registered yet. RequestRegisterUser
            // stores the token and re-enters RequestNext, which then takes the else branch.
            if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token))
            {
                this.RequestRegisterUser(() => 
                {
                        this.RequestNext(onComplete);
                });
            }
            else
            {
                // The requests are nested in a fixed order because each one reads what the
                // previous one stored. RequestAreaList needs m_CurrentWorld, RequestQuestList
                // needs m_CurrentArea, and the form below needs m_CurrentQuest and m_HelperInfo.
                RequestDeckAllList(() =>
                {
                    this.RequestWorldList(() =>
                        {
                            this.RequestAreaList(() =>
                                {
                                    this.RequestQuestList(() =>
                                        {
                                            // Online mode is switched off before the quest is
                                            // generated.
                                            Singleton<NetworkManager>.I.m_IsOnlineMode = false;
                                            QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();
                                            // A client-made token is sent with the form. A Yes
                                            // retry in RequestQuestGenerate resends this same
                                            // sendParam, so the token stays the same across
                                            // retries.
                                            sendParam.qt = QuestGenerateModel.CreateQuestToken();
                                            sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
                                            // ゲスト情報.
                                            sendParam.did = Singleton<GlobalDataManager>.I.m_IsResetUser == true ? Singleton<GlobalDataManager>.I.m_Player.status.deckNo : 0;
                                            // The helper fields come from the first NPC chosen in
                                            // RequestQuestList, so m_HelperInfo, its userInfo, and
                                            // its Unit's Card and Weapon must all be present here.
                                            sendParam.fid = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
                                            sendParam.fcid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
                                            sendParam.fwid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Weapon.wId;
                                            // Once the generated quest has been stored,
                                            // RequestNext runs again and should now find qt filled
                                            // in.
                                            this.RequestQuestGenerate(sendParam, () =>
                                            {
                                                this.RequestNext(onComplete);
                                            });
                                        });
                                });
                        });
                });
            }
        }
        else
        {
            // Passes the generated quest to ResourceManager before the intro states begin.
            Singleton<ResourceManager>.I.LoadInGameGenerateQuestRequest(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest, true);

            // This is the only entry into the state machine. Every later state is installed from a
            // callback inside the state before it.
            this.m_StateContext.CurrentState = this.CreateState(StateIndex.Prologue);

            // onComplete may be null. It only ever receives true, on this path; the failure paths
            // switch to the Fatal scene without calling it.
            if (onComplete != null)
            {
                onComplete(true);
            }
        }
    }

    /// <summary>
    /// 追加ロード.
    /// </summary>
    private void RequestAssets(Action onComplete)
    {
        // The states later load the same three constant paths by name, so changing a path here
        // changes both the preload and the use.
        List<string> assetPathList = new List<string>();
        assetPathList.Add(pathPrologue);
        assetPathList.Add(pathCutScene);
        assetPathList.Add(pathLightMapTex);
        // Unload is called with the same list and owner before each load request. This includes
        // every retry made through the error dialog.
        Singleton<ResourceManager>.I.Unload(assetPathList, this);
        Singleton<ResourceManager>.I.LoadAsyncRequest(assetPathList, this, delegate(AssetsModel assets)
        {
            // On a load error the user chooses: Yes repeats the request for all three assets,
            // while No switches to the Fatal out-game scene and onComplete is never called. The
            // same retry-or-Fatal pattern appears in every request method below.
            if (assets.Error != App.Network.Error.ERR_NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate (Dialog.Result sel) 
                {
                    if(sel == Dialog.Result.Yes)
                    {
                        this.RequestAssets(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                // Reached only when all three assets have loaded without error.
                onComplete();
            }
        }, true, false, true);
    }

    /// <summary>
    /// ユーザー登録要求.
    /// </summary>
    /// <param name="onComplete"></param>
    private void RequestRegisterUser(Action onComplete)
    {
        // Builds the registration form from the device id, any install-referrer attribution, the
        // registration language and the saved region.
        UserRegisterSendParam sendParam = new UserRegisterSendParam();
        // A null device id is sent as an empty string.
        sendParam.d = NetworkNative.getUniqueDeviceId() ?? string.Empty;

        // アトリビューション取得.
        UserFromAttributeData userFromAttributeData = Native.GetInstallReferrer();
        // When no referrer data is returned, the three attribution fields keep their default
        // values.
        if(userFromAttributeData != null)
        {
            sendParam.fromCode = userFromAttributeData.fromCode;
            sendParam.fromParam = userFromAttributeData.fromParam;
            sendParam.fromAffiliate = userFromAttributeData.fromAffiliate;
        }
        sendParam.languageId = Singleton<GlobalDataManager>.I.RegistPlayerLanguageId;
        sendParam.region = Singleton<GlobalDataManager>.I.m_Account.region;
        Singleton<NetworkManager>.I.Request<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, sendParam, delegate (UserRegisterModel ret) 
        {
            if (ret.Error != App.Network.Error.ERR_NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestRegisterUser(onComplete);
                    }
                    else
                    {
                        // A region the server rejected is reset to 0 and saved before leaving, so
                        // the stored account no longer carries that region when the app starts
                        // again.
                        if (ret.Error == App.Network.Error.ERR_REGISTER_REGION_INVALID)
                        {
                            // 情報をクリアしてリトライさせる.
                            Singleton<GlobalDataManager>.I.m_Account.region = 0;
                            SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
                            SaveData.Save();
                        }
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                // The token is taken from NetworkManager's m_TokenTemp, not from the response
                // body; only the user hash comes from ret.result.
                Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
                Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;

                // Saved right away, so that on the next launch the token check in RequestNext sees
                // a registered account.
                SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
                SaveData.Save();

                // The same token is also passed to Cookie.
                Cookie.setCookieToken(Singleton<GlobalDataManager>.I.m_Account.token);

                // Copies the complete starting player state from the response. RequestDeckAllList,
                // which runs next through RequestNext, replaces the card, weapon, accessory, item
                // and deck stocks again.
                Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
                Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
                Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
                Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
                Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
                Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
                Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                // Resumes RequestNext, which now sees a non-empty token.
                onComplete();
            }
        }, string.Empty);
    }

    /// <summary>
    /// デフォルト武器リクエスト.
    /// </summary>
    /// <param name="onComplete"></param>
    private void RequestDefaultWeapon(Action onComplete)
    {
        // Fetches the default weapons into m_Environment, then calls RefreshDecks so the decks are
        // rebuilt with them. It uses the same retry-or-Fatal handling as the other requests.
        Singleton<NetworkManager>.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, delegate (DefaultWeaponModel ret) 
        {
            if (ret.Error != App.Network.Error.ERR_NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestDefaultWeapon(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                onComplete();
            }
        }, string.Empty);
    }

    /// <summary>
    /// First link of the fetch chain in RequestNext; it replaces all owned stocks and decks with
    /// the server's lists.
    /// </summary>
    private void RequestDeckAllList(Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<DeckAllListModel>(DeckAllListModel.URL, delegate(DeckAllListModel ret)
            {
                if (ret.Error != App.Network.Error.ERR_NONE)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                this.RequestDeckAllList(onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                }
                else
                {
                    Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                    Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
                    Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                    Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;

                    // RefreshDecks runs only after every stock list has been replaced, so the
                    // decks are rebuilt from the new data and not from a mix of old and new.
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                    onComplete();
                }
            }, string.Empty);
    }

    /// <summary>
    /// ワールド情報リクエスト.
    /// </summary>
    private void RequestWorldList(Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<WorldListModel>(WorldListModel.URL, delegate(WorldListModel ret) 
        {
            if (ret.Error != App.Network.Error.ERR_NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestWorldList(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                // Only the world whose id is 1 is used. If the list lacks it, the Unknown error
                // dialog appears, and Yes repeats the whole request.
                WorldModel.Param world = ret.result.worlds.Find(i => i.id == 1);

                if (world != null)
                {
                    // RequestAreaList and RequestQuestList read m_CurrentWorld next.
                    Singleton<GlobalDataManager>.I.m_CurrentWorld = world;
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = world.id;
                    onComplete();
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, App.Network.Error.Unknown, delegate (Dialog.Result sel)
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            this.RequestWorldList(onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            }
        }, string.Empty);     
    }

    /// <summary>
    /// クエスト情報リクエスト.
    /// </summary>
    private void RequestAreaList(Action onComplete)
    {
        // クエストからプレイヤー情報取得.
        AreaListSendParam sendParam = new AreaListSendParam();
        // The world id comes from the world that RequestWorldList stored.
        sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
        Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(WorldModel.URL, sendParam, delegate(WorldModel ret) 
        {
            if (ret.Error != App.Network.Error.ERR_NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestAreaList(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                List<AreaModel.Param> areas = ret.result.areas;
                AreaModel.Param area = areas.Find(i => i.areaId == 1);         // 一番最初のエリアに固定.

                // The area list is written onto the world only when area 1 exists; otherwise
                // nothing is stored and the user may retry or leave.
                if (area != null)
                {
                    Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = areas;
                    Singleton<GlobalDataManager>.I.m_CurrentArea = area;
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = area.areaId;
                    onComplete();
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, App.Network.Error.Unknown, delegate (Dialog.Result sel)
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            this.RequestAreaList(onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            }
        }, string.Empty);
    }

    /// <summary>
    /// クエスト一覧リクエスト.
    /// </summary>
    private void RequestQuestList(Action onComplete)
    {
        // Both ids come from what RequestAreaList and RequestWorldList stored, so this request
        // cannot run before they succeed.
        int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;

        // クエストからプレイヤー情報取得.
        QuestListSendParam sendParam = new QuestListSendParam();
        sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
        sendParam.aid = areaId;
        Singleton<NetworkManager>.I.Request<QuestListSendParam, QuestListModel>(QuestListModel.URL, sendParam, delegate(QuestListModel ret) 
        {
            if (ret.Error != App.Network.Error.ERR_NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestQuestList(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                // 戦闘クエストを確定（イベントクエストは後回し）
                QuestModel.Param quest = ret.result.quests.Find(i => i.questId == 1);         // (真っ白)を選択.

                // The quest must exist and have at least one NPC, because npc[0] becomes the
                // helper whose ids are sent in the generation form.
                if (quest != null && quest.npc.Count > 0)
                {
                    // The whole response is kept, including the locations list that
                    // RequestQuestGenerate searches afterwards.
                    Singleton<GlobalDataManager>.I.m_CurrentArea.questList = ret.result;
                    Singleton<GlobalDataManager>.I.m_CurrentQuest = quest;
                    Singleton<GlobalDataManager>.I.m_HelperInfo = quest.npc[0];     // 一人目を確定.
                    onComplete();
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, App.Network.Error.Unknown, delegate (Dialog.Result sel)
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            this.RequestQuestList(onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            }
        }, string.Empty);
    }

    /// <summary>
    /// クエスト生成要求.
    /// </summary>
    private void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam, Action onComplete)
    {
        // On error, Yes resends the identical form, token included.
        Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, sendParam, (QuestGenerateModel ret) =>
        {
            if (ret.Error != App.Network.Error.ERR_NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel) 
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestQuestGenerate(sendParam, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                // Replaces the generated quest as a whole; its qt is what RequestNext checks to
                // stop fetching.
                Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
                // Overrides the event names of the second and third stages (indices 1 and 2). The
                // result must therefore hold at least three stage entries, or indexing throws
                // here.
                Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stageDatas[1].ev = "Tutorial_Quest_1_Stage_2";
                Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stageDatas[2].ev = "Tutorial_Quest_1_Stage_3";
                int locationId = Singleton<GlobalDataManager>.I.m_CurrentQuest.locationId;
                List<LocationModel.Param> locations = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations;
                // An empty list gives null without searching; otherwise Find gives null when no
                // location matches. In either case m_CurrentLocation may be null while
                // lastLocationId is still set to the quest's locationId.
                LocationModel.Param location = locations.Count < 1 ? null : locations.Find(loc => loc.locationId == locationId);
                Singleton<GlobalDataManager>.I.m_CurrentLocation = location;
                Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = locationId;
                // The quest is flagged as not an explore quest.
                Singleton<GlobalDataManager>.I.isExploreQuest = false;
                onComplete();
            }
        }, string.Empty);
    }

    /// <summary>
    /// ボタンが押された.
    /// </summary>
    /// <param name="buttonObj">押されたボタンオブジェクト.</param>
    public void OnButton(GameObject buttonObj)
    {
        // Only the background collider is routed to the state; any other button name falls through
        // and is ignored.
        switch (buttonObj.name)
        {
        case "Collider BG":
            {
                // CurrentState is null until RequestNext reaches the generated-quest branch, or if
                // CreateState failed; clicks during that time do nothing.
                if (this.m_StateContext.CurrentState != null)
                {
                    this.m_StateContext.CurrentState.OnButton(buttonObj);
                }
            }
            break;
        }
    }

    /// <summary>
    /// UI基盤 - ステートクラス.
    /// </summary>
    public abstract class State_Base : UIStateBase<UI_Intro>
    {
        /// <summary>
        /// ボタンが押された.
        /// </summary>
        /// <param name="buttonObj">押されたボタンオブジェクト.</param>
        public virtual void OnButton(GameObject buttonObj)
        {
        }
    }

    /// <summary>
    /// 状態 - 本編前文章.
    /// </summary>
    public class State_Prologue : State_Base
    {
        /// <summary>
        /// 本編前文章状態.
        /// </summary>
        private enum State
        {
            /// <summary>
            /// In Exec, Update watches the animator. In FadeOut, ChangeNext has already started the
            /// fade, and its guard blocks a second one.
            /// </summary>
            Exec    = 0,
            FadeOut = 1,
        }
        
        GameObject m_ObjPrologue = null;
        Animator m_TargetAnimator = null;
        State m_State = State.Exec;
        
        public State_Prologue()
        {
        }

        /// <summary>
        /// Fades the BGM out over 3.5 seconds and instantiates the prologue prefab that
        /// RequestAssets preloaded.
        /// </summary>
        public override void OnEnter(IState prevState)
        {
            Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0.0f);

            // イントロ前にBGMを止めておく.
            Singleton<SoundManager>.I.StopBGM(3.5f);	

            // 本編前文章生成.
            this.m_ObjPrologue = Instantiate(Singleton<ResourceManager>.I.Load(pathPrologue)) as GameObject;
            if (this.m_ObjPrologue != null)
            {
                // アニメーター取得.
                Transform child = this.m_ObjPrologue.transform.FindChild("ita02");
                // The animator is taken from the child named "ita02". If the prefab, that child or
                // its Animator is missing, m_TargetAnimator stays null and Update skips straight
                // to the fade.
                GameObject obj = child == null ? null : child.gameObject;
                if (obj != null)
                {
                    this.m_TargetAnimator = obj.GetComponent<Animator>();
                }
            }

            Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0.0f);		// 無効に設定.
        }

        /// <summary>
        /// Progress is made only through ChangeNext. This method always returns the same state
        /// object; the switch to CutScene comes from the fade callback.
        /// </summary>
        public override IState Update()
        {
            // プロローグが生成されていない場合は次へ進む.
            if (this.m_ObjPrologue == null || this.m_TargetAnimator == null)
            {
                // Called on every frame in which the prefab or animator is missing, but after the
                // first call m_State is FadeOut, so the later calls return at once.
                this.ChangeNext();
                return this;
            }

            switch(this.m_State)
            {
            case State.Exec:
                {
                    // Only layer 0 of the animator is checked.
                    AnimatorStateInfo stateInfo = m_TargetAnimator.GetCurrentAnimatorStateInfo(0);
                    // Any frame in which layer 0 is not in the "black_trans" state moves on. The
                    // animator is disabled first, so it stops advancing while the fade runs.
                    if (!stateInfo.IsName("black_trans"))
                    {
                        this.m_TargetAnimator.enabled = false;

                        this.ChangeNext();
                    }
                }
                break;

            case State.FadeOut:
                break;
            }

            return this;
        }

        /// <summary>
        /// 次へ.
        /// </summary>
        private void ChangeNext()
        {
            // This guard makes sure that Update, a Yes in the skip dialog, or both together start
            // only one fade and one switch to CutScene.
            if (this.m_State == State.FadeOut)
            {
                return;
            }
            TransitionManager.TransitionInfo ti = new TransitionManager.TransitionInfo();

            ti.onComplete = () =>
            {
                // The new state is installed in the fade's completion callback, so this state's
                // OnExit runs only after the color-out has finished.
                this.owner.m_StateContext.CurrentState = this.owner.CreateState(UI_Intro.StateIndex.CutScene);
            };

            // m_State is set to FadeOut just after ColorOut is requested, so later calls to
            // ChangeNext return early.
            Singleton<TransitionManager>.I.ColorOut(ti);
            this.m_State = State.FadeOut;
        }

        /// <summary>
        /// ステート終了.
        /// </summary>
        /// <param name="nextState"></param>
        public override void OnExit(IState nextState)
        {
            if(this.m_ObjPrologue != null)
            {
               Destroy(this.m_ObjPrologue);
               this.m_ObjPrologue = null;
            }

            // Stops the BGM immediately, cutting short anything left of the 3.5 second fade begun
            // in OnEnter.
            Singleton<SoundManager>.I.StopBGM(0.0f);
            Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);  // 強制的にスキップダイアログを閉じる.
        }

        /// <summary>
        /// ボタンが押された.
        /// </summary>
        /// <param name="buttonObj">押されたボタンオブジェクト.</param>
        public override void OnButton(GameObject buttonObj)
        {
            // Skipping goes through ChangeNext and so shares its FadeOut guard. No simply closes
            // the dialog, and the prologue carries on.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INTRO_SKIP_QUESTION), delegate (Dialog.Result sel) {
                if(sel == Dialog.Result.Yes)
                {
                    this.ChangeNext();
                }
            }, false);
        }
    }

    /// <summary>
    /// 状態 - カットシーン.
    /// </summary>
    public class State_CutScene : State_Base
    {
        /// <summary>
        /// カットシーン状態.
        /// </summary>
        private enum State
        {
            /// <summary>
            /// Loading lasts until the BGM Play callback fires; skip clicks are ignored while it
            /// lasts. Exec and FadeOut have no per-frame work in Update.
            /// </summary>
            Loading = 0,
            Exec    = 1,
            FadeOut = 2,
        }

        GameObject m_ObjCutScene = null;
        State m_State = State.Loading;

        public State_CutScene()
        {
        }

        public override void OnEnter(IState prevState)
        {
            #region 送信
            // Reports a tutorial step to the server first. The cut-scene sequence starts only in
            // the response callback, which runs whatever ret.Error holds.
            TutorialStepLogSendParam postData = new TutorialStepLogSendParam();
            postData.step = 45;
            Singleton<NetworkManager>.I.Request<TutorialStepLogSendParam, TutorialStepLogModel>(TutorialStepLogModel.URL, postData, delegate(TutorialStepLogModel ret)
            {
                OnEnterProc(prevState);
            }, string.Empty);
            #endregion
        }

        private void OnEnterProc(IState prevState)
        {
            #region カットシーンシーケンス
            // Reset to Loading here as well, so skip clicks stay blocked until the BGM callback
            // fires.
            this.m_State = State.Loading;

            // ロード終了を待ってフェードイン.
            Singleton<TransitionManager>.I.ColorIn(new TransitionManager.TransitionInfo());

            // オープニング再生.
            Singleton<SoundManager>.I.Play(SoundManager.BGM.Talk_Fun, true, () =>
            {
                // The BGM Play callback both ends the Loading phase and starts the cut scene.
                this.m_State = State.Exec;

                this.PlayCutScene();
            }, false);
            #endregion
        }

        /// <summary>
        /// カットシーン再生.
        /// </summary>
        void PlayCutScene()
        {
            // The prefab and the light-map texture were preloaded by RequestAssets and are fetched
            // here by their paths.
            this.m_ObjCutScene = Instantiate(Singleton<ResourceManager>.I.Load(pathCutScene)) as GameObject;

            Singleton<SoundManager>.I.Play(SoundManager.SE.se_cutscene_0000, true, 0.0f);

            Singleton<CutSceneManager>.I.Play(this.m_ObjCutScene, Singleton<ResourceManager>.I.Load(pathLightMapTex) as Texture2D, true);

            // The completion handler is set after Play starts. It hides the voice icon, stops
            // looping sound effects, fades out, and installs State_Exit once the fade completes.
            Singleton<CutSceneManager>.I.onComplete = () =>
            {
                // カットシーン完了.

                TransitionManager.TransitionInfo ti = new TransitionManager.TransitionInfo();

                Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
                Singleton<SoundManager>.I.StopSELoop();

                ti.onComplete = () =>
                {
                    this.owner.m_StateContext.CurrentState = this.owner.CreateState(UI_Intro.StateIndex.Exit);
                };

                Singleton<TransitionManager>.I.ColorOut(ti);
            };

            // The voice icon is shown once the cut scene starts. The completion handler, the skip
            // path and OnExit all set it back to false.
            Singleton<UIManager>.I.CommonUI.VoiceIcon = true;
        }

        /// <summary>
        /// カットシーン更新.
        /// </summary>
        public override IState Update()
        {
            // Both cases are empty; this state moves on only through callbacks.
            switch(this.m_State)
            {
            case State.Exec:
                break;

            case State.FadeOut:
                break;
            }

            return this;
        }

        /// <summary>
        /// ステート終了.
        /// </summary>
        /// <param name="nextState"></param>
        public override void OnExit(IState nextState)
        {
            if(this.m_ObjCutScene != null)
            {
                Destroy(this.m_ObjCutScene);
                this.m_ObjCutScene = null;
            }

            // 念のため.
            Singleton<UIManager>.I.CommonUI.VoiceIcon = false;

            // Resets the global light-map array to empty when leaving the cut scene.
            LightmapSettings.lightmaps = new LightmapData[0];
            Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);  // 強制的にスキップダイアログを閉じる.
        }

        /// <summary>
        /// ボタンが押された.
        /// </summary>
        /// <param name="buttonObj">押されたボタンオブジェクト.</param>
        public override void OnButton(GameObject buttonObj)
        {
            // Clicks during Loading are dropped, before the cut-scene object has been created.
            switch(this.m_State)
            {
            case State.Loading:
                return;
            }
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INTRO_SKIP_QUESTION), delegate (Dialog.Result sel) {
                if(sel == Dialog.Result.Yes)
                {
                    TransitionManager.TransitionInfo ti = new TransitionManager.TransitionInfo();
                    
                    Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
                    Singleton<SoundManager>.I.StopSELoop();
                    ti.onComplete = () =>
                    {
                        // The skip only fades out and then calls SetPlayEnd(true); no new state is
                        // assigned on this path.
                        Singleton<CutSceneManager>.I.SetPlayEnd(true);
                    };
                    Singleton<TransitionManager>.I.ColorOut(ti);
                }
            }, false);
        }
    }

    /// <summary>
    /// 状態 - 終了.
    /// </summary>
    public class State_Exit : State_Base
    {
        public State_Exit()
        {
        }

        public override void OnEnter(IState prevState)
        {
            // Leaves the intro by switching the out-game scene to GoToInGame.
            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
        }
    }
}

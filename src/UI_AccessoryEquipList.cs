/*
 * Drives an accessory-equip screen for one unit. It shows the unit's name, level, rarity stars,
 * element and base stats beside the stat changes and passive skill of a tentatively chosen
 * accessory, and lets the player pick, swap or clear that choice from the list held by the base
 * class. Setup or Resume loads the unit's current accessory into both m_EquipedAccessory (the
 * starting state) and m_TempAccessory (the working choice), and item taps change only
 * m_TempAccessory. Decide, Cancel and the weapon button compare the two through IsModifyAccessory,
 * may ask for confirmation, and then hand m_TempAccessory to the close, update or switch-weapon
 * callbacks, sending any favorite changes first.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Message;

public class UI_AccessoryEquipList : UI_AccessoryListBase
{
    /// <summary>
    /// Number of rarity sprites looked up in Awake and toggled in UpdateUnitInfo.
    /// </summary>
    public const int MAX_RARITIES_NUM_CHARA = 5;

    //キャラのパラメータタイプ
    private enum eUnitParam
    {
        /// <summary>
        /// Member names are used verbatim to build child object paths in Awake, and MAX sizes the
        /// label arrays, so renaming or reordering a member changes which labels are found and
        /// filled.
        /// </summary>
        Hp,
        Sp,
        Atk,
        Def,
        Hit,
        MAX
    }

    /// <summary>
    /// Model placed under m_ModelRoot by SetModelParent; null until then.
    /// </summary>
    public Player Player { get { return m_Player; } }

    //装備キャラ
    private UnitModel.Param m_EquipUnit;

    //装備していたアクセサリ
    private AccessoryModel.Param m_EquipedAccessory;

    // キャラのレアリティのスプライト
    private UISprite[] m_UnitRaritiesSprite = new UISprite[MAX_RARITIES_NUM_CHARA];

    //キャラの属性
    private UISprite m_UnitElmSprite;

    // キャラパラメータとアクセサリパラメータ
    private UILabel[] m_UnitParamLabels = new UILabel[(int)eUnitParam.MAX];
    /// <summary>
    /// Indexed by eUnitParam; these show the signed difference the chosen accessory makes, next to
    /// m_UnitParamLabels.
    /// </summary>
    private UILabel[] m_AccessoryParamLabels = new UILabel[(int)eUnitParam.MAX];

    /// <summary>
    /// Item the player last switched to; set only when the choice changes from one accessory to a
    /// different one, cleared on deselect, and read by ProcessEquipedAccessory to detect taking an
    /// accessory worn by another unit.
    /// </summary>
    private UI_AccessoryListItem m_LastSelectedItem = null;

    //Player
    private Player m_Player = null;
    private Transform m_ModelRoot = null;

    //キャラの名前
    private UILabel m_UnitNameLabel;
    //キャラのレベル
    private UILabel m_UnitLvLabel;

    /// <summary>
    /// Camera reset in CleanUp; stays null unless assigned from outside.
    /// </summary>
    public UnityEngine.Camera m_CameraPlayer = null;

    /// <summary>
    /// Parent of the weapon and accessory equip icons, found in Awake; UpdateUnitEquipIcons does
    /// nothing while it is null.
    /// </summary>
    private Transform m_EquipIconParent = null;

    /// <summary>
    /// Resolves every label and sprite once by fixed hierarchy paths; each FindChild result goes
    /// straight into GetComponent, so these paths must match the prefab.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        Transform _trans = base.gameObject.transform;

        m_UnitNameLabel = _trans.FindChild("Anchor UnitName/Sprite Status/Sprite (base_name)/Label Name").GetComponent<UILabel>();
        m_UnitLvLabel = _trans.FindChild("Anchor UnitName/Sprite Status/Label LV/Label LV Value").GetComponent<UILabel>();

        // レアリティの格納
        string _rarityPath = "Anchor UnitName/Sprite Status/";
        for (int i = 0; i < m_UnitRaritiesSprite.Length; i++)
        {
            string _raritySpriteName = "Sprite Rarity " + (i + 1).ToString();
            m_UnitRaritiesSprite[i] = _trans.FindChild(_rarityPath + _raritySpriteName).GetComponent<UISprite>();
            // The rarity sprites are nested, each under the previous one, so the path grows each
            // pass: for i = 1 the sprite is found at "Anchor UnitName/Sprite Status/Sprite Rarity
            // 1/Sprite Rarity 2".
            _rarityPath = _rarityPath + _raritySpriteName + "/";
        }

        m_UnitElmSprite = _trans.FindChild("Anchor UnitName/Sprite Status/Sprite (elm)").GetComponent<UISprite>();
        m_ModelRoot = _trans.FindChild("Anchor Model/ModelRoot");

        // キャラパラメータ格納
        string _paramPath = "Anchor UnitParam/Sprite Status BG/Scaler/Status ";
        for (int i = 0; i < (int)eUnitParam.MAX; i++)
        {
            string _paramName = ((eUnitParam)i).ToString();
            // For i = 2 the path is ".../Status Atk/Sprite (pl_commonbg)/" and the labels looked
            // up are "Label Atk Chara Value" and "Label Atk Value".
            _paramPath = "Anchor UnitParam/Sprite Status BG/Scaler/Status " + _paramName + "/Sprite (pl_commonbg)/";
            m_UnitParamLabels[i] = _trans.FindChild(_paramPath + "Label " + _paramName + " Chara Value").GetComponent<UILabel>();
            m_AccessoryParamLabels[i] = _trans.FindChild(_paramPath + "Label " + _paramName + " Value").GetComponent<UILabel>();
        }

        m_EquipIconParent = base.transform.FindChild("Anchor UnitName/Sprite Status/Sprite Equip");
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    // 選択中アイテムの更新
    protected override void UpdateSelectIcons()
    {
        // After the base update, the cursor is moved onto the list item holding the same object as
        // m_TempAccessory; a null choice or an aId of 0 or less skips this and leaves the cursor
        // as the base left it.
        base.UpdateSelectIcons();

        if (m_TempAccessory != null && 0 < m_TempAccessory.aId)
        {
            // 選択カーソルの更新
            for (int i = 0; i < m_AccessoryItemList.Count; i++)
            {
                // 選択中のアクセサリなら
                if (m_AccessoryItemList[i].m_Accessory == m_TempAccessory)
                {
                    // 選択カーソル有効化
                    m_SelectCursor.SetActive(true);
                    // カーソルの位置を変更
                    m_SelectCursor.transform.localPosition = m_AccessoryItemList[i].transform.localPosition;
                    break;
                }
            }
        }
    }


    //アクセサリリスト更新された時
    protected override void OnSetupAccessoryList()
    {
        // Tapping an item: a unit out exploring blocks the change with a dialog; otherwise an
        // empty choice takes the item, a different accessory replaces it and moves the cursor, and
        // tapping the current one clears the choice to an unequipped placeholder. The stat panel
        // and favorite button are refreshed after every tap that gets past the explore check.
        SetButtonItemCallback((item) =>
        {
            if (item.m_EquipedUnit != null && item.m_EquipedUnit.Card.IsInExplore)
            {
                string _dialogTex = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_DISABLE_WEAPON_EXPLORE_CARD);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, _dialogTex, null, false);
                return;
            }
            // This branch neither moves the cursor nor records m_LastSelectedItem.
            if (m_TempAccessory == null)
            {
                // 元は非装備なので、新しい装備物を格納
                m_TempAccessory = item.m_Accessory;
            }
            else if (m_TempAccessory.uaId != item.m_Accessory.uaId)
            {

                // 元より違うアクセサリになっているなら入れ替える
                m_TempAccessory = item.m_Accessory;

                // 装備選択カーソル更新
                {
                    if (item != null)
                    {
                        m_LastSelectedItem = item;

                        // カーソル表示
                        if (m_SelectCursor.activeSelf == false)
                        {
                            m_SelectCursor.SetActive(true);
                        }
                        // カーソルの位置を変更
                        m_SelectCursor.transform.localPosition = item.transform.localPosition;
                    }
                }
            }
            else
            {

                //同じアクセサリを選択していたら解除
                m_LastSelectedItem = null;

                if (m_SelectCursor.activeSelf == true)
                {
                    m_SelectCursor.SetActive(false);
                }
                // A fresh Param with uaId "0" stands for no accessory; the rest of the screen
                // tests uaId == "0" for that state.
                m_TempAccessory = new AccessoryModel.Param();
                //非装備アクセサリを作成
                m_TempAccessory.uaId = "0";
            }

            // Passes the new choice; UpdateAccessoryInfo also reads m_TempAccessory itself for the
            // stat deltas.
            UpdateAccessoryInfo(m_TempAccessory);

            // お気に入り状態の更新
            UpdateButtonFavorite();

        });

        UpdateArrowCursor();
    }

    /// <summary>
    /// Loads the screen for editUnit: copies the player's stock accessories, opens on the page
    /// holding the equipped one, builds the list, then fills the unit panel, the accessory panel,
    /// the cursor and the equip icons.
    /// </summary>
    public void Setup(UnitModel.Param editUnit)
    {
        m_UnitElmSprite.spriteName = editUnit.Weapon.GetSpriteElmName();

        AccessoryModel.Param _accessory = (editUnit == null ? null : editUnit.Accessory);

        m_TempAccessory = m_EquipedAccessory = _accessory;

        List<AccessoryModel.Param> list = new List<AccessoryModel.Param>();

        foreach (AccessoryModel.Param accessory in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
        {
            list.Add(accessory);
        }

        //アクセサリ一覧に合わせて調整
        int cnt = 0;
        // Counts stock entries before the equipped accessory to get its index in the list.
        if (m_EquipedAccessory != null && m_EquipedAccessory.aId > 0)
        {
            foreach (AccessoryModel.Param accessory in list)
            {
                if (accessory.uaId == m_EquipedAccessory.uaId)
                {
                    break;
                }

                cnt++;
            }

            // Twelve items per page: index 25 gives page 2 under integer division. If no uaId
            // matches, cnt ends at the list length.
            m_CurrentListPageNum = cnt / 12;
        }
        else
        {
            m_CurrentListPageNum = 0;
        }

        Setup(list);




        m_EquipUnit = editUnit;

        UpdateUnitInfo();

        UpdateAccessoryInfo(m_TempAccessory);

        if (m_TempAccessory.uaId == "0")
        {
            m_SelectCursor.SetActive(false);
        }
        else
        {
            // Places the cursor on the first item with the same uaId; if no item matches, the
            // cursor keeps its previous state.
            for (int i = 0; i < m_AccessoryItemList.Count; i++)
            {
                AccessoryModel.Param _acs = m_AccessoryItemList[i].m_Accessory;

                if (m_TempAccessory.uaId == _acs.uaId)
                {
                    if (m_SelectCursor.activeSelf == false)
                    {
                        m_SelectCursor.SetActive(true);
                    }
                    m_SelectCursor.transform.localPosition = m_AccessoryItemList[i].gameObject.transform.localPosition;
                    break;
                }
            }
        }

        UpdateUnitEquipIcons();
    }

    /// <summary>
    /// Resets both accessory fields from the unit's current accessory, dropping any earlier
    /// unconfirmed choice, then refreshes the equip marks, favorites, cursor and icons.
    /// </summary>
    public override void Resume()
    {
        base.Resume();

        m_TempAccessory = m_EquipedAccessory = m_EquipUnit.Accessory;

        var decks = Singleton<GlobalDataManager>.I.m_Player.decks;

        // アクセサリを装備しているユニットすべてを取り出しリストアップ
        m_UnitList.Clear();
        // Collects every deck unit whose uaId is not "0"; this list is rebuilt before the item
        // loop below calls GetEquipedUnit.
        decks.ForEach(deck =>
        {
            IEnumerable<UnitModel.Param> result = deck.units.Where(u => u.uaId != "0");
            m_UnitList.AddRange(result);
        }
            );

        // 再度パッシブを取得しなおすことで
        // 装備変更時にステータスにも反映させる
        m_EquipUnit.SetupPassiveSkill();

        UpdateUnitInfo();
        UpdateAccessoryInfo(m_TempAccessory);

        for (int i = 0; i < m_AccessoryItemList.Count; i++)
        {
            AccessoryModel.Param _acs = m_AccessoryItemList[i].m_Accessory;
            UnitModel.Param _equipUnit = GetEquipedUnit(_acs);
            // An item with no equipping unit is marked not equipped, with a null unit.
            m_AccessoryItemList[i].SetEquiped((_equipUnit != null ? true : false), _equipUnit);
            m_AccessoryItemList[i].SetFavorite(_acs.favorite);
        }


        if (m_TempAccessory.uaId == "0")
        {
            m_SelectCursor.SetActive(false);
        }
        else
        {
            for (int i = 0; i < m_AccessoryItemList.Count; i++)
            {
                AccessoryModel.Param _acs = m_AccessoryItemList[i].m_Accessory;

                if (m_TempAccessory.uaId == _acs.uaId)
                {
                    if (m_SelectCursor.activeSelf == false)
                    {
                        m_SelectCursor.SetActive(true);
                    }
                    m_SelectCursor.transform.localPosition = m_AccessoryItemList[i].gameObject.transform.localPosition;
                    break;
                }
            }
        }

        UpdateButtonFavorite();
        UpdateUnitEquipIcons();
    }

    // キャラ情報を更新
    public void UpdateUnitInfo()
    {
        // キャラの名前と、レベルを設定
        m_UnitNameLabel.text = m_EquipUnit.Name;

        m_UnitLvLabel.text = m_EquipUnit.Level.ToString();

        // Shows the first sprites up to the card's rarity and hides the rest: rarity 3 shows
        // sprites 0 to 2 and hides 3 and 4, and any rarity of 5 or more shows all five.
        for (int i = 0; i < m_UnitRaritiesSprite.Count(); i++)
        {
            if (i < m_EquipUnit.Card.rarity)
            {
                m_UnitRaritiesSprite[i].gameObject.SetActive(true);
                m_UnitRaritiesSprite[i].spriteName = m_EquipUnit.Card.GetRaritySpriteName();
            }
            else
            {
                m_UnitRaritiesSprite[i].gameObject.SetActive(false);
            }
        }

        // パラメータの文字列をセット
        m_UnitParamLabels[(int)eUnitParam.Hp].text = m_EquipUnit.SkilledHPWithoutAcs.ToString();
        m_UnitParamLabels[(int)eUnitParam.Sp].text = m_EquipUnit.SkilledSPWithoutAcs.ToString();
        m_UnitParamLabels[(int)eUnitParam.Atk].text = m_EquipUnit.SkilledAtkWithoutAcs.ToString();
        m_UnitParamLabels[(int)eUnitParam.Def].text = m_EquipUnit.SkilledDefWithoutAcs.ToString();
        m_UnitParamLabels[(int)eUnitParam.Hit].text = m_EquipUnit.SkilledHitWithoutAcs.ToString();

    }

    /// <summary>
    /// The name label and the passive come from the accessory argument, with an empty name when it
    /// is null, while the stat deltas come from m_TempAccessory through GetAccessoryAddParameter.
    /// </summary>
    public void UpdateAccessoryInfo(AccessoryModel.Param accessory)
    {
        // 仮装備しているアクセサリ情報を元に、パラーメータなどの更新

        // 装備しているアクセサリがない後や、アクセサリ外した時
        if (accessory != null)
        {
            m_AccessoryNameLabel.text = accessory.name;
        }
        else
        {
            m_AccessoryNameLabel.text = string.Empty;
        }

        CardModel.Param addParameter = m_EquipUnit.GetAccessoryAddParameter(m_TempAccessory);

        // パラメータを設定
        m_AccessoryParamLabels[(int)eUnitParam.Hp].text = ((int)addParameter.hp < 0) ? addParameter.hp.ToString() : "+" + addParameter.hp.ToString();
        // Like the Hp line, a non-negative value gets a "+" sign: 5 shows "+5", 0 shows "+0" and
        // -3 shows "-3".
        m_AccessoryParamLabels[(int)eUnitParam.Sp].text = ((int)addParameter.sp < 0) ? addParameter.sp.ToString() : "+" + addParameter.sp.ToString();
        m_AccessoryParamLabels[(int)eUnitParam.Atk].text = ((int)addParameter.atk < 0) ? addParameter.atk.ToString() : "+" + addParameter.atk.ToString();
        m_AccessoryParamLabels[(int)eUnitParam.Def].text = ((int)addParameter.def < 0) ? addParameter.def.ToString() : "+" + addParameter.def.ToString();
        m_AccessoryParamLabels[(int)eUnitParam.Hit].text = ((int)addParameter.hit < 0) ? addParameter.hit.ToString() : "+" + addParameter.hit.ToString();

        // アクセサリのパッシブを表示する
        UpdatePassiveSkillInfo(accessory);
    }

    /// <summary>
    /// モデルの表示
    /// </summary>
    /// <param name="player">Player.</param>
    /// <param name="pos">Position.</param>
    public void SetModelParent(Player player, Vector3 pos)
    {
        // Stores the player even when null; a non-null model is reparented under m_ModelRoot and
        // placed at pos in that local space.
        m_Player = player;

        if (m_Player != null)
        {
            m_Player.gameObject.transform.parent = m_ModelRoot.transform;
            m_Player.gameObject.transform.localPosition = pos;
        }
    }

    //アクセサリに変更があったか
    private bool IsModifyAccessory()
    {
        //nullのままだったら変更なし
        if (m_TempAccessory == null)
        {
            return false;
        }

        // 初期アクセサリが装備無しだったならば
        if (m_EquipedAccessory == null || m_EquipedAccessory.uaId == "0")
        {
            // 装備変更
            if (m_TempAccessory != null && m_TempAccessory.uaId != "0")
            {
                return true;
            }
            return false;
        }

        // Cases: no working choice means no change; starting unequipped means a change only when
        // the choice has a uaId other than "0"; otherwise any uaId difference counts, clearing to
        // "0" included.
        if (m_TempAccessory.uaId != m_EquipedAccessory.uaId)
        {
            return true;
        }

        return false;
    }

    // 外したアクセサリがチェックされていたら入れ替えがないが確認を行う
    private void ProcessEquipedAccessory(Action onComplete)
    {
        // If the choice changed and the last tapped item is worn by a different unit (ucId not "0"
        // and not this unit's), a Yes/No dialog decides: No stops here and Yes runs onComplete.
        // When nothing changed, the working choice is first reset to the starting accessory, so
        // onComplete sees the original.
        if (IsModifyAccessory() == true)
        {
            // 外したアクセサリがチェックされているかチェック
            if (m_LastSelectedItem != null && m_LastSelectedItem.m_EquipedUnit != null && m_LastSelectedItem.m_EquipedUnit.ucId != "0" && m_LastSelectedItem.m_EquipedUnit.ucId != m_EquipUnit.ucId)
            {
                string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_EQUIP_CONFIRM_SWAP), m_LastSelectedItem.m_EquipedUnit.Name);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
                {
                    if (sel == Dialog.Result.No)
                    {
                        return;
                    }
                    onComplete.Invoke();

                }, false);
                // Returns so that onComplete runs only from the dialog answer.
                return;
            }
        }
        //どれがパターンに引っかからなければ更新処理しない
        else
        {
            m_TempAccessory = m_EquipedAccessory;
        }

        onComplete.Invoke();
    }

    /// <summary>
    /// 後片付け
    /// </summary>
    public void CleanUp()
    {
        // Undoes the camera projection and obliqueness, destroys the model given to SetModelParent
        // and clears the list; Close calls this before the close callback.
        if (m_CameraPlayer != null)
        {
            m_CameraPlayer.ResetProjectionMatrix();
            FieldCamera.SetObliqueness(m_CameraPlayer, 0f, 0f);
        }

        if (m_Player != null)
        {
            UnityEngine.Object.Destroy(m_Player.gameObject);
        }

        ClearList();
    }

    /// <summary>
    /// Ignores presses while a page move is underway; the flag is checked again after the base
    /// handler, and if it is set by then, the actions below are skipped. Buttons are told apart by
    /// GameObject name.
    /// </summary>
    public override void OnButton(GameObject buttonObj)
    {
        if (m_IsMovingPage == true)
        {
            return;
        }

        base.OnButton(buttonObj);

        if (m_IsMovingPage == true)
        {
            return;
        }

        switch (buttonObj.name)
        {
            case "Button Decide":
                DecideEvent();
                break;
            case "Button Cancel":
                ChancelEvent();
                break;
            case "Button Favorite":
                SetFavorite(true);
                break;
            case "Button UnFavorite":
                SetFavorite(false);
                break;
            case "Button Weapon":
                SwitchWeaponEvent();
                break;
        }
    }

    /// <summary>
    /// m_IsClosing lets this run only once; the ease-out coroutine is given _closeAction. Inside
    /// it, changed favorites are sent first, and m_OnClose receives m_TempAccessory only after that
    /// request's callback.
    /// </summary>
    private void Close()
    {
        if (m_IsClosing == true)
        {
            return;
        }

        m_IsClosing = true;

        Action _closeAction = () =>
        {
            m_SelectCursor.SetActive(false);
            StopAllCoroutines();


            Action _postProcess = () =>
            {
                if (m_OnClose != null)
                {
                    m_OnClose(m_TempAccessory);
                }
            };

            CleanUp();

            if (m_HasUpdateFavorite == true)
            {
                // お気に入りの更新
                RequestAccessoryUpdateFavorite(_postProcess);
            }
            else
            {
                _postProcess();
            }
        };

        StartCoroutine(CloseEaseOutRoutine(_closeAction));
    }

    /// <summary>
    /// Close runs at once unless the choice takes an accessory from another unit, in which case it
    /// runs only after Yes.
    /// </summary>
    private void DecideEvent()
    {
        ProcessEquipedAccessory(Close);
    }

    /// <summary>
    /// Closes in every case; with a changed choice, Yes keeps m_TempAccessory for m_OnClose and No
    /// restores the starting accessory first.
    /// </summary>
    public void ChancelEvent()
    {
        // 元とアクセサリの状態が違うなら確認する
        if (IsModifyAccessory() == true)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_ACCESSORY_CHANGE_CONFIRM), (sel) =>
            {
                if (sel == Dialog.Result.Yes)
                {
                    // はい => 変更を保持して閉じる
                    Close();
                }
                else
                {
                    // いいえ => 元のアクセサリに戻す
                    m_TempAccessory = m_EquipedAccessory;
                    Close();
                }
            }, false);
        }
        else
        {
            // 閉じる
            Close();
        }
    }

    //武器&ユニット情報ボタンを押した処理
    void SwitchWeaponEvent()
    {
        //元とアクセサリの状態が違うなら確認してから変更
        if (IsModifyAccessory() == true)
        {
            // Changed choice: after any favorite update, Yes passes the choice to
            // m_OnUpdateAccessory without switching, and No restores the starting accessory, puts
            // the cursor back on it and calls m_OnSwitchWeapon. Unchanged choice: changed
            // favorites are sent with m_OnSwitchWeapon as the follow-up, otherwise it is called at
            // once.
            Action _changeEvent = () => 
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_ACCESSORY_CHANGE_CONFIRM), (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        //変更点を外の関数に渡す
                        m_OnUpdateAccessory(m_TempAccessory);
                    }
                    else
                    {
                        // 元のアクセサリに戻す
                        m_TempAccessory = m_EquipedAccessory;
                        // Hidden first so that it stays hidden if no item matches the restored
                        // accessory.
                        m_SelectCursor.SetActive(false);

                        for (int i = 0; i < m_AccessoryItemList.Count; i++)
                        {
                            AccessoryModel.Param _acs = m_AccessoryItemList[i].m_Accessory;

                            if (m_TempAccessory.uaId == _acs.uaId)
                            {
                                if (m_SelectCursor.activeSelf == false)
                                {
                                    m_SelectCursor.SetActive(true);
                                }
                                m_SelectCursor.transform.localPosition = m_AccessoryItemList[i].gameObject.transform.localPosition;
                                break;
                            }
                        }

                        m_OnSwitchWeapon();
                    }
                }, false);
            };

            if (m_HasUpdateFavorite == true)
            {
                // お気に入りの更新
                RequestAccessoryUpdateFavorite(_changeEvent);
            }
            else
            {
                _changeEvent();
            }
        }
        else
        {
            if (m_HasUpdateFavorite == true)
            {
                // お気に入りの更新
                RequestAccessoryUpdateFavorite(m_OnSwitchWeapon);
            }
            else
            {
                //渡す
                m_OnSwitchWeapon();
            }

        }
    }

    /// <summary>
    /// ユニットのステータス上にアイコン表示更新
    /// </summary>
    public void UpdateUnitEquipIcons()
    {
        // Shows filled or placeholder icons for the unit's weapon and accessory: a null item or an
        // id of 0 or less picks the "pl_" sprite, and a positive id picks the "icn_" sprite. A
        // missing icon child is skipped.
        if (m_EquipIconParent == null)
        {
            return;
        }

        string sprite = string.Empty;

        Transform itemTarget = m_EquipIconParent.FindChild("Sprite Equip Weapon");
        if (itemTarget != null)
        {
            if (m_EquipUnit.Weapon == null ||
                (m_EquipUnit.Weapon != null && m_EquipUnit.Weapon.UwId <= 0))
            {
                sprite = "pl_equip_wep";
            }
            else
            {
                sprite = "icn_equip_wep";
            }
            itemTarget.GetComponent<UISprite>().spriteName = sprite;
        }

        itemTarget = m_EquipIconParent.FindChild("Sprite Equip Accessory");
        if (itemTarget != null)
        {
            if (m_EquipUnit.Accessory == null ||
                (m_EquipUnit.Accessory != null && m_EquipUnit.Accessory.UaId <= 0))
            {
                sprite = "pl_equip_acs";
            }
            else
            {
                sprite = "icn_equip_acs";
            }
            itemTarget.GetComponent<UISprite>().spriteName = sprite;
        }
    }
}

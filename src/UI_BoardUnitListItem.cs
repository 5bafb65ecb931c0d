/*
 * Shows one unit as a touchable face icon in a board list. Open stores the unit and loads its card
 * image and icon mask asynchronously, hiding the icon until both arrive. Input events become
 * click, press, long-press, release and drag-out callbacks. After a non-null click, long-press or
 * release handler runs, the press flags are cleared, so the other callbacks for that same press
 * are ignored. Update times the press to detect long presses. UnloadResource frees the icon, the
 * loaded assets and all callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App;

public class UI_BoardUnitListItem : MonoBehaviour {
    [SerializeField]
    public GameObject m_Root;

    [SerializeField]
    private UI_FaceIcon m_FaceIcon;

    [SerializeField]
    private Collider m_Collider;

    [SerializeField]
    private CardModel.Param.ImageKind m_ImageKind;

    [SerializeField]
    private GameObject m_RotationJoint;

    public UnitModel.Param m_Unit;

    /// <summary>
    /// Press length in seconds that counts as a long press.
    /// </summary>
    public float m_PressTimeMax = 0.75f;

    private bool m_IsPressing = false;
    private bool m_IsDragging = false; 
    private bool m_IsCallEvent = false;

    public Action<UI_BoardUnitListItem> m_OnClick;
    public Action<UI_BoardUnitListItem> m_OnPress;
    public Action<UI_BoardUnitListItem> m_OnLongPress;
    public Action<bool, UI_BoardUnitListItem> m_OnRelease;
    public Action<UI_BoardUnitListItem> m_OnDragOut;

    public float m_PressTimer = 0.0f;
    
    /// <summary>
    /// Card id whose textures were last requested; a matching id makes IconUpdate return early.
    /// </summary>
    private int m_iconCardId;

    /// <summary>
    /// Paths of the last load request, kept so UnloadResource can release them.
    /// </summary>
    private List<string> m_AssetPaths;

    void Update() {
        // ボタンが押されている時は押された時間を計測して、長押し判定する
        m_PressTimer = m_IsPressing ? m_PressTimer + Time.deltaTime : 0.0f;
        // With no long-press handler, m_IsPressing stays true, so this call repeats every frame
        // until release or drag-out.
        if (m_PressTimer > m_PressTimeMax) {
            OnLongPressButton();
        }
    }

    public void Open(UnitModel.Param unit, bool isShowMark, UI_Board board) {
        m_Unit = unit;
        // SetupPassiveSkill is called on the unit before the icon is built.
        m_Unit.SetupPassiveSkill();

        if (m_FaceIcon != null) {
            IconUpdate(board);
        }
    }

    /// <summary>
    /// アイコンのテクスチャを作成
    /// </summary>
    private void IconUpdate(UI_Board board) {
        if (m_iconCardId == m_Unit.Card.cardId)
            return;
        m_iconCardId = m_Unit.Card.cardId;

        List<string> paths = new List<string>();
        paths.Add(m_Unit.Card.GetImagePath(m_ImageKind));
        paths.Add(m_Unit.Card.GetIconMaskPath());

        // The icon stays hidden until both textures have loaded.
        m_FaceIcon.gameObject.SetActive(false);

        m_AssetPaths = paths;

        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, board, delegate (AssetsModel assets) {
            if (assets.Error != App.Network.Error.None) {
                // On a load error, Yes clears the cached card id, which forces IconUpdate to
                // request again; No switches to the Fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (Dialog.Result sel) => {
                    if (sel == Dialog.Result.Yes) {
                        m_iconCardId = 0;
                        IconUpdate(board);
                    } else {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            // Results are looked up by the same paths: index 0 is the card image and index 1 is
            // the mask. If either result is null, the icon stays hidden.
            AssetModel charaAsset = assets.results[paths[0]];
            if (charaAsset == null) return;

            AssetModel maskAsset = assets.results[paths[1]];
            if (maskAsset == null) return;

            if (m_FaceIcon != null) {
                m_FaceIcon.Setup(charaAsset.asset as Texture2D, maskAsset.asset as Texture2D, -1);
                m_FaceIcon.SetBG(m_Unit.Card.WeaponType);
                m_FaceIcon.SetEvol((int)m_Unit.Card.evolveStep);
                m_FaceIcon.SetRare(m_Unit.Card.rarity);
                m_FaceIcon.gameObject.SetActive(true);
            }
        }, true, false, true);
    }

    public void SetTouchEnable(bool enable) {
        m_Collider.enabled = enable;
    }

    public void SetColorEnable(bool enable) {
        // A disabled item is tinted gray; an enabled one is tinted white.
        m_FaceIcon.SetCharaColor(!enable ? Color.gray : Color.white);
    }

    /// <summary>
    /// ボタンが押された時
    /// </summary>
    public void OnButton(GameObject buttonObj) {
        // A click is handled only if OnPressButton opened the press by setting m_IsCallEvent.
        if (!m_IsCallEvent) return;

        if (m_OnClick != null) {
            m_OnClick(this);
            m_IsPressing = false;
            m_IsDragging = false;
            m_IsCallEvent = false;
        }
    }

    /// <summary>
    /// ボタンが押された時
    /// </summary>
    public void OnPressButton(GameObject buttonObj) {
        // During the tutorial the press is ignored, so the flags are not set for it.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) return;

        m_IsPressing = true;
        m_IsDragging = false;
        m_IsCallEvent = true;

        if (m_OnPress != null)
            m_OnPress(this);
    }

    /// <summary>
    /// {m_PressTimeMax}秒以上押すと呼ばれる
    /// </summary>
    public void OnLongPressButton() {
        if (!m_IsCallEvent) return;

        if (m_OnLongPress != null) {
            m_OnLongPress(this);
            m_IsPressing = false;
            m_IsDragging = false;
            m_IsCallEvent = false;
        }
    }

    /// <summary>
    /// タッチが押された後、離された時
    /// </summary>
    public void OnReleaseButton(GameObject buttonObj) {
        if (!m_IsCallEvent) return;

        if (m_OnRelease != null) {
            // The handler is told whether a drag-out happened during this press.
            m_OnRelease(m_IsDragging, this);
            m_IsPressing = false;
            m_IsDragging = false;
            m_IsCallEvent = false;
        }
    }

    void OnDragOut() {
        // Fires at most once per press. Clearing m_IsPressing stops the long-press timer, and
        // m_IsCallEvent stays set, so the release still reaches m_OnRelease with dragging true.
        if (m_IsPressing && !m_IsDragging && m_OnDragOut != null) {
            m_OnDragOut(this);
            m_IsPressing = false;
            m_IsDragging = true;
        }
    }

    public void UnloadResource() {
        if (m_FaceIcon != null) {
            m_FaceIcon.UnloadResource();
            // DestroyImmediate removes only the face-icon component, not its GameObject.
            DestroyImmediate(m_FaceIcon);
            m_FaceIcon = null;
        }

        if (m_AssetPaths != null && m_AssetPaths.Count > 0) {
            Singleton<ResourceManager>.I.Unload(m_AssetPaths, this);
            m_AssetPaths.Clear();
            m_AssetPaths = null;
        }

        m_Unit = null;
        m_OnClick = null;
        m_OnDragOut = null;
        m_OnLongPress = null;
        m_OnPress = null;
        m_OnRelease = null;
    }
}

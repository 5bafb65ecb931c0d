/*
 * Drives one party member's character-change button in the in-game HUD. Each frame it decides
 * whether tapping that member would revive it (when dead or an enemy puppet) or swap it in for the
 * controlled character, and eases the button between grey and white to match. Update and
 * OnClickCharacter both pass through IsEnableCharaChangeOrRevive and then through IsEnableRevive
 * or IsEnableChange, so the highlight and the click accept the same cases. A swap clears
 * IsPlayerChangeable on both UI slots involved, which blocks further swaps through those slots
 * until the flag is set again. In four-player co-op the button is hidden and swapping is refused.
 */
using System;
using UnityEngine;

public class UI_InGamePlayer : UI_InGameCharacter {
    [SerializeField]
    protected exSprite charaChangeButton;
    /// <summary>
    /// Highlight progress from 0 (grey) to 1 (white). Update moves it by 4 per unit of DeltaTime3D,
    /// so a full transition takes a DeltaTime3D total of 0.25.
    /// </summary>
    protected float colorChangeCounter;

    public UI_InGamePlayer() : base() {}

    /// <summary>
    /// Per-slot lock that other player entries read through InGameUI.playerInfos. A swap clears it
    /// on both the old and the new slot. While it is false on the controlled character's slot,
    /// revives outside four-player co-op are refused as well.
    /// </summary>
    public bool IsPlayerChangeable { get; set; }

    public float PlayerChangeableTimer { get; set; }
    
    private void Awake() {
        this.IsPlayerChangeable = true;
        this.PlayerChangeableTimer = 0f;
        
        // IsValid is checked first, so a missing CoopManager counts as not four-player co-op.
        bool isCoop4 = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4;
        if (isCoop4) {
            // 4PCOOP用にキャラチェンジボタンを非表示に
            this.charaChangeButton.gameObject.SetActive(false);
        }
    }

    protected override void Update() {
        base.Update();
        
        // 復活またはチェンジ可能かどうか
        bool isEnable = false;
        
        if (this.IsEnableCharaChangeOrRevive()) {
            // 死亡している場合は復活
            if (this.player.IsDead() || this.player.IsEnemyPuppet) {
                if (IsEnableRevive()) {
                    isEnable = true;
                }
            } else {
                // チェンジ可能
                if (IsEnableChange()) {
                    isEnable = true;
                }
            }
        }

        // 色変更処理
        if (isEnable) {
            if (this.colorChangeCounter < 1.0f) {
                // At DeltaTime3D 0.1 the counter gains 0.4 per frame: 0.4, 0.8, then 1.2 clamped
                // to 1.0.
                this.colorChangeCounter += (float)Singleton<TimeManager>.I.DeltaTime3D * 4f;
                if (this.colorChangeCounter > 1.0f) {
                    this.colorChangeCounter = 1.0f;
                }
            }
        } else {
            if (this.colorChangeCounter > 0.0f) {
                this.colorChangeCounter -= (float)Singleton<TimeManager>.I.DeltaTime3D * 4f;
                if (this.colorChangeCounter < 0.0f) {
                    this.colorChangeCounter = 0.0f;
                }
            }
        }
        // Cosine easing with blend factor 1 − cos(counter × 90°). Counter 0.5 gives about 0.29,
        // still mostly grey, and counter 1 gives exactly 1, white.
        this.charaChangeButton.color = Color.Lerp(new Color(0.75f, 0.75f, 0.75f, 1f), Color.white, 1.0f - Mathf.Cos(0.017453292f * this.colorChangeCounter * 90.0f));
    }

    // チェンジ不可能な状態を先にチェックする
    // trueの場合復活またはチェンジが可能になったり、ならなかったりする
    private bool IsEnableCharaChangeOrRevive() {
        // Each early return also guards the next dereference: StageManager validity before
        // StateContext, and StateContext before CurrentState.
        if (!Singleton<InGameManager>.I.IsValidOperation) {
            return false;
        }
        if (Singleton<InGameManager>.I.players[this.player.PlayerSlotNo] == null) {
            return false;
        }
        if (!Singleton<StageManager>.IsValid()) {
            return false;
        }
        if (Singleton<StageManager>.I.StateContext == null) {
            return false;
        }
        if (Singleton<StageManager>.I.StateContext.CurrentState == null) {
            return false;
        }
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
            return false;
        }
        if (!Singleton<CharacterManager>.IsValid()) {
            return false;
        }
        var character = Singleton<CharacterManager>.I.myChara;
        if (character == null) {
            return false;
        }
        if (character.IsSkillPlaying) {
            return false;
        }
        // 4PCOOPの場合、チェックする必要はない
        if (!Singleton<CoopManager>.I.IsCoop4) {
            // Outside four-player co-op, the controlled character must be in a non-Normal
            // ActingAction and free of the Conversion, Sleep and Stickiness statuses.
            if (character.ActingAction == Character.ActingActionMode.Normal) {
                return false;
            }
            if (character.GetStatus(Refer.Status.Conversion) != null || character.GetStatus(Refer.Status.Sleep) != null || character.GetStatus(Refer.Status.Stickiness) != null) {
                return false;
            }
        }
        return true;
    }

    private bool IsEnableRevive() {
        // 復活できるかどうかを判定
        bool isEnableRevive = false;
        // Four-player co-op: a revive needs the local character alive and co-op continues
        // remaining. This branch does not consult the changeable lock.
        if (Singleton<CoopManager>.I.IsCoop4) {
            isEnableRevive = Singleton<CharacterManager>.I.myChara.IsAlive();
            if (!Singleton<CoopManager>.I.canCoopContinue()) {
                isEnableRevive = false;
            }
        } else {
            if (Singleton<CoopManager>.I.IsCoop2p) {
                isEnableRevive = Singleton<CoopManager>.I.canCoopContinue();
            } else {
                // Solo crusade: a revive is allowed while the continues used stay below the
                // quest's continueCount, and a count of 0 disables it. A continueCount of 3 allows
                // revives at 0, 1 and 2 used.
                if (Singleton<InGameManager>.I.IsCrusade) {
                    var maxCounter = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.crusade.continueCount;
                    isEnableRevive = maxCounter > 0 && Singleton<InGameManager>.I.result.crusadeContinueCount < maxCounter;
                } else {
                    // Here the object's active state decides: slot 4 must be active, and every
                    // other slot must be inactive.
                    if (this.player.PlayerSlotNo != 4) {
                        isEnableRevive = !this.player.gameObject.activeInHierarchy;
                    } else {
                        isEnableRevive = this.player.gameObject.activeInHierarchy;
                    }
                }
            }
            
            // Slot numbers are mapped to playerInfos indices with GetUISlotNo before indexing.
            int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(Singleton<InGameManager>.I.CurrentCharacterSlotNo);
            if (!Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable) {
                isEnableRevive = false;
            }
        }

        return isEnableRevive;
    }

    private bool IsEnableChange() {
        // チェンジできない場合
        if (Singleton<CoopManager>.I.IsCoop4) {
            return false;
        }

        int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(this.player.PlayerSlotNo);
        int uiSlotNo2 = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(Singleton<InGameManager>.I.CurrentCharacterSlotNo);
        if (!Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable || !Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo2].IsPlayerChangeable) {
            return false;
        }

        // Tapping the controlled character's own entry never counts as a change.
        if (this.player.PlayerSlotNo == Singleton<InGameManager>.I.CurrentCharacterSlotNo) {
            return false;
        }

        return true;
    }

    private void OnClickCharacter(GameObject buttonObj) {
        // Runs the same gate as Update, so a click is refused whenever that gate fails.
        if (!this.IsEnableCharaChangeOrRevive()) {
            return;
        }

        if (this.player.IsDead() || this.player.IsEnemyPuppet) {
            // In co-op, two refusals show an OK dialog: no continues left, or (four-player only)
            // this slot's client has LEAVE status. Only after both pass does IsEnableRevive decide
            // whether the continue dialog opens.
            if (Singleton<CoopManager>.I.IsCoop) {
                if (!Singleton<CoopManager>.I.canCoopContinue()) {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_NO_CONTINUE_COUNT), null, false);
                    return;
                }
                if (Singleton<CoopManager>.I.IsCoop4 && this.IsCoopLeavePlayer()) {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_CONTINUE_ALREADY_LEAVE), null, false);
                    return;
                }
                if (this.IsEnableRevive()) {
                    Singleton<InGameManager>.I.InGameUI.CallOneCharaContinueDialog(this.player.PlayerSlotNo);
                }
            } else if (this.IsEnableRevive()) {
                Singleton<InGameManager>.I.InGameUI.CallOneCharaContinueDialog(this.player.PlayerSlotNo);
            }
        } else {
            if (!this.IsEnableChange()) {
                return;
            }
            int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(this.player.PlayerSlotNo);
            int uiSlotNo2 = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(Singleton<InGameManager>.I.CurrentCharacterSlotNo);
            // Both slots are locked before the swap, so a second tap fails IsEnableChange.
            Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo2].IsPlayerChangeable = false;
            Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable = false;
            // The controlled character is returned before the tapped member appears in its slot.
            Singleton<InGameManager>.I.ReturnPlayer((Player)Singleton<CharacterManager>.I.myChara);
            Singleton<InGameManager>.I.AppearPlayer(this.player.PlayerSlotNo, null);
            if (Singleton<CoopManager>.I.IsCoop2p) {
                Singleton<CoopManager>.I.OnCoopCharacterChange(this.player.PlayerSlotNo, false);
            }
        }
    }

    private bool IsCoopLeavePlayer() {
        // SlotList is indexed by the player slot number, not by the UI slot.
        var client = Singleton<CoopManager>.I.SlotList[this.player.PlayerSlotNo].clientInfo;
        return client.status == CoopManager.ClientStatus.LEAVE;
    }
}

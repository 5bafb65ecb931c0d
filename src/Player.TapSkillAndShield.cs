/*
 * Extends the player character with timed tap input during skills, shield state and its visual
 * effect, a just-guard window, race-killer damage rates, kill rewards and quest handicaps. Tap
 * handling comes in two schemes: the first plays listed tap actions in order, and the second adds
 * a miss action at slot 0, a per-tap input lock and an early-tap window. Both schemes share
 * tapIndexes, tapNumOnSkill, maxTapNumOnSkill and the touchable timers, and both are reset through
 * EndTapOnSkill. In co-op, the owning instance broadcasts taps and shield changes, and peers
 * replay them without broadcasting again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// プレイヤーで定義したい処理(CharacterからPlayer指定してるの)があったらコチラ
/// </summary>
public partial class Player : Character
{
    /// <summary>
    /// Starts a watcher only while an action state is running, and binds it to the action playing
    /// right now so a later action is never skipped by mistake.
    /// </summary>
    public void SkipCurrentActionObject(object[] args) {
        PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
        if(state == null) {
            return;
        }
        StartCoroutine(SkipCurrentPlayActionObject(args, state.nowPlayingActionId));
    }

    /// <summary>
    /// Polls once per frame and stops when the state leaves the action or a different action
    /// starts. args[0] must be a boxed int and, for TARGET_DISTANCE, args[1] a boxed float, because
    /// the unboxing casts need those exact types.
    /// </summary>
    IEnumerator SkipCurrentPlayActionObject(object[] args, int targetActionId) {
        CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION condition = (CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION)(int)args[0];
        while(true) {
            yield return new WaitForEndOfFrame();
            PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
            if(state == null) {
                yield break;
            }

            if(state.nowPlayingActionId != targetActionId) {
                yield break;
            }

            switch(condition) {
            // Distance is measured to the target's surface: centres 10 apart with radius 2 give 8,
            // so a threshold of 9 skips and a threshold of 8 keeps waiting.
            case CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION.TARGET_DISTANCE: {
                    if(TargetObject == null) {
                        yield break;
                    }
                    float targetDistance = (float)args[1];
                    float distance = (TargetObject.myTransform.position - myTransform.position).magnitude
                                                                        - TargetObject.GetRadius();

                    if(targetDistance > distance) {
                            // After a skip the coroutine ends, so each call skips at most once.
                            SkipCurrentPlayActionObject(targetActionId);
                        yield break;
                    }
                }
                break;
            default:
                yield break;
            }
        }
    }

    /// <summary>
    /// Checks the state again because the coroutine may resume after the state has changed.
    /// </summary>
    private void SkipCurrentPlayActionObject(int targetActionId) {
        PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
        if(state == null) {
            return;
        }
        state.SkipCurrentActionObject(targetActionId);
    }

    // ユーザーからの入力を受け付ける(主にスキル発動時にロックしていた操作を受け付ける状態にする)
    public void SetCanUserControll() {
        UserController userController = controller as UserController;
        if(userController == null) {
            return;
        }
        userController.CanControll = true;
        userController.FixedPosition = false;
    }
    /// <summary>
    /// Same as SetCanUserControll, but input is accepted with the position held fixed.
    /// </summary>
    public void SetCanUserControllFixedPos() {
        UserController userController = controller as UserController;
        if (userController == null) {
            return;
        }
        userController.CanControll = true;
        userController.FixedPosition = true;
    }

    // ユーザーからの入力を受け付けない
    public void ResetCanUserControll() {
        UserController userController = controller as UserController;
        if(userController == null) {
            return;
        }
        userController.CanControll = false;
        userController.FixedPosition = false;
    }

    #region AutoActionTouch
    // タッチ判定を受け付け開始
    public void StartTapOnSkill(object[] args)
    {
        // args must hold a comma-separated index string and a boxed float limit in seconds.
        string indexes = (string)args[0];
        float limitTime = (float)args[1];

        IsTouchableOnSkill = true;

        // Parsed entries are appended to tapIndexes without clearing it first, so it relies on
        // EndTapOnSkill having emptied the list. For "3,-1,5" the list gets [3,5]. An unparsable
        // entry leaves TryParse's out value at 0, which passes the check.
        string[] indexArray = indexes.Split(',');

        foreach (string value in indexArray)
        {
            int index = -1;
            int.TryParse(value, out index);

            if (index >= 0)
            {
                tapIndexes.Add(index);
            }
        }

        // The tap cap equals the number of kept indexes, so each listed index can play once.
        maxTapNumOnSkill = tapIndexes.Count();
        touchableLimitTime = limitTime;

        UserController userController = controller as UserController;
        if (userController != null)
        {
            // Short taps from the user now reach OnTapOnSkill until StopTapOnSkill removes the
            // handler.
            userController.OnShortTapDelegate += OnTapOnSkill;
        }

    }
    // タッチ判定を受け付け終了
    public void StopTapOnSkill()
    {
        IsTouchableOnSkill = false;
        // Clearing the counters here also ends any tap action still playing in the current state.
        EndTapOnSkill();

        UserController userController = controller as UserController;
        if(userController != null)
        {
            userController.OnShortTapDelegate -= OnTapOnSkill;
        }
    }
    // タップしてからの入力処理
    void OnTapOnSkill(Vector2 pos)
    {
        if(!IsTouchableOnSkill)
        {
            return;
        }

        if(!IsSkillPlaying)
        {
            return;
        }

        CharacterStateAction csa = StateContext.CurrentState as CharacterStateAction;

        if (csa == null)
        {
            return;
        }

        // A tap past the cap closes input instead of playing anything.
        if (maxTapNumOnSkill <= tapNumOnSkill)
        {
            StopTapOnSkill();
            return;
        }

        // The running action object is cached on the first tap only, before any tap action
        // replaces it.
        if (tapNumOnSkill == 0)
        {
            csa.CacheCurrentActionObject();
        }

        ++tapNumOnSkill;

        // The counter is incremented first and then read with minus one, so with [3,5] the first
        // tap plays 3, the second plays 5, and a third tap stops input.
        int tapIndex = tapIndexes[tapNumOnSkill - 1];
        csa.PlayTapActionObject(tapIndex);

        if(Singleton<CoopManager>.I.IsCoop)
        {
            // Only the instance that owns this player sends the tap, so replayed taps are not
            // echoed back.
            if(IsOriginal || IsStandalone)
            {
                Coop_Model_SkillTouch param = new Coop_Model_SkillTouch() {
                    index = tapIndex,
                    invalidTime = 0f,
                    version = 1,
                    dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this)
                };

                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(param);
            }
        }
    }
    /// <summary>
    /// Replays a tap received from a peer and follows the packet's version. It opens the touch flag
    /// on the first tap so the guards in the local handlers pass.
    /// </summary>
    void OnPuppetTapOnSkill(int index, float invalidTime, int version) {
        CharacterStateAction csa = StateContext.CurrentState as CharacterStateAction;

        if(csa == null) {
            return;
        }
        if(version == 2) {
            bool isMissTap = (index == MISS_ACTION_INDEX);
            // A version 2 miss with forceEndFlag first cuts off the tap action already playing,
            // matching OnTapOnMiss.
            if(isMissTap && forceEndFlag) {
                if(csa.IsPlayingTapActionObject()) {
                    csa.EndTapActionObject();
                }
            } else if(tapNumOnSkill == 0) {
                csa.CacheCurrentActionObject();
                IsTouchableOnSkill2 = true;
            }

            // Marking the miss as handled stops this peer from starting its own miss action on
            // timeout.
            IsSkipMissAction = true;

            // Miss taps play but do not count toward the tap total.
            if(!isMissTap) { 
                ++tapNumOnSkill;
            }
            // Sending is turned off so the replayed tap is not broadcast again.
            PlayTapAction(csa, index, invalidTime, false);
        } else {
            if(tapNumOnSkill == 0) {
                csa.CacheCurrentActionObject();
                IsTouchableOnSkill = true;
            }
            // The version 1 replay keeps the cap check and tap order of OnTapOnSkill, but plays
            // the index it received rather than looking it up.
            if(maxTapNumOnSkill <= tapNumOnSkill) {
                StopTapOnSkill();
                return;
            }
            ++tapNumOnSkill;
            csa.PlayTapActionObject(index);
        }
    }

    // タッチ判定受け付け時に更新
    private void UpdateTouchableStateOnSkill()
    {
        // 制限時間
        touchableTimer += Singleton<TimeManager>.I.DeltaTime3D;
        // The limit is checked every frame, and StopTapOnSkill resets touchableTimer, so input
        // closes only once.
        if (touchableTimer >= touchableLimitTime)
        {
            StopTapOnSkill();
        }

        // == Friend用
        if(controller is FriendAIController)
        {
            // A friend AI taps at even intervals. With a 3 second limit and 3 taps the interval is
            // 1, so taps land at 1, 2 and 3 seconds. With a cap of 0, the float division gives
            // infinity or NaN, the comparison fails, and no auto tap happens.
            float interval = touchableLimitTime / (float)maxTapNumOnSkill;
            if (touchableTimer >= ((float)tapNumOnSkill + 1f) * interval)
            {
                OnTapOnSkill(Vector2.zero);
            }
        }
    }

    /// <summary>
    /// Resets all state shared by both tap schemes. EndTapOnSkill2 calls it before clearing its own
    /// extra fields.
    /// </summary>
    private void EndTapOnSkill()
    {
        tapIndexes.Clear();
        tapNumOnSkill = 0;
        maxTapNumOnSkill = 0;
        touchableLimitTime = 0.0f;
        touchableTimer = 0.0f;

        CharacterStateAction csa = StateContext.CurrentState as CharacterStateAction;
        if(csa != null)
        {
            csa.EndTapActionObject();
        }
    }
    #endregion //AutoActionTouch

    #region AutoActionTouch2
    private bool IsTouchableOnSkill2
    {
        get; set;
    }

    private bool IsStartMissAction
    {
        get; set;
    }

    private bool IsSkipMissAction
    {
        get; set;
    }

    /// <summary>
    /// Reads the index list and the per-tap lock times in parallel, and only up to the shorter
    /// list's length. "0,4,6" with "0.1,0.2,0.2" gives indexes [0,4,6], locks [0.1,0.2,0.2] and a
    /// cap of 3, which StartTapOnSkill2 lowers to 2.
    /// </summary>
    private void TapSkillSetup(string indexes, string tapInvalidTime, float limitTime)
    {
        string[] indexArray = indexes.Split(',');
        string[] invalidTimeArray = tapInvalidTime.Split(',');
        int arraySize = indexArray.Length;
        if (arraySize != invalidTimeArray.Length)
        {
            arraySize = Mathf.Min(arraySize, invalidTimeArray.Length);
        }

        for(int i = 0; i < arraySize; i++)
        {
            string value = indexArray[i];
            int index = -1;
            // A negative index is dropped, but its lock time is still read and added to the other
            // list on its own.
            int.TryParse(value, out index);
            if (index >= 0)
            {
                tapIndexes.Add(index);
            }

            value = invalidTimeArray[i];
            float invalidTime = 0f;
            float.TryParse(value, out invalidTime);
            if (invalidTime >= 0)
            {
                tapInvalidLimitTimeList.Add(invalidTime);
            }
        }

        int indexesCount = tapIndexes.Count();
        if (arraySize != invalidTimeArray.Length)
        {
            arraySize = Mathf.Min(indexesCount, tapInvalidLimitTimeList.Count());
        }

        // Both timers restart so a new tap window never inherits time from an earlier one.
        maxTapNumOnSkill = indexesCount;
        touchableLimitTime = limitTime;
        touchableTimer = 0f;
        tapInvalidTimer = 0f;
    }

    private void EndTapOnSkill2()
    {
        // tapNum is saved before the reset because it selects which delegate was subscribed at
        // start, and the handler must be removed from that same delegate.
        int endTapNum = tapNum;
        EndTapOnSkill();
        tapInvalidLimitTimeList.Clear();

        tapInvalidTimer = 0f;
        tapNum = 0;
        successTime = 0f;
        missNum = 0;
        forceEndFlag = false;

        IsTouchableOnSkill2 = false;
        IsStartMissAction = false;
        IsSkipMissAction = false;

        UserController userController = controller as UserController;
        if (userController != null)
        {
            if (endTapNum == 2)
            {
                userController.OnDFShortTapDelegate -= OnTapOnSkill2;
            }
            else
            {
                userController.OnShortTapDelegate -= OnTapOnSkill2;
            }
        }

    }

    /// <summary>
    /// args must be a boxed int status id and a boxed int skill id. The skill restarts only if the
    /// player has that status, a state context exists, the player is not in a predation state and
    /// the skill id is positive.
    /// </summary>
    public void CheckStatusAction(object[] args) {
        int check_state = (int)args[0];
        int skillId = (int)args[1];

        CharacterStatus csStatus = GetStatus((Refer.Status)check_state);
        bool isNotStateContext = this.StateContext != null ? !(this.StateContext.CurrentState is CharacterStatePredation) : false;
        if (csStatus != null && isNotStateContext && skillId > 0) {
            ActionSkillReStart();
            Idle();
            PlaySkill(skillId, CharacterStateAction.SKILL_TYPE.NONE);
        }

    }

    /// <summary>
    /// args must hold seven boxed values in this order: index string, lock time string, float
    /// limit, int tap mode, float success time, int miss count and bool force-end flag.
    /// </summary>
    public void StartTapOnSkill2(object[] args)
    {
        string indexes = (string)args[0];
        string invalidTime = (string)args[1];
        float limitTime = (float)args[2];
        tapNum = (int)args[3];
        successTime = (float)args[4];
        missNum = (int)args[5];
        forceEndFlag = (bool)args[6];

        TapSkillSetup(indexes, invalidTime, limitTime);

        // The scheme needs a miss entry at index 0 plus at least one real tap. Otherwise it closes
        // at once and marks the miss as handled, so no miss action plays. The short-circuit keeps
        // tapIndexes[0] from being read when the list is empty.
        if (maxTapNumOnSkill <= 1 || tapIndexes[0] != 0)
        {
            EndTapOnSkill2();
            IsSkipMissAction = true;
            return;
        }
        // With [0,4,6] the cap becomes 2, because the miss entry is never tapped directly.
        maxTapNumOnSkill--;//miss skill, 0番目はカウント省く

        UserController userController = controller as UserController;
        if (userController != null)
        {
            // A tapNum of 2 listens to OnDFShortTapDelegate, and any other value listens to the
            // plain short tap. EndTapOnSkill2 must use the same choice to unsubscribe.
            if (tapNum == 2)
            {
                userController.OnDFShortTapDelegate += OnTapOnSkill2;
            }
            else
            {
                userController.OnShortTapDelegate += OnTapOnSkill2;
            }
        }

        IsTouchableOnSkill2 = true;
        IsStartMissAction = false;
        IsSkipMissAction = false;
    }

    // input control
    private void OnTapOnSkill2(Vector2 pos)
    {
        // Once a miss has played or been suppressed, further taps in this window are ignored.
        if (IsSkipMissAction)
        {
            return;
        }

        CharacterStateAction csa = StateContext.CurrentState as CharacterStateAction;

        if(!CheckTapAction(csa))
        {
            return;
        }

        // max num
        if (maxTapNumOnSkill <= tapNumOnSkill)
        {
            StopTapOnSkill2();
            return;
        }

        // invalid time
        if (successTime > touchableTimer)
        {
            IsStartMissAction = true;
            return;
        }
 
        if (tapNumOnSkill == 0)
        {
            csa.CacheCurrentActionObject();
        }

        {
            // Pre-increment skips slot 0. With [0,4,6] the first valid tap plays 4 with lock time
            // 0.2, and the second plays 6.
            ++tapNumOnSkill;// indexes[0] is MISS
            int index = tapIndexes[tapNumOnSkill];
            float invalidTime = tapInvalidLimitTimeList[tapNumOnSkill];
            PlayTapAction(csa, index, invalidTime);
        }
    }

    /// <summary>
    /// Plays the miss entry and returns false when the guards block it, such as during an input
    /// lock, so the caller can clear the request.
    /// </summary>
    private bool OnTapOnMiss()
    {
        CharacterStateAction csa = StateContext.CurrentState as CharacterStateAction;

        if (!CheckTapAction(csa))
        {
            return false;
        }

        // With forceEndFlag the running tap action is ended so the miss replaces it at once.
        // Without it, the first-tap cache is filled as for a normal tap.
        if (forceEndFlag)
        {
            if (csa.IsPlayingTapActionObject())
            {
                csa.EndTapActionObject();
            }
        }
        else if (tapNumOnSkill == 0)
        {
            csa.CacheCurrentActionObject();
        }

        {
            int index = tapIndexes[MISS_ACTION_INDEX];
            float invalidTime = tapInvalidLimitTimeList[MISS_ACTION_INDEX];
            PlayTapAction(csa, index, invalidTime);
        }
        return true;
    }

    /// <summary>
    /// These are the shared guards for the second scheme: an action state must be running, the
    /// window must be open, a skill must be playing and no lock time may remain.
    /// </summary>
    private bool CheckTapAction(CharacterStateAction csa)
    {
        if(csa == null)
        {
            return false;
        }

        if(!IsTouchableOnSkill2)
        {
            return false;
        }

        if(!IsSkillPlaying)
        {
            return false;
        }

        if (tapInvalidTimer > 0f)
        {
            return false;
        }
        return true;
    }

    private void PlayTapAction(CharacterStateAction csa, int index, float invalidTime, bool isSendPacket = true)
    {
        //アニメーションの切替と同時に次の入力を行うと
        //先頭フレームの次のフレームで最後のフレームに飛ぶことがある。
        //無効時間を少しでも開けることで回避 
        csa.PlayTapActionObject(index);

        // Input stays locked until UpdateTouchableStateOnSkill2 counts this down to zero.
        tapInvalidTimer = invalidTime;

        // The lock time is taken back from the elapsed time so it does not shorten the window. At
        // 1.0 seconds with a 0.2 lock, the timer drops to 0.8.
        touchableTimer -= invalidTime;

        if(isSendPacket && Singleton<CoopManager>.I.IsCoop)
        {
            if(IsOriginal || IsStandalone) {
                Coop_Model_SkillTouch param = new Coop_Model_SkillTouch() {
                    index = index,
                    invalidTime = invalidTime,
                    version = 2,
                    dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this)
                };

                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(param);
            }
        }
    }

    /// <summary>
    /// At the limit or cap, a player with no more taps than missNum gets the miss action first.
    /// After the miss, IsSkipMissAction is set, and the next call ends the window.
    /// </summary>
    public void StopTapOnSkill2()
    {
        if (!IsTouchableOnSkill2)
        {
            return;
        }

        // With missNum 0 and no taps at timeout, the miss flag is raised. On the next frame the
        // timer is still past the limit, so this runs again and ends the window.
        if (tapNumOnSkill <= missNum && !IsSkipMissAction)
        {
            IsStartMissAction = true;
            return;
        }

        EndTapOnSkill2(); 
    }

    // タッチ判定受け付け時に更新
    private void UpdateTouchableStateOnSkill2()
    {
        // A pending miss is tried before timers move. If the lock still blocks it, the request is
        // dropped, and a later timeout raises it again through StopTapOnSkill2.
        if (IsStartMissAction)
        {
            if (OnTapOnMiss())
            {
                IsStartMissAction = false;
                IsSkipMissAction = true;
                return;
            }
            IsStartMissAction = false;
        }

        float dt = Singleton<TimeManager>.I.DeltaTime3D;

        // 制限時間
        touchableTimer += dt;
        // The lock counts down on the same delta, so it may go below zero. CheckTapAction only
        // tests whether it is above zero.
        if (tapInvalidTimer > 0f)
        {
            tapInvalidTimer -= dt;
        }

        if (touchableTimer >= touchableLimitTime)
        {
            StopTapOnSkill2();
        }

        // == Friend用
        if (controller is FriendAIController)
        {
            // Unlike the first scheme this uses n times the interval, so the first auto tap is due
            // at once, but it waits while the early-tap window is still open. With a 3 second
            // limit and a cap of 2, taps become due at 0 and 1.5 seconds.
            float interval = touchableLimitTime / (float)maxTapNumOnSkill;
            if (touchableTimer >= (float)tapNumOnSkill * interval)
            {
                if (successTime > touchableTimer)
                {
                    return;
                }
                OnTapOnSkill2(Vector2.zero);
            }
        }
    }
    #endregion

    #region check character status
    /// <summary>
    /// ステート「変化への法則」有効化
    /// </summary>
    public void enableRuleNoChange() {
        // Does nothing when the player lacks the status, and otherwise marks it as changed.
        if (GetStatus(Refer.Status.RuleNoChange) == null) {
            return;
        }
        CharacterStatusRuleNoChange sts = GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;
        sts.setChanged();
    }
    #endregion //check character status

    #region shield

    /// <summary>
    /// A shield counts only when it is not broken, has value left, the player is idle or attacking,
    /// and shielding is switched on. Any other state, or a missing state, reports no shield.
    /// </summary>
    public bool IsShieldActive()
    {
        if (IsShieldBreak == true || this.ShieldValue <= 0)
        {
            return false;
        }
        int id = (StateContext == null || StateContext.CurrentState == null) ? -1 : StateContext.CurrentState.GetID();
        switch(id)
        {
            case (int)Character.StateID.Idle:
            case (int)Character.StateID.Attack:
                break;
            default:
                return false;
        }
        return isShielding;
    }
    public void SetShielding(bool isEnable, bool isSync = true)
    {
        // A player with no shield capacity ignores shield toggles entirely, including sync.
        if(ShieldValueMax <= 0) {
            return;
        }

        isShielding = isEnable;

        if (isEnable)
        {
            CreateShieldEffect();

            // Turning the shield on starts the just-guard window, and turning it off cancels it.
            // UpdateJustGurd closes the window when time runs out.
            if (LancerImproveEnable)
            {
                isJustGurdJudging = true;
                justGurdTimer = 0f;
            }
        }
        else
        {
            DeleteShieldEffect();

            if (LancerImproveEnable)
            {
                isJustGurdJudging = false;
                justGurdTimer = 0f;
            }
        }

        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoop)
        {
            // Callers pass isSync false to apply a change without broadcasting it again.
            if (isSync)
            {
                Coop_Model_Shield param = new Coop_Model_Shield();

                param.isShield = isEnable;
                param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(param);
            }
        }
    }

    /// <summary>
    /// シールドエフェクト生成・移動
    /// </summary>
    protected void CreateShieldEffect()
    {
        // Any earlier effect is removed first, so only one shield effect follows the player.
        DeleteShieldEffect();

        var EffecId = EffectManager.Effect.Shield;

        if (LancerImproveEnable)
        {
            EffecId = EffectManager.Effect.Shield2;
            Singleton<SoundManager>.I.PlaySE(SoundManager.SE.skill_ch_L_01.ToString(), false, 0f, false);
        }

        m_ShieldEffect = Singleton<EffectManager>.I.Create(EffecId, myTransform);
        m_ShieldEffect.Parent = myTransform;
        m_ShieldEffect.LocalPosition = Vector3.zero;
        m_ShieldEffect.isDependRotation = false;

        // Each material's base inner colour and alpha power are recorded so later tinting can
        // blend from them. If several particles have the property, the last one read wins.
        foreach (ParticleSystem p in m_ShieldEffect.particles)
        {
            if( p.renderer.material.HasProperty("_InnerColor") ) {
                this.m_ShieldEffectDefaultColor = p.renderer.material.GetColor( "_InnerColor") ;
            }
            if( p.renderer.material.HasProperty("_AlphaPower") ) {
                this.m_ShieldEffectDefaultAlphaPower = p.renderer.material.GetFloat( "_AlphaPower" ) ;
            }
        }

        // The start-up effect lasts 0.2 seconds, or the just-guard time with the improvement on.
        // After that, UpdateShieldEffect swaps in the steady effect.
        shieldGenerateEffectTimer = 0.2f;
        if (LancerImproveEnable)
        {
            shieldGenerateEffectTimer = Singleton<GlobalDataManager>.I.m_Player.info.justGurdTime;
        }

        // Applies the current tint right away so the new effect does not show full colour for one
        // frame.
        UpdateShieldEffect();
    }

    /// <summary>
    /// シールドエフェクト更新
    /// </summary>
    protected void UpdateShieldEffect()
    {
        if (m_ShieldEffect == null)
        {
            return;
        }

        // When the start-up timer runs out, the effect is replaced by the steady UpdateShield
        // effect, and base colour and alpha are read again from its materials.
        if (shieldGenerateEffectTimer > 0f)
        {
            shieldGenerateEffectTimer -= Singleton<TimeManager>.I.DeltaTime3D;
            if (shieldGenerateEffectTimer <= 0f)
            {
                DeleteShieldEffect();

                m_ShieldEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.UpdateShield, myTransform);
                m_ShieldEffect.Parent = myTransform;
                m_ShieldEffect.LocalPosition = Vector3.zero;
                m_ShieldEffect.isDependRotation = false;

                    foreach( ParticleSystem p in m_ShieldEffect.particles ) {
                        if( p.renderer.material.HasProperty("_InnerColor") ) {
                            this.m_ShieldEffectDefaultColor = p.renderer.material.GetColor( "_InnerColor") ;
                        }
                        if( p.renderer.material.HasProperty("_AlphaPower") ) {
                            this.m_ShieldEffectDefaultAlphaPower = p.renderer.material.GetFloat( "_AlphaPower" ) ;
                        }
                    }
            }
        }

            // The hit flash timer is clamped at zero so the blend below stays at the base alpha
            // when there is no hit.
            this.shieldHitEffectTimer -= Singleton<TimeManager>.I.DeltaTime3D;
            if( this.shieldHitEffectTimer < 0f ) {
                this.shieldHitEffectTimer = 0f;
            }

            foreach( ParticleSystem p in m_ShieldEffect.particles ) {
                if( p.renderer.material.HasProperty("_AlphaPower") ) {
                    float dif = 0.2f - this.m_ShieldEffectDefaultAlphaPower;
                    // Alpha moves from the base value toward 0.2 in step with the remaining flash
                    // time. A base of 1.0 at half the flash time gives 0.6.
                    float cur = this.m_ShieldEffectDefaultAlphaPower + dif * (this.shieldHitEffectTimer / this.shieldHitEffectTimerMax);
                    p.renderer.material.SetFloat( "_AlphaPower", cur ) ;
                }

            }
 
        Color red = Color.red;

        Color altColor = m_ShieldEffectDefaultColor;
        // The tint shifts toward red as the shield drains. At 25% shield the colour is 0.25 of the
        // base colour plus 0.75 red, and with no max the colour is fully red.
        float mul = ((int)ShieldValueMax <= 0) ? (0f) : ((float)(int)ShieldValue / (float)(int)ShieldValueMax);
        Color shieldColor = altColor * mul + red * (1f - mul);

        shieldColor.a = 0.5f; 
        foreach ( ParticleSystem p in m_ShieldEffect.particles ) {
            if( p.name == "Ig_ring_A" || p.name == "Ig_ring_B") { // ふちの輪は赤くしない
                continue;
            }

            // Renderer.material gives this renderer its own material instance, so tinting does not
            // change other objects that use the shared material.
            Material m =p.renderer.material; 
            if (m.HasProperty("_InnerColor"))
            {
                m.SetColor("_InnerColor", shieldColor);
            }
            if (m.HasProperty("_TintColor"))
            {
                m.SetColor("_TintColor", shieldColor);
            }
        }
    }

    /// <summary>
    /// シールドエフェクト削除
    /// </summary>
    protected void DeleteShieldEffect()
    {

        // Clearing the reference lets UpdateShieldEffect skip its work until a new effect is
        // created.
        if (m_ShieldEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(m_ShieldEffect, false);
            m_ShieldEffect = null; 
        }
    }
    #endregion //shield

    /// <summary>
    /// ジャストガード更新
    /// </summary>
    private void UpdateJustGurd()
    {
        // Runs only while a just-guard window is open. The window closes once the configured
        // just-guard time has passed since the shield went up.
        if(!isJustGurdJudging)
        {
            return;
        }

        justGurdTimer += Singleton<TimeManager>.I.DeltaTime3D;
        if(justGurdTimer >= Singleton<GlobalDataManager>.I.m_Player.info.justGurdTime)
        {
            isJustGurdJudging = false;
            justGurdTimer = 0f;
        }
    }

    #region kill

    /// <summary>
    /// Returns the largest ratio among the group's entries for this race, as a multiplier. Ratios
    /// of 150 and 120 give 1.5. A zero race or group, an unknown group or no matching race gives 0.
    /// </summary>
    float getRaceKillerRateTarget(int race, int groupId)
    {
        if (race == 0 || groupId == 0)
        {
            return 0f;
        }

        float maxRate = 0f; // 最大倍率
        bool isMaxRate = false; // 倍率の比較を行ったか

        RaceKillerMasterModel.Param raceKillerMaster = Singleton<GlobalDataManager>.I.m_RaceKillerMaster;
        RaceKillerMasterModel.TargetGroup tg = raceKillerMaster.groups.Find((RaceKillerMasterModel.TargetGroup grp) =>
        {
            return (grp.groupId == groupId);
        });
        if (tg != null)
        {
            foreach (var rp in tg.raceParams)
            {
                if (rp.race == race)
                {
                    float rate = rp.ratio / 100.0f;

                    // The isMaxRate check makes the first match always count, even if its rate is
                    // not above 0.
                    if (maxRate < rate || false == isMaxRate)
                    {
                        maxRate = rate;
                        isMaxRate = true;
                    }
                }
            }
        }
        return maxRate;
    }

    /// <summary>
    /// Adds, for each passive race-killer entry, the best rate among the target's races. Two
    /// entries whose best rates are 1.5 and 0.3 give 1.8, and entries with no matching race add
    /// nothing.
    /// </summary>
    public float GetRaceKillerRatePS(List<int> targetRaces)
    {
        float rate = 0.0f;

        foreach (var studyCondition in psRaceKillerSkillData)
        {
            bool isAnyTarget = false; // 対象ターゲットが存在するか
            float maxRate = 0f; // 最大倍率
            bool isMaxRate = false; // 倍率の比較を行ったか

            foreach (var race in targetRaces)
            {
                // 該当モンスターの種族が討伐者エクストラだったら
                if (this.IsRaceKillerTarget(race, studyCondition.groupId))
                {
                    isAnyTarget = true;

                    float race_rate = getRaceKillerRateTarget(race, studyCondition.groupId); // 対象ターゲットのレート
                    if (maxRate < race_rate || false == isMaxRate)
                    {
                        maxRate = race_rate;
                        isMaxRate = true;
                    }
                }// end of if
            } // end of foreach

            if (isAnyTarget) // 一致対象があったら
            {
                rate += maxRate;
            }
        } // end of foreach

        return rate;
    }

    /// <summary>
    /// Works like one passive entry, but the group id comes from the hit data's Num0, so the result
    /// is the best single rate or 0.
    /// </summary>
    public float GetRaceKillerRateAS(List<int> targetRaces, AttackTable.HitData hitData)
    {
        float rate = 0.0f;
        int groupId = (int)hitData.Num0;
        bool isAnyTarget = false; // 対象ターゲットが存在するか
        float maxRate = 0f; // 最大倍率
        bool isMaxRate = false; // 倍率の比較を行ったか

        foreach (var race in targetRaces)
        {
            // 該当モンスターの種族が討伐者エクストラだったら
            if (this.IsRaceKillerTarget(race, groupId))
            {
                isAnyTarget = true;

                float race_rate = getRaceKillerRateTarget(race, groupId); // 対象ターゲットのレート
                if (maxRate < race_rate || false == isMaxRate)
                {
                    maxRate = race_rate;
                    isMaxRate = true;
                }
            }// end of if
        } // end of foreach

        if (isAnyTarget) // 一致対象があったら
        {
            rate += maxRate;
        }

        return rate;
    }

    /// <summary>
    /// The buff boost is added only when a race matches. With no match, or a group id of zero or
    /// less, the result is 0.
    /// </summary>
    public float GetRaceKillerRateAdd(List<int> targetRaces, int groupId)
    {
        float addRate = 0.0f;

        if (groupId > 0)
        {
            bool isAnyTarget = false; // 対象ターゲットが存在するか
            float maxRate = 0f; // 最大倍率
            bool isMaxRate = false; // 倍率の比較を行ったか

            foreach (var race in targetRaces)
            {
                // 該当モンスターの種族が討伐者エクストラだったら
                if (this.IsRaceKillerTarget(race, groupId))
                {
                    isAnyTarget = true;

                    float rate = getRaceKillerRateTarget(race, groupId); // 対象ターゲットのパラメータ
                    if (maxRate < rate || false == isMaxRate)
                    {
                        maxRate = rate;
                        isMaxRate = true;
                    }
                }// end of if
            } // end of foreach

            if (isAnyTarget) // 一致対象があったら
            {
                addRate = maxRate + BuffBoostRate;
            }
        }

        return addRate;
    }

    #region SE play
    /// <summary>
    /// 特定SEの再生
    /// </summary>
    private void PlaySEVoice(string se)
    {
        // Voice sound effects are skipped when voice volume is zero or lower.
        if (Singleton<GlobalDataManager>.I.m_Config.volumeVoice <= 0f)
        {
            return;
        }
        Singleton<SoundManager>.I.PlaySE(se, false, 0f, true);
    }
    #endregion //SE play

    /// <summary>
    /// Only real kills count. The total drives the kill-interval checks in GainHP and GainSP.
    /// </summary>
    public void OnKill(Character character)
    {
        if(character == null)
        {
            return;
        }

        killCount++;
        OnKillGain();
    }

    public void OnKillGain()
    {
        // HP and SP gains are tried only when at least one kill-gain condition exists.
        if (multiKillGainConditions.Any())
        {
            GainHP();
            GainSP();
        }
        if (this.hasKillBuff)
        {
            GainBuff();
        }
    }

    private bool IsGainBuffValid()
    {
        return (hasKillBuff && OnKillBuff != null) ? true : false;
    }

    private void GainBuff()
    {
        if (!IsGainBuffValid())
        {
            return;
        }

        // The effect plays only when StackBuff reports that a stack was added.
        bool is_gain = OnKillBuff.StackBuff();
        if (is_gain)
        {
            int effect_id = 1497;

            EffectController effCtl = Singleton<EffectManager>.I.Create(effect_id, myTransform);
            if (effCtl != null)
            {
                effCtl.Parent = myTransform;
                effCtl.LocalPosition = Vector3.zero;
                effCtl.LocalScale = Vector3.one;
                effCtl.isDependRotation = false;
            }
        }
    }

    private void GainHP()
    {
        float hpKillGainRate = 0;
        float hpKillGainValue = 0;

        if (0 < killCount && multiKillGainConditions != null)
        {
            // Each condition whose interval divides the kill count adds its rate and flat value.
            // Its intervalKillGainCount must be nonzero because the modulo is taken by it.
            foreach (var condition in multiKillGainConditions)
            {
                if (killCount % condition.intervalKillGainCount == 0)
                {
                    hpKillGainRate += condition.hpKillGainRate;
                    hpKillGainValue += condition.hpKillGainValue;
                    if (0 < condition.gainEffectId)
                    {
                        PlayEffect(condition.gainEffectId, this.name, Vector3.zero);
                    }
                }
            }
        }

        // At the third kill, a condition with interval 3, rate 0.05 and value 10 gives 1000 MaxHp
        // times 0.05 plus 10, which is 60 HP healed. A negative total becomes self-damage instead.
        var addGainValue = Util.Ftoi(this.MaxHp * hpKillGainRate + hpKillGainValue);
        if (addGainValue > 0)
        {
            HealData healData = new HealData(addGainValue, true, Refer.AttackTarget.Myself);
            this.Heal(healData);
        }
        else if (addGainValue <= -1)
        {
            int toValue = Mathf.Abs(addGainValue);
            // damage
            AttackCollision.Attack haddkCollisionAttackData = new AttackCollision.Attack();
            haddkCollisionAttackData.AttackValue = toValue;
            DamageData damageData = new DamageData();
            damageData.Setup(haddkCollisionAttackData, null, -1, this.defence, null, false, true, false, DamageFont.ColorType.ToUser, true);
            // The negative gain is applied as self-inflicted damage of that size.
            damageData.IsDestruct = true;
            this.Damage(damageData);
        }

    }

    private void GainSP()
    {
        float spKillGainRate = 0;
        float spKillGainValue = 0;

        if (0 < killCount && multiKillGainConditions != null)
        {
            foreach (var condition in multiKillGainConditions)
            {
                if (killCount % condition.intervalKillGainCount == 0)
                {
                    spKillGainRate += condition.spKillGainRate;
                    spKillGainValue += condition.spKillGainValue;
                    if (0 < condition.gainEffectId)
                    {
                        PlayEffect(condition.gainEffectId, this.name, Vector3.zero);
                    }
                }
            }
        }

        // Uses the same rules as GainHP, applied to max SP. A negative total drains SP, and a zero
        // total does nothing.
        var addGainValue = Util.Ftoi((int)this.MaxSp * spKillGainRate + spKillGainValue);
        if (addGainValue > 0)
        {
            Refer.AttackTarget target = Refer.AttackTarget.Myself;
            SpHealData spHealData = new SpHealData(addGainValue, true, target, this);
            SpHeal(spHealData, false, true, false);
        }
        else if (addGainValue <= -1)
        {
            SpDamageData spDamageData = new SpDamageData(Mathf.Abs(addGainValue), true, Refer.AttackTarget.Myself, Vector3.zero);
            SpDamage(spDamageData);
        }
    }
    #endregion //kill

    #region mentalup

    /// <summary>
    /// Both the enabled flag and parameter data are required before hits are forwarded.
    /// </summary>
    public bool IsMentalUpsageValid()
    {
        return (isEnableMentalUpsage && paramMentalUpsage != null) ? true : false;
    }

    public void OnHitAttackMentalUpsage(int skillId)
    {
        if (IsMentalUpsageValid()) {
            paramMentalUpsage.OnHitAttack(skillId);
        }
    }
    #endregion

    #region handicap

    public void SetupHandicap()
    {
        // Cleared first so a player outside the game manager does not keep an earlier quest's
        // handicap.
        questHandicap = null;
        if(Singleton<InGameManager>.IsValid()) {
            questHandicap = Singleton<InGameManager>.I.generate.handicap;
        }

        if (questHandicap != null && questHandicap.IsHandicap)
        {
            // Starting HP is clamped to the range 1 to MaxHp, so a handicap of 0 still leaves 1
            // HP.
            if (questHandicap.IsHandicapHP)
            {
                // 初期HPを変更
                this.Hp = Mathf.Max(1, (int)questHandicap.InitHP);
                // MAXを超過したら変更
                if (this.Hp > this.MaxHp)
                    this.Hp = this.MaxHp;
            }

            // Starting SP is clamped to the range 0 to MaxSp.
            if (questHandicap.IsHandicapSP)
            {
                // 初期SPを変更
                this.Sp = (XorInt)Mathf.Max(0, (int)questHandicap.InitSP);
                // MAXを超過したら変更
                if ((int)this.Sp > (int)this.MaxSp)
                    this.Sp = this.MaxSp;
            }

            if ((int)questHandicap.AddSPR != 0)
            {
                // SPR追加
                handicapSpr = (int)questHandicap.AddSPR;
            }

            // バンスキル設定
            SetBanSkill();
        }
    }

    /// <summary>
    /// ハンデ設定に基づきバンスキルスロット設定
    /// </summary>
    private void SetBanSkill()
    {
        if (questHandicap == null)
        {
            return;
        }

        // Bans are rebuilt from scratch, so slots banned by an earlier setup are released.
        this.HandicapBanSkillSlotList.Clear();
        this.handicapSkillBanned = false;

        // Checks the four action skill slots. Empty slots, with an id below zero, are skipped, and
        // each category bans its slot only when the handicap says so.
        for (int slotNo = 0; slotNo < 4; slotNo++)
        {
            int id = GetSlotActionSkillId(slotNo);
            if (id < 0)
                continue;

            ActionSkillTable.Data skillBaseData = ActionSkillTable.Datas[id];
            switch (skillBaseData.category)
            {
                case Refer.ActionSkillCategory.Heal:
                    if (questHandicap.IsBanOnHeal)
                        AddBanSlot(slotNo);
                    break;
                case Refer.ActionSkillCategory.NearAttack:
                    if (questHandicap.IsBanOnNearAttack)
                        AddBanSlot(slotNo);
                    break;
                case Refer.ActionSkillCategory.FarAttack:
                    if (questHandicap.IsBanOnFarAttack)
                        AddBanSlot(slotNo);
                    break;
                case Refer.ActionSkillCategory.Reinforcement:
                    if (questHandicap.IsBanOnReinforcement)
                        AddBanSlot(slotNo);
                    break;
                case Refer.ActionSkillCategory.OperationAttack:
                    if (questHandicap.IsBanOnOperation)
                        AddBanSlot(slotNo);
                    break;
                default:
                    break;
            }
        }

    }

    /// <summary>
    /// Adds each slot once, and raises handicapSkillBanned when at least one slot is banned.
    /// </summary>
    private void AddBanSlot(int slotNo)
    {
        if (!HandicapBanSkillSlotList.Contains(slotNo))
        {
            HandicapBanSkillSlotList.Add(slotNo);
            handicapSkillBanned = true;
        }
    }

    /// <summary>
    /// Reports whether the handicap banned the given slot.
    /// </summary>
    public bool IsBanSkillBySlotNo(int slotNo)
    {
        // check by banned action skill
        if (HandicapBanSkillSlotList.Contains(slotNo))
        {
            return true;
        }
        return false;
    }

    #endregion
}

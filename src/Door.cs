/*
 * Drives a stage door between open and closed states, checking each frame whether the condition
 * for the opposite state has been met. Update adds the frame time to a timer for the current
 * state, then calls JudgeOpen while closed or JudgeClose while open. Those read a type code and
 * two values from the door's generate data, and when the condition holds they call Open or Close,
 * which install a DoorStateOpen or DoorStateClose. Entering a state sets the animator flag, writes
 * isOpen and an open or close count into the shared InGameManager.Door data, and zeroes both
 * timers. Switch, puzzle switch and event lists are fetched from the StageManager on first use and
 * cached; in coop only the room owner changes state locally, and other clients follow through
 * HandleCoopEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static QuestGenerateModel.Stage;

public class Door : PlacementObject
{
    private Animator animator;

    public bool isDefaultOpen;

    /// <summary>
    /// Seconds accumulated from DeltaTime3D while the door is open; zeroed on every state entry, so
    /// the SECOND close rule measures time since the door last opened.
    /// </summary>
    protected float openingTimer;
    /// <summary>
    /// Seconds accumulated while the door is closed, zeroed on every state entry; the SECOND open
    /// rule compares it with open0_val1.
    /// </summary>
    protected float closingTimer;

    /// <summary>
    /// Extra condition codes matched against the same open0 and close0 values as the Door.Type
    /// cases; they select the range-based multiple-switch and symbol rules.
    /// </summary>
    private enum JudgeType
    {
        MULTIPLE_VALID_SWICTH = 6,
        MULTIPLE_INVALID_SWITCH = 7,
        MULTIPLE_SYMBOL_ALPHA = 8,
        MULTIPLE_SYMBOL_BETA = 9,
        MULTIPLE_SYMBOL_GAMMA = 10,
        MULTIPLE_SYMBOL_NO_SET = 11,
    }

    /// <summary>
    /// Adds the door id and default-open flag to the base save data; doorId stays -1 unless
    /// CreateSaveData copies a set id.
    /// </summary>
    [Serializable]
    public new class SaveData : PlacementObject.SaveData
    {
        public bool isDefaultOpen = false;
        public int doorId = -1;
    }

    /// <summary>
    /// OPEN follows CLOSE at 4 and Max is 5; the two door states return these values from GetID.
    /// </summary>
    public enum StateID
    {
        CLOSE = 3,
        OPEN,
        Max,
    }

    /// <summary>
    /// Open state: on entry it sets the animator flag, marks the quest data open, increments
    /// openCount, zeroes both timers and refreshes the obstacle bounds; its Update later refreshes
    /// the path graphs once.
    /// </summary>
    public class DoorStateOpen : PlacementObject.PlacementObjectStateIdle
    {
        public DoorStateOpen(Door p) : base(p)
        {
        }

        public override int GetID()
        {
            return (int)Door.StateID.OPEN;
        }

        /// <summary>
        /// Set by Open before the state is installed; when true, entering the state shows the
        /// door-open line dialog.
        /// </summary>
        public bool WithMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Stays true until the path graphs have been refreshed once for this state instance; each
        /// Open call builds a new instance, so every opening gets its own refresh.
        /// </summary>
        private bool isMoving = true;

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);

            Door cast_owner = owner as Door;
            if (cast_owner == null)
            {
                return;
            }

            if (WithMessage)
            {
                Singleton<UIManager>.I.CommonUI.OpenLineDialog(
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DOOR_OPEN)
                        );
            }

            if (cast_owner.animator != null)
            {
                cast_owner.animator.SetBool("isOpen", true);
            }

            InGameManager.Door data = null;
            if (cast_owner.baseData != null)
            {
                data = cast_owner.baseData as InGameManager.Door;
                if (data != null)
                {
                    data.isOpen = true;
                    // openCount lets the PASS_EVENT open rule fire only while it is still zero.
                    ++data.openCount;
                }
            }

            // Both timers restart so the SECOND rules count from this transition.
            cast_owner.openingTimer = 0.0f;
            cast_owner.closingTimer = 0.0f;

            // Bounds are refreshed at once; the graph update waits in Update until the Opening
            // animation is running.
            foreach (DynamicGridObstacle dgo in cast_owner.dgos)
            {
                dgo.UpdateBounds();
            }
        }

        public override IState Update()
        {
            IState ret = base.Update();
            if (isMoving)
            {
                Door cast_owner = owner as Door;
                // Without an animator the graphs update on the first frame; otherwise they wait
                // until layer 0 reports the Opening state.
                if (cast_owner.animator == null || cast_owner.animator.GetCurrentAnimatorStateInfo(0).IsName("Opening"))
                {
                    cast_owner.DoUpdateDynamicGridObstacle();
                    isMoving = false;
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// Close state matches the open state with the closing message, isOpen set to false and
    /// closeCount incremented, but it does not refresh obstacle bounds on entry.
    /// </summary>
    public class DoorStateClose : PlacementObject.PlacementObjectStateIdle
    {
        public DoorStateClose(Door p) : base(p)
        {
        }
        
        public override int GetID()
        {
            return (int)Door.StateID.CLOSE;
        }

        public bool WithMessage
        {
            get;
            set;
        }

        private bool isMoving = true;

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            
            Door cast_owner = owner as Door;
            if (cast_owner == null)
            {
                return;
            }

            if (WithMessage)
            {
                Singleton<UIManager>.I.CommonUI.OpenLineDialog(
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DOOR_CLOSE)
                        );
            }

            if (cast_owner.animator != null)
            {
                cast_owner.animator.SetBool("isOpen", false);
            }

            if (cast_owner.baseData != null)
            {
                InGameManager.Door data = cast_owner.baseData as InGameManager.Door;
                if (data != null)
                {
                    data.isOpen = false;
                    // closeCount lets the PASS_EVENT close rule fire only while it is still zero.
                    ++data.closeCount;
                }
            }
            
            cast_owner.openingTimer = 0.0f;
            cast_owner.closingTimer = 0.0f;
        }

        public override IState Update()
        {
            IState ret = base.Update();
            if (isMoving)
            {
                Door cast_owner = owner as Door;
                // The graph refresh waits for the Closing animator state, or runs at once when
                // there is no animator.
                if (cast_owner.animator == null || cast_owner.animator.GetCurrentAnimatorStateInfo(0).IsName("Closing"))
                {
                    cast_owner.DoUpdateDynamicGridObstacle();
                    isMoving = false;
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// Path-finding obstacles on child colliders, collected in Start from components that
    /// SetupDynamicGridObstacle added beforehand.
    /// </summary>
    public List<DynamicGridObstacle> dgos = new List<DynamicGridObstacle>();

    /// <summary>
    /// Stage events whose EventID equals close0_val1, used by the PASS_EVENT rule for both opening
    /// and closing. A non-empty list is cached; when nothing matches, null is returned and the
    /// stage objects are scanned again on the next access.
    /// </summary>
    private List<StageEvent> __doorCloseEvents = null;
    private List<StageEvent> _doorCloseEvents
    {
        get
        {
            if (__doorCloseEvents != null)
            {
                return __doorCloseEvents;
            }

            // The as-cast result is dereferenced directly, so baseData must hold an
            // InGameManager.Door here.
            QuestGenerateModel.Stage.Door data = (baseData as InGameManager.Door).generateData;
            if (data == null)
            {
                return null;
            }

            int targetId = data.close0_val1;
            // The capacity of 50 only presizes the list; more matches still fit.
            __doorCloseEvents = new List<StageEvent>(50);
            List<StageObject> stageObjects = Singleton<StageManager>.I.stageObjects;
            for (int i = 0; i < stageObjects.Count; ++i)
            {
                StageEvent ev = stageObjects[i] as StageEvent;
                if (ev == null)
                {
                    continue;
                }

                if (ev.EventID != targetId)
                {
                    continue;
                }

                __doorCloseEvents.Add(ev);
            }

            if (__doorCloseEvents.Count < 1)
            {
                __doorCloseEvents = null;
            }
            return __doorCloseEvents;
        }
    }

    /// <summary>
    /// Switches returned by GetSwitchs for close0_val1, used by the SWITCH_HONLY and SWITCH_NOT_H
    /// close rules. Once non-null, the result is kept for the door's lifetime, so later stage
    /// changes are not picked up.
    /// </summary>
    private List<SwitchBase> __closeSwitches;
    private List<SwitchBase> _closeSwitches
    {
        get
        {
            if (__closeSwitches != null)
            {
                return __closeSwitches;
            }

            QuestGenerateModel.Stage.Door data = (baseData as InGameManager.Door).generateData;
            if (data == null)
            {
                return null;
            }

            __closeSwitches = Singleton<StageManager>.I.GetSwitchs(data.close0_val1);

            return __closeSwitches;
        }
    }

    /// <summary>
    /// Switches returned by GetSwitchs for open0_val1, used by the SWITCH_HONLY and SWITCH_NOT_H
    /// open rules, cached the same way.
    /// </summary>
    private List<SwitchBase> __openSwitches;
    private List<SwitchBase> _openSwitches
    {
        get
        {
            if (__openSwitches != null)
            {
                return __openSwitches;
            }

            QuestGenerateModel.Stage.Door data = (baseData as InGameManager.Door).generateData;
            if (data == null)
            {
                return null;
            }

            __openSwitches = Singleton<StageManager>.I.GetSwitchs(data.open0_val1);

            return __openSwitches;
        }
    }
    /// <summary>
    /// The puzzle-switch lists for close0_val1 and for open0_val1 follow the same fetch-once,
    /// cache-if-non-null pattern.
    /// </summary>
    private List<PuzzleSwitchBase> __closePuzzleSwitches;
    private List<PuzzleSwitchBase> _closePuzzleSwitches
    {
        get
        {
            if (__closePuzzleSwitches != null)
            {
                return __closePuzzleSwitches;
            }

            QuestGenerateModel.Stage.Door data = (baseData as InGameManager.Door).generateData;
            if (data == null)
            {
                return null;
            }

            __closePuzzleSwitches = Singleton<StageManager>.I.GetPuzzleSwitches(data.close0_val1);

            return __closePuzzleSwitches;
        }
    }

    private List<PuzzleSwitchBase> __openPuzzleSwitches;
    private List<PuzzleSwitchBase> _openPuzzleSwitches
    {
        get
        {
            if (__openPuzzleSwitches != null)
            {
                return __openPuzzleSwitches;
            }

            QuestGenerateModel.Stage.Door data = (baseData as InGameManager.Door).generateData;
            if (data == null)
            {
                return null;
            }

            __openPuzzleSwitches = Singleton<StageManager>.I.GetPuzzleSwitches(data.open0_val1);

            return __openPuzzleSwitches;
        }
    }

    /// <summary>
    /// Switches returned by GetSwitchs for the bounds open0_val1 and open0_val2, used by the
    /// multiple-switch rules for both opening and closing. If either bound is zero or below, it
    /// returns null without caching. Reading it also records the bounds that the judge methods
    /// walk.
    /// </summary>
    private List<SwitchBase> __multipleSwitches = null;
    private List<SwitchBase> _multipleSwitches
    {
        get
        {
            if (__multipleSwitches != null)
            {
                return __multipleSwitches;
            }

            QuestGenerateModel.Stage.Door data = (baseData as InGameManager.Door).generateData;
            if (data == null)
            {
                return null;
            }

            int minId = data.open0_val1;
            int maxId = data.open0_val2;

            if (minId <= 0 || maxId <= 0)
            {
                return null;
            }

            // The judge methods read this property before looping over the bounds, so the bounds
            // are always stored by the time the loop uses them.
            _multipleSwitchesMinId = minId;
            _multipleSwitchesMaxId = maxId;
            __multipleSwitches = Singleton<StageManager>.I.GetSwitchs(minId, maxId);

            return __multipleSwitches;
        }
    }

    /// <summary>
    /// The same bounded lookup for puzzle switches, used by the symbol rules; it writes the same
    /// bounds fields.
    /// </summary>
    private List<PuzzleSwitchBase> __multiplePuzzleSwitches = null;
    private List<PuzzleSwitchBase> _multiplePuzzleSwitches
    {
        get
        {
            if (__multiplePuzzleSwitches != null)
            {
                return __multiplePuzzleSwitches;
            }

            QuestGenerateModel.Stage.Door data = (baseData as InGameManager.Door).generateData;
            if (data == null)
            {
                return null;
            }

            int minId = data.open0_val1;
            int maxId = data.open0_val2;

            if (minId <= 0 || maxId <= 0)
            {
                return null;
            }

            _multipleSwitchesMinId = minId;
            _multipleSwitchesMaxId = maxId;
            __multiplePuzzleSwitches = Singleton<StageManager>.I.GetPuzzleSwitches(minId, maxId);

            return __multiplePuzzleSwitches;
        }
    }

    public int doorId = -1;
    /// <summary>
    /// Inclusive id range last read from open0_val1 and open0_val2; it stays -1 until a range
    /// property has been read.
    /// </summary>
    private int _multipleSwitchesMinId = -1;
    private int _multipleSwitchesMaxId = -1;

    /// <summary>
    /// SetParam fills the base fields before the door-specific ones are copied.
    /// </summary>
    public new SaveData CreateSaveData()
    {
        SaveData ret = new SaveData();
        ret.SetParam(this);

        ret.doorId = doorId;
        ret.isDefaultOpen = isDefaultOpen;

        return ret;
    }

    /// <summary>
    /// Creates the door's state context and caches the animator. In coop, the room owner becomes
    /// ORIGINAL and other clients MIRROR; outside coop the mode is left as the base class set it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        StateContext = new DoorStateContext();
        animator = GetComponent<Animator>();

        // coop
        bool is_coop = (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop);
        if (is_coop)
        {
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                CoopMode = CoopModeType.ORIGINAL;
            }
            else
            {
                CoopMode = CoopModeType.MIRROR;
            }
        }
    }

    /// <summary>
    /// The states later write isOpen and the open and close counts into this same data object.
    /// </summary>
    public void SetupQuestData(InGameManager.Door data)
    {
        baseData = data;
    }

    /// <summary>
    /// Must run before Start, because Start only collects obstacles already present on child
    /// colliders.
    /// </summary>
    public virtual void SetupDynamicGridObstacle()
    {
        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            collider.gameObject.AddComponent<DynamicGridObstacle>();
        }
    }

    protected override void Start()
    {
        base.Start();

        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            DynamicGridObstacle dgo = collider.gameObject.GetComponent<DynamicGridObstacle>();
            if (dgo == null)
            {
                continue;
            }

            dgo.updateError = 0.01f;
            dgos.Add(dgo);
        }

        // A door whose state already reads as open enters the open state silently, so the animator
        // and obstacles match.
        if (IsOpen)
        {
            Open(false);
        }
    }

    /// <summary>
    /// Judging runs only when baseData is an InGameManager.Door with generate data. IsOpen reads
    /// the isOpen flag that the state entries write, so the branch switches once a new state has
    /// been entered.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (baseData == null)
        {
            return;
        }

        InGameManager.Door data = (baseData as InGameManager.Door);

        if (data == null)
        {
            return;
        }

        if (data.generateData == null)
        {
            return;
        }

        if (!IsOpen)
        {
            // Example: with SECOND and open0_val1 = 3, JudgeOpen opens the door on the first frame
            // after closingTimer reaches 3.
            closingTimer += Singleton<TimeManager>.I.DeltaTime3D;
            JudgeOpen();
        }
        else
        {
            openingTimer += Singleton<TimeManager>.I.DeltaTime3D;
            JudgeClose();
        }
    }

    /// <summary>
    /// Called once per state instance from the states' Update; skipped while A* path finding is
    /// unavailable.
    /// </summary>
    public void DoUpdateDynamicGridObstacle()
    {
        if (!Singleton<PathFindingManager>.I.IsAstarValid)
        {
            return;
        }

        dgos.ForEach((dgo) =>
        {
            dgo.DoUpdateGraphs();
        });
    }

    /// <summary>
    /// Opens or closes only when every id from _multipleSwitchesMinId to _multipleSwitchesMaxId
    /// belongs to a switch whose IsValid equals isVaildSwitch; extra matching ids are ignored.
    /// Example: range 3..5 with switches 3, 4 and 5 valid opens. If 4 is not valid, the collected
    /// ids are 3 and 5, id 4 reaches the last j without a match, and the numbering fails.
    /// </summary>
    private void JudgeMultipleSwitch(bool isVaildSwitch, bool isOpen)
    {
        // Reading the property first also records the range bounds used below; the array is sized
        // for the case where every switch matches.
        int[] isActiveSwitchIds = new int[_multipleSwitches.Count];
        int isActiveSwitchCount = 0;

        for (int i = 0; i < _multipleSwitches.Count; ++i)
        {
            if (isVaildSwitch == _multipleSwitches[i].IsValid)
            {
                isActiveSwitchIds[isActiveSwitchCount] = _multipleSwitches[i].objectId;
                ++isActiveSwitchCount;
            }
        }

        // Returning here also keeps the check below from running with no ids, where the last-index
        // test could never be reached.
        if (isActiveSwitchCount == 0)
        {
            return;
        }

        bool isValidNumbering = true;
        for (int i = _multipleSwitchesMinId; i <= _multipleSwitchesMaxId; ++i)
        {
            for (int j = 0; j < isActiveSwitchCount; ++j)
            {
                if (i == isActiveSwitchIds[j])
                {
                    break;
                }

                // Reaching the last collected id without a match means id i has no qualifying
                // switch.
                if (j == isActiveSwitchCount - 1)
                {
                    isValidNumbering = false;
                    break;
                }
            }

            if (!isValidNumbering)
            {
                break;
            }
        }

        if (isValidNumbering)
        {
            if (isOpen)
            {
                Open(true);
            }
            else
            {
                Close(true);
            }
        }
    }

    /// <summary>
    /// Acts when the puzzle switches do not all show the same symbol: the first switch's symbol is
    /// the reference, and any differing one sets the flag. Example: Alpha, Alpha, Beta acts; Alpha,
    /// Alpha, Alpha or a single switch does nothing.
    /// </summary>
    private void JudgeMultipleSymbolNoSet(bool isOpen)
    {
        if (_multiplePuzzleSwitches.Count < 1)
        {
            return;
        }

        // COUNT is only a placeholder; the first switch overwrites it before any comparison.
        PuzzleSwitchBase.SymbolType symbolType = PuzzleSwitchBase.SymbolType.COUNT;
        bool isVaildSymbolType = false;

        for (int i = 0; i < _multiplePuzzleSwitches.Count; ++i)
        {
            if (i == 0)
            {
                symbolType = _multiplePuzzleSwitches[i].Symbol;
                continue;
            }

            if (symbolType != _multiplePuzzleSwitches[i].Symbol)
            {
                isVaildSymbolType = true;
                break;
            }
        }

        if (isVaildSymbolType)
        {
            if (isOpen)
            {
                Open(true);
            }
            else
            {
                Close(true);
            }
        }
    }

    /// <summary>
    /// Collects the ids of puzzle switches showing targetSymbol and checks that every id in the
    /// recorded range is among them. When opening, a complete range opens the door; when closing,
    /// an incomplete range closes it. Example: range 1..2, switch 1 Alpha, switch 2 Beta, target
    /// Alpha: id 2 is missing, so the open call does nothing and the close call closes.
    /// </summary>
    private void JudgeMultipleSymbolSwitch(PuzzleSwitchBase.SymbolType targetSymbol, bool isOpen)
    {
        if (_multiplePuzzleSwitches.Count < 1)
        {
            return;
        }

        int[] symbolSwitchIds = new int[_multiplePuzzleSwitches.Count];
        int symbolSwitchCount = 0;

        for (int i = 0; i < _multiplePuzzleSwitches.Count; ++i)
        {
            if (targetSymbol == _multiplePuzzleSwitches[i].Symbol)
            {
                symbolSwitchIds[symbolSwitchCount] = _multiplePuzzleSwitches[i].objectId;
                ++symbolSwitchCount;
            }
        }

        // When no switch shows the symbol, neither opening nor closing happens, even though the
        // range is incomplete.
        if (symbolSwitchCount == 0)
        {
            return;
        }

        bool isValidNumbering = true;
        for (int i = _multipleSwitchesMinId; i <= _multipleSwitchesMaxId; ++i)
        {
            for (int j = 0; j < symbolSwitchCount; ++j)
            {
                if (i == symbolSwitchIds[j])
                {
                    break;
                }

                if (j == symbolSwitchCount - 1)
                {
                    isValidNumbering = false;
                    break;
                }
            }

            if (!isValidNumbering)
            {
                break;
            }
        }

        if (isValidNumbering && isOpen == true)
        {
            Open(true);
        }
        else if (!isValidNumbering && isOpen == false)
        {
            Close(true);
        }
    }

    /// <summary>
    /// Dispatches on open0, with open0_val1 and open0_val2 as the rule's parameters. It runs every
    /// frame while the door is closed and can only open it.
    /// </summary>
    public void JudgeOpen()
    {
        if (!Singleton<InGameManager>.IsValid())
        {
            return;
        }

        if (baseData == null)
        {
            return;
        }

        InGameManager.Door data = (baseData as InGameManager.Door);
        if (data.generateData == null)
        {
            return;
        }

        switch (data.generateData.open0)
        {            
            case (int)QuestGenerateModel.Stage.Door.Type.NONE:
                return;
            case (int)QuestGenerateModel.Stage.Door.Type.BATTLE_ENEMY:  // 扉と戦闘
                {
                    // Enemies of group open0_val1 on the current stage, leaving out those whose
                    // appear value equals Enemy_appear.group.
                    List<InGameManager.Enemy> enemies = Singleton<InGameManager>.I.GetEnemyDatasFromGroup(Singleton<StageManager>.I.CurrentStage.data.stageId, data.generateData.open0_val1)
                        .FindAll(o => (int)Enemy_appear.group != o.data.appear);

                    int destroyCount = 0;
                    foreach (InGameManager.Enemy enemy in enemies)
                    {
                        if (!enemy.IsAlive)
                        {
                            ++destroyCount;
                        }
                    }

                    // -1 requires every listed enemy to be dead, and an empty list then opens at
                    // once because 0 <= 0. Otherwise open0_val2 is the number of kills needed; for
                    // example, 3 opens once three of five are dead.
                    if (data.generateData.open0_val2 == -1)
                    {
                        if (enemies.Count <= destroyCount)
                        {
                            Open(true);
                        }
                    }
                    else
                    {
                        if (data.generateData.open0_val2 <= destroyCount)
                        {
                            Open(true);
                        }
                    }
                }
                break;
            case (int)QuestGenerateModel.Stage.Door.Type.SWITCH_HONLY:  // 扉とスイッチ有効
                {
                    // -1 means every switch. The comparison is exact, so with open0_val2 = 2 and
                    // three valid switches the door stays shut.
                    int switchCount = data.generateData.open0_val2;
                    if (switchCount == -1)
                    {
                        switchCount = _openSwitches.Count;
                    }
                    int validCount = 0;
                    for (int i = 0; i < _openSwitches.Count; ++i)
                    {
                        if (_openSwitches[i].IsValid)
                        {
                            ++validCount;
                        }
                    }

                    if (validCount == switchCount)
                    {
                        Open(true);
                    }
                }
                break;
            case (int)QuestGenerateModel.Stage.Door.Type.SECOND:  // 扉と秒数
                if (closingTimer >= data.generateData.open0_val1)
                {
                    Open(true);
                }
                break;
            case (int)QuestGenerateModel.Stage.Door.Type.SWITCH_NOT_H:  // 扉とスイッチ非有効
                {
                    int switchCount = data.generateData.open0_val2;
                    if (switchCount == -1)
                    {
                        switchCount = _openSwitches.Count;
                    }
                    // The same exact-count rule as SWITCH_HONLY, but counting switches that are
                    // not valid.
                    int invalidCount = 0;
                    for (int i = 0; i < _openSwitches.Count; ++i)
                    {
                        if (!_openSwitches[i].IsValid)
                        {
                            ++invalidCount;
                        }
                    }

                    if (invalidCount == switchCount)
                    {
                        Open(true);
                    }
                }
                break;
            case (int)QuestGenerateModel.Stage.Door.Type.PASS_EVENT:    // 扉と横切り
                if (data.openCount > 0)
                {
                    break;
                }
                // Uses the events keyed by close0_val1 even when opening; any one of them
                // reporting a touch trigger opens the door.
                if (_doorCloseEvents != null)
                {
                    bool isTouchTrigger = false;
                    for (int i = 0; i < _doorCloseEvents.Count; ++i)
                    {
                        if (_doorCloseEvents[i].IsTouchTrigger)
                        {
                            isTouchTrigger = true;
                            break;
                        }
                    }
                    if (isTouchTrigger)
                    {
                        Open(true);
                    }
                }
                break;
            // The multiple-switch rules use the range taken from open0_val1 and open0_val2.
            case (int)JudgeType.MULTIPLE_VALID_SWICTH:
                JudgeMultipleSwitch(true, true);
                break;
            case (int)JudgeType.MULTIPLE_INVALID_SWITCH:
                JudgeMultipleSwitch(false, true);
                break;
            case (int)JudgeType.MULTIPLE_SYMBOL_ALPHA:
                JudgeMultipleSymbolSwitch(PuzzleSwitchBase.SymbolType.Alpha, true);
                break;
            case (int)JudgeType.MULTIPLE_SYMBOL_BETA:
                JudgeMultipleSymbolSwitch(PuzzleSwitchBase.SymbolType.Beta, true);
                break;
            case (int)JudgeType.MULTIPLE_SYMBOL_GAMMA:
                JudgeMultipleSymbolSwitch(PuzzleSwitchBase.SymbolType.Gamma, true);
                break;
            case (int)JudgeType.MULTIPLE_SYMBOL_NO_SET:
                JudgeMultipleSymbolNoSet(true);
                break;
        }
    }

    /// <summary>
    /// Counterpart of JudgeOpen for close0 and its values, run while the door is open. Unlike
    /// JudgeOpen it does not check InGameManager or a null baseData, so baseData must already be an
    /// InGameManager.Door; Update checks this before calling.
    /// </summary>
    public void JudgeClose()
    {
        InGameManager.Door data = (baseData as InGameManager.Door);
        if (data.generateData == null)
        {
            return;
        }

        switch (data.generateData.close0)
        {
            case (int)QuestGenerateModel.Stage.Door.Type.NONE:
                return;
            case (int)QuestGenerateModel.Stage.Door.Type.BATTLE_ENEMY:  // 扉と戦闘
                {
                    // Enemies here come from the live CharacterManager group close0_val1 rather
                    // than the stage enemy data; -1 in close0_val2 means all of them.
                    List<Character> enemies = Singleton<CharacterManager>.I.GetEnemiesFromGroup(data.generateData.close0_val1);
                    int destroyCount = 0;
                    foreach (Character enemy in enemies)
                    {
                        if (!enemy.IsAlive())
                        {
                            ++destroyCount;
                        }
                    }

                    int count = data.generateData.close0_val2 != -1 ? data.generateData.close0_val2 : enemies.Count;
                    if (count <= destroyCount)
                    {
                        Close(true);
                    }
                }
                break;
            case (int)QuestGenerateModel.Stage.Door.Type.SWITCH_HONLY: // 扉とスイッチ有効
                {
                    int switchCount = data.generateData.close0_val2;
                    if (switchCount == -1)
                    {
                        switchCount = _closeSwitches.Count;
                    }
                    int validCount = 0;
                    for (int i = 0; i < _closeSwitches.Count; ++i)
                    {
                        if (_closeSwitches[i].IsValid)
                        {
                            ++validCount;
                        }
                    }

                    if (validCount == switchCount)
                    {
                        Close(true);
                    }
                }
                break;
            case (int)QuestGenerateModel.Stage.Door.Type.SECOND:  // 扉と秒数
                // openingTimer restarts at each opening, so close0_val1 = 5 closes the door five
                // seconds after it last opened.
                if (openingTimer >= data.generateData.close0_val1)
                {
                    Close(true);
                }
                break;
            case (int)QuestGenerateModel.Stage.Door.Type.SWITCH_NOT_H:  // 扉とスイッチ非有効
                {
                    int switchCount = data.generateData.close0_val2;
                    if (switchCount == -1)
                    {
                        switchCount = _closeSwitches.Count;
                    }
                    int invalidCount = 0;
                    for (int i = 0; i < _closeSwitches.Count; ++i)
                    {
                        if (!_closeSwitches[i].IsValid)
                        {
                            ++invalidCount;
                        }
                    }

                    if (invalidCount == switchCount)
                    {
                        Close(true);
                    }
                }
                break;
            case (int)QuestGenerateModel.Stage.Door.Type.PASS_EVENT:    // 扉と横切り
                // Fires only while closeCount is still zero.
                if (data.closeCount > 0)
                {
                    break;
                }
                if (_doorCloseEvents != null)
                {
                    bool isTouchTrigger = false;
                    for (int i = 0; i < _doorCloseEvents.Count; ++i)
                    {
                        if (_doorCloseEvents[i].IsTouchTrigger)
                        {
                            isTouchTrigger = true;
                            break;
                        }
                    }
                    if (isTouchTrigger)
                    {
                        Close(true);
                    }
                }
                break;
            // These reuse the range from open0_val1 and open0_val2, because the multiple-switch
            // properties read only those values.
            case (int)JudgeType.MULTIPLE_VALID_SWICTH:
                JudgeMultipleSwitch(true, false);
                break;
            case (int)JudgeType.MULTIPLE_INVALID_SWITCH:
                JudgeMultipleSwitch(false, false);
                break;
            case (int)JudgeType.MULTIPLE_SYMBOL_ALPHA:
                JudgeMultipleSymbolSwitch(PuzzleSwitchBase.SymbolType.Alpha, false);
                break;
            case (int)JudgeType.MULTIPLE_SYMBOL_BETA:
                JudgeMultipleSymbolSwitch(PuzzleSwitchBase.SymbolType.Beta, false);
                break;
            case (int)JudgeType.MULTIPLE_SYMBOL_GAMMA:
                JudgeMultipleSymbolSwitch(PuzzleSwitchBase.SymbolType.Gamma, false);
                break;
            case (int)JudgeType.MULTIPLE_SYMBOL_NO_SET:
                JudgeMultipleSymbolNoSet(false);
                break;
        }
    }

    /// <summary>
    /// Mirrored coop clients ignore local requests and receive state changes through
    /// HandleCoopEvent. A fresh state object is built on each call, so its one-time graph update
    /// runs again.
    /// </summary>
    public virtual void Open(bool withMessage)
    {
        if (CoopMode == CoopModeType.MIRROR)
        {
            return;
        }

        DoorStateOpen next_state = new DoorStateOpen(this);
        next_state.WithMessage = withMessage;
        StateContext.SetState(next_state);
    }

    public virtual void Close(bool withMessage)
    {
        if (CoopMode == CoopModeType.MIRROR)
        {
            return;
        }

        DoorStateClose next_state = new DoorStateClose(this);
        next_state.WithMessage = withMessage;
        StateContext.SetState(next_state);
    }

    /// <summary>
    /// Uses the shared quest data when present; otherwise it falls back to the animator flag, and
    /// to false when there is no animator.
    /// </summary>
    public virtual bool IsOpen
    {
        get
        {
            if (baseData != null)
            {
                InGameManager.Door data = baseData as InGameManager.Door;
                return data.isOpen;
            }
            return (animator != null) && animator.GetBool("isOpen");
        }
    }

    /// <summary>
    /// Door packets are turned into a state and applied directly, bypassing the MIRROR check in
    /// Open and Close; other packet types go to the base handler.
    /// </summary>
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.DOOR_OPEN:
            {
                Coop_Model_DoorOpen casted = model as Coop_Model_DoorOpen;
                IState next_state = casted.ToState();
                base.StateContext.SetState(next_state, false);
                break;
            }
            case PACKET_TYPE.DOOR_CLOSE:
            {
                Coop_Model_DoorClose casted = model as Coop_Model_DoorClose;
                IState next_state = casted.ToState();
                base.StateContext.SetState(next_state, false);
                break;
            }
            default:
                return base.HandleCoopEvent(model);
        }

        return true;
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Party heal over time. Setup marks the instance as party-wide and registers the heal with
/// InGameManager. SimpleSetup makes an owner-only heal that ticks in SimpleUpdate.
/// </summary>
public class CharacterStatusPartyRegen : CharacterStatusSpaceTimeEffectBase
{
    private HealData heal;

    private float spaceTimer;

    [SerializeField]
    private bool allFlag;

    [SerializeField]
    private float intervalTime;

    [SerializeField]
    private float restTime;

    public bool IsAll
    {
        get
        {
            return this.allFlag;
        }
    }

    public void Setup(Character owner, HealData healData, AttackTable.HitData hit, bool partyFlag = false)
    {
        this.DefaultSetup(owner, healData, hit);
        // Setup always sets this flag, so SimpleUpdate does nothing for these instances.
        this.allFlag = true;
        if (partyFlag)
        {
            float effectTime = this.GetEffectTime();
            float spaceTime = this.GetSpaceTime();
            // Only the originating instance (partyFlag true) registers the heal and spreads it.
            // Copies are created with false.
            Singleton<InGameManager>.I.SetupPartyRegenHeal(this.heal, effectTime, spaceTime);
            this.SetPartyPlayer();
        }
    }

    public void SimpleSetup(Character owner, HealData healData, AttackTable.HitData hit)
    {
        healData.TargetType = Refer.AttackTarget.Myself;
        this.DefaultSetup(owner, healData, hit);
        this.allFlag = false;
        // The first heal comes one full interval after setup, not at once.
        this.intervalTime = this.GetSpaceTime();
        this.restTime = this.intervalTime;
    }

    private void DefaultSetup(Character owner, HealData healData, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 463);
        this.statusId = 56;
        this.heal = healData;
    }

    protected override void Update()
    {
    }

    public void UpdatePartyRegen()
    {
        // Runs before the stage check, so the owner-only heal keeps ticking outside the playing
        // state.
        this.SimpleUpdate();
        if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return;
        }
        // The timer resets to 0 on expiry, so any overshoot past the interval is dropped rather
        // than carried.
        this.spaceTimer += Singleton<TimeManager>.I.DeltaTime3D;
        if (this.spaceTimer >= this.GetSpaceTime())
        {
            this.OnOverSpaceTime();
        }
        // Effect and duration only advance while the stage is in its playing state.
        if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return;
        }
        base.OnAlwaysEffect();
        base.UpdateTimer();
    }

    public void SimpleUpdate()
    {
        if (this.IsAll)
        {
            return;
        }
        this.restTime -= Singleton<TimeManager>.I.DeltaTime3D;
        // Catches up several heals in one long frame. For example, restTime 0.5, interval 0.5 and
        // delta 1.2 gives two heals and leaves 0.3. intervalTime must be above 0 or this loop
        // never ends.
        while (this.restTime <= 0f)
        {
            this.owner.Heal(this.heal);
            this.restTime += this.intervalTime;
        }
    }

    private void OnOverSpaceTime()
    {
        this.spaceTimer = 0f;
        // In coop, a standalone owner ticks only on the room owner, and puppets and mirrors never
        // tick.
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            if (this.owner.IsStandalone && !Singleton<CoopManager>.I.IsRoomOwner())
            {
                return;
            }
            if (this.owner.IsPuppet || this.owner.IsMirror)
            {
                return;
            }
        }
        this.OnSlipAction();
    }

    protected override float GetSpaceTime()
    {
        // Num0 is the seconds between ticks.
        if (this.hit != null)
        {
            return this.hit.Num0;
        }
        return base.GetSpaceTime();
    }

    protected override void PlayEffect(int id)
    {
        this.PlayEffectGround(id);
    }

    protected override void OnSlipAction()
    {
    }

    protected override bool IsDamagedState()
    {
        return true;
    }

    public override bool IsBad()
    {
        return false;
    }

    /// <summary>
    /// flag: owner is on the party side, which includes any non-coop game. flag2: owner is in
    /// buddyMembers. Coop modes other than 2p set neither, so nobody gets a copy.
    /// </summary>
    private void SetPartyPlayer()
    {
        bool flag = false;
        bool flag2 = false;
        Player player = this.owner as Player;
        if (!Singleton<CoopManager>.I.IsCoop)
        {
            flag = true;
        }
        else if (Singleton<CoopManager>.I.IsCoop2p)
        {
            using (List<Player>.Enumerator enumerator = Singleton<InGameManager>.I.partyMembers.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Player a = enumerator.Current;
                    if (player == a)
                    {
                        flag = true;
                    }
                }
            }
            using (List<Player>.Enumerator enumerator2 = Singleton<InGameManager>.I.buddyMembers.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    Player a2 = enumerator2.Current;
                    if (player == a2)
                    {
                        flag2 = true;
                    }
                }
            }
        }
        if (flag)
        {
            using (List<Character>.Enumerator enumerator3 = Singleton<CharacterManager>.I.characters.GetEnumerator())
            {
                while (enumerator3.MoveNext())
                {
                    Character character = enumerator3.Current;
                    if (!(character == null))
                    {
                        if (character.IsEnemy())
                        {
                            continue;
                        }
                        if (character.IsDead())
                        {
                            continue;
                        }
                        Player player2 = character as Player;
                        if (player == player2)
                        {
                            continue;
                        }
                        bool flag3;
                        if (Singleton<CoopManager>.I.IsCoop2p)
                        {
                            flag3 = false;
                            using (List<Player>.Enumerator enumerator4 = Singleton<InGameManager>.I.partyMembers.GetEnumerator())
                            {
                                while (enumerator4.MoveNext())
                                {
                                    Player a3 = enumerator4.Current;
                                    if (player2 == a3)
                                    {
                                        flag3 = true;
                                    }
                                }
                            }
                            if (!flag3)
                            {
                                continue;
                            }
                        }
                        if (character == Singleton<CharacterManager>.I.helper)
                        {
                            continue;
                        }
                        CharacterStatusPartyRegen status = character.SetupPartyRegen(this.heal, this.hit, false);
                        character.SetStatusList(status);
                    }
                }
                // The buddy pass never runs once the party pass has.
                return;
            }
        }
        if (flag2)
        {
            // Buddy side: non-enemy characters except the owner and myChara. In 2p, they must also
            // be in buddyMembers.
            using (List<Character>.Enumerator enumerator5 = Singleton<CharacterManager>.I.characters.GetEnumerator())
            {
                while (enumerator5.MoveNext())
                {
                    Character character2 = enumerator5.Current;
                    if (!(character2 == null))
                    {
                        if (character2.IsEnemy())
                        {
                            continue;
                        }
                        Player player3 = character2 as Player;
                        if (player == player3)
                        {
                            continue;
                        }
                        bool flag4;
                        if (Singleton<CoopManager>.I.IsCoop2p)
                        {
                            flag4 = false;
                            using (List<Player>.Enumerator enumerator6 = Singleton<InGameManager>.I.buddyMembers.GetEnumerator())
                            {
                                while (enumerator6.MoveNext())
                                {
                                    Player a4 = enumerator6.Current;
                                    if (player3 == a4)
                                    {
                                        flag4 = true;
                                    }
                                }
                            }
                            if (!flag4)
                            {
                                continue;
                            }
                        }
                        if (character2 == Singleton<CharacterManager>.I.myChara)
                        {
                            continue;
                        }
                        CharacterStatusPartyRegen status2 = character2.SetupPartyRegen(this.heal, this.hit, false);
                        character2.SetStatusList(status2);
                    }
                }
            }
        }
    }
}

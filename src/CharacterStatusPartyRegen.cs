/*
 * Implements a regeneration status with two modes that share the same heal data. Party mode (IsAll
 * true) registers the heal, effect time and interval with InGameManager, then gives copies to
 * allied characters. Simple mode (IsAll false) heals only the owner, counting its own interval
 * down in SimpleUpdate. Update is left empty, so UpdatePartyRegen drives both the simple heal and
 * the base interval and timer. OnSlipAction is empty here, so the base interval tick itself heals
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusPartyRegen : CharacterStatusSpaceTimeEffectBase
{
    /// <summary>
    /// Heal payload. SimpleSetup sets its TargetType to Myself before storing it.
    /// </summary>
    private HealData heal;

    /// <summary>
    /// Accumulates 3D delta time toward GetSpaceTime; OnOverSpaceTime resets it to zero.
    /// </summary>
    private float spaceTimer;

    [SerializeField]
    private bool allFlag;

    /// <summary>
    /// Simple-mode interval and countdown, both in seconds of 3D delta time.
    /// </summary>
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
        this.allFlag = true;
        if (partyFlag)
        {
            float effectTime = this.GetEffectTime();
            float spaceTime = this.GetSpaceTime();
            // These are read after DefaultSetup because GetSpaceTime depends on the stored hit's
            // Num0.
            Singleton<InGameManager>.I.SetupPartyRegenHeal(this.heal, effectTime, spaceTime);
            this.SetPartyPlayer();
        }
    }

    /// <summary>
    /// Example: Num0 3 gives an interval of 3 and a countdown of 3, so the first self-heal comes 3
    /// seconds after setup.
    /// </summary>
    public void SimpleSetup(Character owner, HealData healData, AttackTable.HitData hit)
    {
        healData.TargetType = Refer.AttackTarget.Myself;
        this.DefaultSetup(owner, healData, hit);
        this.allFlag = false;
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

    /// <summary>
    /// SimpleUpdate runs before the stage-state check, so simple-mode heals keep ticking outside
    /// the playing state. The interval counter, the always-effect and the base timer advance only
    /// while StageManager is missing or in StageManagerStatePlaying.
    /// </summary>
    public void UpdatePartyRegen()
    {
        this.SimpleUpdate();
        if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return;
        }
        this.spaceTimer += Singleton<TimeManager>.I.DeltaTime3D;
        if (this.spaceTimer >= this.GetSpaceTime())
        {
            this.OnOverSpaceTime();
        }
        // The state is read again, so a state change during OnOverSpaceTime stops the timer update
        // for this frame.
        if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return;
        }
        base.OnAlwaysEffect();
        base.UpdateTimer();
    }

    /// <summary>
    /// The loop catches up on long frames. Example: interval 1, countdown 0.2 and delta 2.5 give
    /// -2.3, which produces three heals and leaves 0.7.
    /// </summary>
    public void SimpleUpdate()
    {
        if (this.IsAll)
        {
            return;
        }
        this.restTime -= Singleton<TimeManager>.I.DeltaTime3D;
        while (this.restTime <= 0f)
        {
            this.owner.Heal(this.heal);
            this.restTime += this.intervalTime;
        }
    }

    /// <summary>
    /// In coop, a standalone owner acts only on the room owner's side, and puppets or mirrors never
    /// act. Outside coop, OnSlipAction always runs.
    /// </summary>
    private void OnOverSpaceTime()
    {
        this.spaceTimer = 0f;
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

    /// <summary>
    /// Interval in seconds from hit.Num0, falling back to the base value when there is no hit.
    /// </summary>
    protected override float GetSpaceTime()
    {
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
    /// isOwnerOnPartySide: owner is on the party side, which includes any non-coop game. isOwnerInBuddyMembers: owner is in
    /// buddyMembers. Coop modes other than 2p set neither, so nobody gets a copy.
    /// </summary>
    private void SetPartyPlayer()
    {
        bool isOwnerOnPartySide = false;
        bool isOwnerInBuddyMembers = false;
        Player player = this.owner as Player;
        if (!Singleton<CoopManager>.I.IsCoop)
        {
            isOwnerOnPartySide = true;
        }
        else if (Singleton<CoopManager>.I.IsCoop2p)
        {
            using (List<Player>.Enumerator ownerPartyEnumerator = Singleton<InGameManager>.I.partyMembers.GetEnumerator())
            {
                while (ownerPartyEnumerator.MoveNext())
                {
                    Player partyMember = ownerPartyEnumerator.Current;
                    if (player == partyMember)
                    {
                        isOwnerOnPartySide = true;
                    }
                }
            }
            using (List<Player>.Enumerator ownerBuddyEnumerator = Singleton<InGameManager>.I.buddyMembers.GetEnumerator())
            {
                while (ownerBuddyEnumerator.MoveNext())
                {
                    Player buddyMember = ownerBuddyEnumerator.Current;
                    if (player == buddyMember)
                    {
                        isOwnerInBuddyMembers = true;
                    }
                }
            }
        }
        // Party-side pass: each non-null, non-enemy, living character other than the owner and the
        // helper gets a copy. In 2p coop the character must also be in partyMembers. The method
        // returns after this pass, so an owner found in both lists only feeds the party side.
        if (isOwnerOnPartySide)
        {
            using (List<Character>.Enumerator partySideEnumerator = Singleton<CharacterManager>.I.characters.GetEnumerator())
            {
                while (partySideEnumerator.MoveNext())
                {
                    Character character = partySideEnumerator.Current;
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
                        Player partySidePlayer = character as Player;
                        if (player == partySidePlayer)
                        {
                            continue;
                        }
                        bool isPartySidePlayerInParty;
                        // Outside coop there is no membership filter, so every allied character
                        // qualifies.
                        if (Singleton<CoopManager>.I.IsCoop2p)
                        {
                            isPartySidePlayerInParty = false;
                            using (List<Player>.Enumerator partySidePlayerEnumerator = Singleton<InGameManager>.I.partyMembers.GetEnumerator())
                            {
                                while (partySidePlayerEnumerator.MoveNext())
                                {
                                    Player partySideMember = partySidePlayerEnumerator.Current;
                                    if (partySidePlayer == partySideMember)
                                    {
                                        isPartySidePlayerInParty = true;
                                    }
                                }
                            }
                            if (!isPartySidePlayerInParty)
                            {
                                continue;
                            }
                        }
                        if (character == Singleton<CharacterManager>.I.helper)
                        {
                            continue;
                        }
                        // The copy is created with partyFlag false, so the receiver does not share
                        // it again.
                        CharacterStatusPartyRegen status = character.SetupPartyRegen(this.heal, this.hit, false);
                        character.SetStatusList(status);
                    }
                }
                return;
            }
        }
        // Buddy-side pass: unlike the party pass, it has no IsDead check and excludes myChara
        // rather than the helper.
        if (isOwnerInBuddyMembers)
        {
            using (List<Character>.Enumerator buddySideEnumerator = Singleton<CharacterManager>.I.characters.GetEnumerator())
            {
                while (buddySideEnumerator.MoveNext())
                {
                    Character buddySideCharacter = buddySideEnumerator.Current;
                    if (!(buddySideCharacter == null))
                    {
                        if (buddySideCharacter.IsEnemy())
                        {
                            continue;
                        }
                        Player buddySidePlayer = buddySideCharacter as Player;
                        if (player == buddySidePlayer)
                        {
                            continue;
                        }
                        bool isBuddySidePlayerInBuddies;
                        if (Singleton<CoopManager>.I.IsCoop2p)
                        {
                            isBuddySidePlayerInBuddies = false;
                            using (List<Player>.Enumerator buddySidePlayerEnumerator = Singleton<InGameManager>.I.buddyMembers.GetEnumerator())
                            {
                                while (buddySidePlayerEnumerator.MoveNext())
                                {
                                    Player buddySideMember = buddySidePlayerEnumerator.Current;
                                    if (buddySidePlayer == buddySideMember)
                                    {
                                        isBuddySidePlayerInBuddies = true;
                                    }
                                }
                            }
                            if (!isBuddySidePlayerInBuddies)
                            {
                                continue;
                            }
                        }
                        if (buddySideCharacter == Singleton<CharacterManager>.I.myChara)
                        {
                            continue;
                        }
                        CharacterStatusPartyRegen buddySideStatus = buddySideCharacter.SetupPartyRegen(this.heal, this.hit, false);
                        buddySideCharacter.SetStatusList(buddySideStatus);
                    }
                }
            }
        }
    }
}

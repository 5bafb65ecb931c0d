/*
 * Attack switch tied to one element: a player hit of the matching element goes to the base switch
 * handling, and any other hit is treated as damage to the switch. SetupQuestData takes the element
 * from generateData.atk and picks the effect and sound. While the switch is valid it cannot be
 * targeted or attacked, and it plays its attack animation and sound, followed half a second later
 * by an effect.
 */
using System.Collections;
using UnityEngine;

public class ElementAttackOnSwitch : AttackSwitchBase
{
    private const string ANIM_PARAM_ATTACK = "Attack";
    private const int EFFECT_ID_FIRE = 1338;
    private const int EFFECT_ID_WATER = 1347;
    private const int EFFECT_ID_THUNDER = 1339;

    [SerializeField]
    private Refer.ElementType element;

    private Animator animator;
    private Transform efTransform;
    private EffectController ef;
    private int effectId;
    private string se;
    private bool _isPlayed;

    protected override void Start()
    {
        animator = GetComponent<Animator>();
        base.Start();

        efTransform = myTransform.Find("ef_pos").gameObject.transform;

        if (IsValid)
        {
            IsTargetable = false;
            IsAttackable = false;
            PlayOnElement();
        }
        else
        {
            IsTargetable = true;
            IsAttackable = true;
            PlayOff();
        }
    }
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        var baseData = this.baseData as InGameManager.PlacementObject;
        if (baseData == null)
        {
            return;
        }
        if (baseData.generateData == null)
        {
            return;
        }
        // Only atk values 1 to 5 are applied; otherwise the serialized element is kept and
        // effectId and se stay unset. Within that range, only Fire, Water and Thunder get an
        // effect and a sound.
        if (baseData.generateData.atk <= 0 || baseData.generateData.atk >= 6)
        {
            return;
        }

        element = (Refer.ElementType)baseData.generateData.atk;
        switch (element)
        {
            case Refer.ElementType.Fire:
                effectId = EFFECT_ID_FIRE;
                se = "ElementSwitchFire";
                break;
            case Refer.ElementType.Water:
                effectId = EFFECT_ID_WATER;
                se = "ElementSwitchWater";
                break;
            case Refer.ElementType.Thunder:
                effectId = EFFECT_ID_THUNDER;
                se = "ElementSwitchThunder";
                break;
        }
    }

    protected override void Validate()
    {
        base.Validate();
        IsTargetable = false;
        IsAttackable = false;
    }

    /// <summary>
    /// Overridden as empty and does not call the base, so becoming invalid neither restores
    /// targeting nor plays the off animation.
    /// </summary>
    protected override void Invalidate()
    {
    }

    protected override void HitReaction(Collider collider)
    {
        var ac = collider.gameObject.GetComponent<AttackCollision>();
        HitReaction_Impl(ac);
    }

    protected override void HitReaction(AttackCollision ac)
    {
        HitReaction_Impl(ac);
    }

    private void HitReaction_Impl(AttackCollision ac)
    {
        if (ac.Attacker == null)
        {
            return;
        }

        // With a Non element the hit is dropped: there is no damage and no switching.
        if (element == Refer.ElementType.Non)
        {
            return;
        }

        var player = ac.Attacker as Player;
        bool isSkill = ActionSkillTable.IsActionSkill(ac.skillId);

        // Non-player attackers always take the damage path; a player's element is resolved from
        // the hit and from whether its skill id is an action skill.
        if (player == null || element != player.GetElement(ac.hit, isSkill))
        {
            PlayHitReaction(ac);
        }
        else
        {
            base.HitReaction(ac);
        }
    }

    protected override void OnLogicChange()
    {
        if (IsValid)
        {
            PlayOnElement();
            IsTargetable = false;
            IsAttackable = false;
        }
    }

    private void PlayHitReaction(AttackCollision ac)
    {
        if (ac == null) { return; }
        // Hits from the switch's own attack are skipped.
        if (ac.Attacker == this) { return; }

        DamageData damageData = CreateDamageData(gameObject, ac, false);
        Damage(damageData);
        OnDamageReaction(damageData);
    }

    private void PlayOnElement()
    {
        StartCoroutine("PlayOnElementImpl");
    }

    private IEnumerator PlayOnElementImpl()
    {
        // _isPlayed lets the sequence run once until PlayOff clears it, so calls from Start and
        // OnLogicChange do not stack effects.
        if (!_isPlayed)
        {
            _isPlayed = true;
        }
        else
        {
            yield break;
        }

        animator.SetBool(ANIM_PARAM_ATTACK, true);
        Singleton<SoundManager>.I.PlaySE(se);

        yield return new WaitForSeconds(0.5f);

        // effectId stays 0 for elements without an assigned effect, so no effect is created.
        if (effectId > 0)
        {
            ef = Singleton<EffectManager>.I.Create(effectId, efTransform);
        }
    }

    private void PlayOff()
    {
        animator.SetBool(ANIM_PARAM_ATTACK, false);
        _isPlayed = false;

        if (ef != null)
        {
            Singleton<EffectManager>.I.Destroy(ef, true);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Releases an effect that is still running when the switch is destroyed.
        if (ef != null)
        {
            Singleton<EffectManager>.I.Destroy(ef, true);
        }
    }
}

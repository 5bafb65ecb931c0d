/*
 * Base component for a timed status on a character. Setup stores the owner and hit data and sets
 * the duration in timer. For a positive effect id, it also remembers the id in bot and spawns a
 * visual effect through EffectManager. On each playing frame, Update runs the OnAlwaysEffect hook
 * and then counts timer down, removing the component at zero. OnDisable drops the effect, OnEnable
 * recreates it from bot, and OnDestroy releases it and unregisters the status from its owner.
 */
using UnityEngine;

public abstract class CharacterStatus : MonoBehaviour
{
    /// <summary>
    /// Seconds left. UpdateTimer subtracts the 3D delta time on each playing frame and destroys the
    /// component once the value reaches zero or below.
    /// </summary>
    public float timer = 0;
    public Character owner;
    public EffectController effect;
    public int statusId;
    public AttackTable.HitData hit;
    /// <summary>
    /// Effect id to spawn, or -1 when there is none. It is set only when Setup receives a positive
    /// id, and OnEnable replays the effect while the value is zero or more.
    /// </summary>
    protected int bot = -1;

    public virtual void Setup(Character owner, AttackTable.HitData hit)
    {
        Setup(owner, hit, 0);
    }

    protected virtual float GetDefaultTime()
    {
        return 10.0f;
    }

    protected virtual float GetEffectTime()
    {
        return GetEffectTime(true);
    }

    protected float GetEffectTime(bool isUseNum1)
    {
        // With isUseNum1, hit.Num1 overrides the default unless it is -1; otherwise hit.statVal2
        // overrides it unless it is 0. Example: Num1 5 gives 5 seconds, and Num1 -1 gives
        // GetDefaultTime's 10. A null hit always gives the default.
        float time = GetDefaultTime();
        if (hit != null)
        {
            if (isUseNum1)
            {
                if (hit.Num1 != -1) { time = hit.Num1; }
            }
            else
            {
                if (hit.statVal2 != 0) { time = hit.statVal2; }
            }
        }

        return time;
    }

    public virtual void Setup(Character owner, AttackTable.HitData hit, int effectId)
    {
        // Owner and hit are assigned before GetEffectTime runs because overrides of it read them,
        // for example through owner.GetBuffTime.
        this.owner = owner;
        this.hit = hit;
        this.timer = GetEffectTime();
        if (effectId > 0)
        {
								bot = effectId;

								PlayEffect(effectId);
        }
        
    }

    protected virtual void PlayEffect(int id)
    {
        // An inactive object spawns nothing here; OnEnable calls this again once the object is
        // shown.
        if (!gameObject.activeInHierarchy)
            return;

        // A live effect is kept, so repeated calls never stack a second one.
        if (effect == null || effect.IsDestroyed)
        {
            Transform attach = owner.statusTransform;
            effect = Singleton<EffectManager>.I.Create(bot, attach);
            if (effect != null)
            {
                effect.Parent = attach;
                effect.LocalPosition = Vector3.zero;
                effect.LocalScale = Vector3.one;
                effect.isDependRotation = false;
            }
        }
    }

    protected void PlayEffectGround(int id)
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (effect == null || effect.IsDestroyed)
        {
            Transform attach = owner.transform;
            effect = Singleton<EffectManager>.I.Create(bot, attach);
            if (effect != null)
            {
                // The effect is created at the owner and then reparented to the target cursor. It
                // is scaled by the owner's radius and kept from inheriting scale and rotation.
                effect.Parent = owner.GetTargetCursorTransform();
                effect.LocalScale = Vector3.one * owner.GetRadius();
                effect.isDependScale = false;
                effect.isDependRotation = false;
            }
        }
    }
    protected void PlayEffectGroundNonScale(int id)
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (effect == null || effect.IsDestroyed)
        {
            Transform attach = owner.transform;
            effect = Singleton<EffectManager>.I.Create(bot, attach);
            if (effect != null)
            {
                effect.Parent = owner.GetTargetCursorTransform();
                effect.LocalScale = Vector3.one;
                effect.isDependScale = false;
                effect.isDependRotation = false;
            }
        }
    }

    public virtual void OnActionSkillRestart()
    {
    }

    public virtual void OnActionSkillStart()
    {
    }

    public virtual void OnActionSkillFinish()
    { 
    }

    protected virtual void OnEnable()
    { 
				if(bot >= 0)
				{
						PlayEffect(bot);
				}
    }

    public virtual void OnCompleteCharaChangeApper()
    { 
    }

    public virtual void OnStartWarpEffect()
    { 
    }

    public virtual void OnCompleteWarpEffect()
    { 
    }

    public virtual void OnStartCannonWarp()
    { 
    }

    public virtual void OnCompleteCannonWarp()
    { 
    }

    protected virtual void OnDisable()
    {
        if (effect != null)
        {
            // Managed effects are handed back only while EffectManager still exists. The reference
            // is cleared either way, so OnEnable can create a fresh effect.
            if (effect.isManaged && Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(effect, true);
            }
            effect = null;
        }
    }

    protected virtual void DestoryEffect()
    {
        if (effect != null)
        {
            // Unlike OnDisable, this does not check that EffectManager is still valid before
            // destroying the effect.
            Singleton<EffectManager>.I.Destroy(effect, true);
            effect = null;
        }
    }

    protected virtual void Start()
    { 
    }
    protected virtual void Update()
    {
        // While a StageManager exists and is not in its playing state, neither the hook nor the
        // timer advances. With no StageManager, both run.
        if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {//pause中
            return;
        }

        OnAlwaysEffect();

        UpdateTimer();
    }

    protected virtual void UpdateTimer()
    {
        timer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (timer <= 0)
        {
            // Destroys only this component, not the GameObject; OnDestroy then unregisters it from
            // the owner.
            GameObject.Destroy(this);
        }
    }

    protected virtual void OnAlwaysEffect()
    {
    }

    protected virtual void OnDestroy()
    {
        if (effect != null)
        {
            if (effect.isManaged)
            {
                if (Singleton<EffectManager>.IsValid())
                {
                    Singleton<EffectManager>.I.Destroy(effect, true);
                }
            }
            effect = null;
        }

        if (owner != null)
        {
            owner.RemoveStatus(this);
        }
    }

    public virtual float GetRate()
    {
        return 0;
    }

    protected virtual bool IsDamagedState()
    {
        // Returns true except for a player whose current action state is running one of its action
        // skills.
        bool value = true;
        //プレイヤーであればアクションスキル発動中は除外する
        Player player = owner as Player;
        if (player != null)
        {
            CharacterStateAction action = player.StateContext.CurrentState as CharacterStateAction;
            if (action != null && player.IsActionSkill(action.SkillId))
            {
                value = false;
            }
        }
        return value;
    }

    public virtual bool IsBad()
    {
        return true;
    }

    public virtual void End()
    {
				// In co-op, only the original or standalone copy of the owner broadcasts the end,
				// tagged with statusId and the owner's stage object id. Every copy then destroys
				// its own component.
				if(Singleton<CoopManager>.I.IsCoop)
				{
						if (owner.IsOriginal || owner.IsStandalone)
						{
								Coop_Model_StatusEnd request = new Coop_Model_StatusEnd(statusId);
								request.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
								Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_StatusEnd>(request, true, null);
						}
				}

				Destroy(this);
    }

}

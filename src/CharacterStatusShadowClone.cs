/*
 * Surrounds the owner with two clone effects, placed behind-left and behind-right, each carrying a
 * ShadowClone component. The status exposes an attack scale and a skill-type filter for other code
 * to read. Setup creates any missing clone, then reads the attack scale and duration from the hit
 * data. Clones can be destroyed one at a time; once both effect slots compare null, Update
 * destroys the status, and OnDestroy removes any clone objects still left. Warp completion
 * re-parents the clones to the owner.
 */
using UnityEngine;
using UnityObject = UnityEngine.Object;


public class CharacterStatusShadowClone : CharacterStatus
{
    /// <summary>
    /// Index 0 is the left clone and index 1 the right; each ShadowClone lives on the GameObject of
    /// the matching effect.
    /// </summary>
    EffectController[] shadowCloneEffects = new EffectController[2];   // クローンのエフェクト

    public ShadowClone[] ShadowClones
    {
        get { return shadowClones; }
    }
    ShadowClone[] shadowClones = new ShadowClone[2];

    /// <summary>
    /// Not positive means unset; AttackScale then falls back to the default.
    /// </summary>
    float attackValueScale = -1;	// 倍率

    /// <summary>
    /// Also the value Setup restores before reading the hit data.
    /// </summary>
    float attackValueScaleDefault = 1.0f;   //倍率 攻撃力 1.0=100%で攻撃

    float effectTimeDefault = 40f;  //デフォルトの時間
    /// <summary>
    /// Holds the buff-adjusted duration after Setup; values below 1 mean "use effectTimeDefault".
    /// </summary>
    float effectTime = -1f; //時間

    /// <summary>
    /// Returns the scale read from the hit data, or 1.0 while none is set.
    /// </summary>
    public float AttackScale
    {
        get { return (attackValueScale > 0) ? attackValueScale : attackValueScaleDefault; }
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit);

        this.statusId = (int)Refer.Status.ShadowClone;
        
        int effectId = this.GetEffectId();

		// Resetting here keeps a previous Setup's scale from carrying over when the new hit has
		// none.
		this.attackValueScale = attackValueScaleDefault;

        // Clones are created only for empty slots, so repeated Setup calls keep existing clones
        // and only refresh the values below.
        if (this.shadowCloneEffects[0] == null)
        {
            this.shadowCloneEffects[0] = EffectManager.I.Create(effectId, owner.transform);
            this.shadowCloneEffects[0].isManaged = false;
            this.shadowClones[0] = this.shadowCloneEffects[0].gameObject.AddComponent<ShadowClone>();
            this.shadowClones[0].id = 0;
            this.shadowClones[0].owner = owner;
            this.shadowClones[0].effectController = this.shadowCloneEffects[0];

            // Offset -0.5 on x and z puts this clone behind the owner on the left side.
            this.shadowCloneEffects[0].myTransform.parent = owner.transform;
            this.shadowCloneEffects[0].myTransform.localPosition = new Vector3(-0.5f, 0.0f, -0.5f);
            this.shadowCloneEffects[0].myTransform.localRotation = Quaternion.identity;

        }

        if (this.shadowCloneEffects[1] == null)
        {
            this.shadowCloneEffects[1] = EffectManager.I.Create(effectId, owner.transform);

            this.shadowCloneEffects[1].isManaged = false;
            this.shadowClones[1] = this.shadowCloneEffects[1].gameObject.AddComponent<ShadowClone>();
            this.shadowClones[1].id = 1;
            this.shadowClones[1].owner = owner;
            this.shadowClones[1].effectController = this.shadowCloneEffects[1];

            this.shadowCloneEffects[1].myTransform.parent = owner.transform;
            this.shadowCloneEffects[1].myTransform.localPosition = new Vector3(0.5f, 0.0f, -0.5f);
            this.shadowCloneEffects[1].myTransform.localRotation = Quaternion.identity;

        }
		// Both values are percentages; num1 is checked later and wins over statVal1. For example,
		// num1 = 150 gives a scale of 1.5.
		if(hit.statVal1>0)
		{
			this.attackValueScale = hit.statVal1/100.0f;
		}
		if( hit.num1 > 0 )
		{
			this.attackValueScale = hit.num1/100.0f;
		}
		if(hit.statVal2 > 0)
		{
			this.effectTime = hit.statVal2;
		}
		// num2 overrides statVal2; both are seconds.
		if( hit.num2 > 0)
		{
			this.effectTime = hit.num2;
		}
        // A duration below 1 falls back to 40 s before the owner's buff time adjusts it. For
        // example, num2 = 20 passes 20 to GetBuffTime.
        this.effectTime = owner.GetBuffTime((this.effectTime < 1) ? effectTimeDefault : this.effectTime );

        this.timer = this.effectTime;
        
    }

    /// <summary>
    /// Restores both clones under the owner at their fixed offsets; used after a warp.
    /// </summary>
    void InitCloneTransform()
    {
        if (this.shadowCloneEffects[0] != null)
        {
            this.shadowCloneEffects[0].myTransform.parent = owner.transform;
            this.shadowCloneEffects[0].myTransform.localPosition = new Vector3(-0.5f, 0.0f, -0.5f);
            this.shadowCloneEffects[0].myTransform.localRotation = Quaternion.identity;
        }

        if (this.shadowCloneEffects[1] != null)
        {
            this.shadowCloneEffects[1].myTransform.parent = owner.transform;
            this.shadowCloneEffects[1].myTransform.localPosition = new Vector3(0.5f, 0.0f, -0.5f);
            this.shadowCloneEffects[1].myTransform.localRotation = Quaternion.identity;
        }
    }

    public override void OnCompleteWarpEffect()
    {
        base.OnCompleteWarpEffect();
        InitCloneTransform();
    }

    /// <summary>
    /// Returns the stored buff-adjusted duration, or 40 when it is below 1.
    /// </summary>
    protected override float GetDefaultTime()
    {
        return (this.effectTime < 1) ? effectTimeDefault : this.effectTime;
    }

    protected override float GetEffectTime()
    {
        return (this.effectTime < 1) ? effectTimeDefault : this.effectTime;
    }

    protected override void Update()
    {
        base.Update();

        // The status lives only as long as its clones: with both effects gone, the component
        // destroys itself.
        if (this.shadowCloneEffects[0] == null && this.shadowCloneEffects[1] == null)
        {
            UnityObject.Destroy(this);
        }
    }

    /// <summary>
    /// Unity calls this when the status is destroyed; any remaining clone objects are removed with
    /// it.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < 2; ++i )
        {
            this.DestroyShadowClone(i);
        }
    }

    /// <summary>
    /// Ids other than 0 and 1, and clones already gone, are ignored. Destroying the clone's whole
    /// GameObject also removes its effect controller, so that slot then compares null in Update.
    /// </summary>
    public void DestroyShadowClone(int id)
    {
        if (id != 0 && id != 1)
        {
            return;
        }

        if (this.shadowClones[id] == null)
        {
            return;
        }
        UnityObject.Destroy(this.shadowClones[id].gameObject);
    }

    public override bool IsBad()
    {
        return false;
    }

    /// <summary>
    /// Only NONE and CHARA_ACTION_SKIL return true; every other skill type is not cloned.
    /// </summary>
    public bool IsCloneableSkillType(CharacterStateAction.SKILL_TYPE skillType)
    {
        switch (skillType)
        {
            case CharacterStateAction.SKILL_TYPE.NONE:
            case CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Num0 of -1 maps to effect id 0. Other values are truncated, so 12.7 becomes 12.
    /// </summary>
    int GetEffectId()
    {
        if (this.hit.Num0 == -1.0f)
        {
            return 0;
        }
        return (int)this.hit.Num0;
    }
}

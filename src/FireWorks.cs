/*
 * Plays the fireworks effect once at start, attached to this object at its origin with unit scale.
 */
using UnityEngine;

public class FireWorks : PlacementObject
{

    private int effectId = -1;

    protected override void Start()
    {
        base.Start();
        SetEffectId();
        PlayEffect();
    }

    private void SetEffectId()
    {
        // A positive id that is already set is kept; otherwise the fireworks effect id is used.
        if (0 < effectId)
        {
            return;
        }
        effectId = (int)EffectManager.Effect.FireWorks;
    }

    private void PlayEffect()
    {
        if (effectId < 0)
        {
            return;
        }

        var effect = Singleton<EffectManager>.I.Create(effectId, this.transform);
        // A null result from Create is skipped, so there is nothing to attach.
        if (effect != null)
        {
            effect.Parent = this.transform;
            effect.LocalPosition = Vector3.zero;
            effect.LocalScale = Vector3.one;
        }

    }


}

/*
 * Stun status that on setup sends the owner to idle unless its state is CharacterStatePredation,
 * and resets the charge and normal-attack index for user-controlled characters; on destroy it
 * idles the owner again if the current state ID is 0.
 */
using UnityEngine;

public class CharacterStatusStun : CharacterStatus
{
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 25);

        statusId = 3;

        //StateがPredation以外だったらIdleに戻す
        if (!(owner.StateContext.CurrentState is CharacterStatePredation))
        {
            owner.Idle(false);
        }

        // チャージ系をリセット.
        var user = owner.controller as UserController;
        // Controllers that are not UserController fail the cast and skip this reset.
        if (user != null)
        {
            user.ResetCharge();
            user.NormalAttackIndex = 0;
        }
    }

    // デフォルトの継続時間を取得
    protected override float GetDefaultTime()
    {
        return 5.0f;
    }

    // 効果の継続時間を取得
    protected override float GetEffectTime()
    {
        return GetEffectTime(false);
    }

    // 破棄
    protected override void OnDestroy()
    {
        base.OnDestroy();

        IState curState = owner.StateContext.CurrentState;
        int curStateID = -1;
        // A null state keeps the ID at -1, so no idle is forced.
        if (curState != null)
        {
            curStateID = curState.GetID();
        }

        // StateのIDが0だったら、IDLEに戻す
        if (curStateID == 0)
        {
            owner.Idle(false);
        }
    }
}

/*
 * Stealth status that clears the owner from each enemy's hate map on setup and switches the owner
 * to the stealth shader, reapplies that shader after an appearance change if it is no longer
 * active, and restores the original shader on destroy.
 */
using UnityEngine;

public class CharacterStatusStealth : CharacterStatus
{
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, -1);

        statusId = 14;

        // 既に憎しみのあるキャラは除く
        foreach (Character enemy in CharacterManager.I.GetEnemies())
        {
            enemy.RemoveFromHateMap(owner);
        }

        // ステルスシェーダをセット
        owner.SetupStealthShader();
    }

    // キャラ見た目更新完了処理
    public override void OnCompleteCharaChangeApper()
    {
        base.OnCompleteCharaChangeApper();

        // ステルスシェーダを更新
        if (!owner.IsActiveStealthShader)
        {
            owner.SetupStealthShader();
        }
    }

    // 状態の良し悪し
    public override bool IsBad()
    {
        return false;
    }

    // 破棄処理
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // 元のシェーダに戻す
        owner.ResetStealthShader();
    }

    // 継続時間を取得
    protected override float GetEffectTime()
    {
        float effectTime = base.GetEffectTime();
        // The base duration is then passed through the owner's buff-time scaling.
        return owner.GetBuffTime(effectTime);
    }
}

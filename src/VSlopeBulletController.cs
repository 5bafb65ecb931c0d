/*
 * Runs the base bullet setup, then, when the shooter exists but has no target, pitches the
 * bullet's forward direction 30 degrees downward about its own right axis so it flies diagonally.
 */
using UnityEngine;

/// <summary>
/// ななめ下方向持続飛翔弾制御クラス
/// </summary>
public class VSlopeBulletController : BulletController
{
    /// <summary>
    /// セットアップを行う
    /// </summary>
    /// <param name="weaponData"></param>
    /// <param name="startTransform"></param>
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        // Runs before the tilt, so the 30-degree offset is applied to whatever rotation the base
        // setup leaves on the transform.
        base.Setup(weaponData, startTransform);

        // プレイヤー操作状況の場合のみ数値を調整する
        if (shooter != null && shooter.targetObject == null)
        {
            // 斜め下向きに発射する
            transform.rotation = Quaternion.LookRotation(
                Quaternion.AngleAxis(30.0f, transform.right) * transform.forward);
        }
    }
}

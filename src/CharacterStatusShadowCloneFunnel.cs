/**
 * @file   CharacterStatusShadowCloneFunnel.cs
 * @brief  キャラクター状態-影分身ファンネルクラス  
**/
using UnityEngine;
using UnityObject = UnityEngine.Object;


public class CharacterStatusShadowCloneFunnel : CharacterStatus
{
    /// <summary>
    /// ファンネルタイプ
    /// </summary>
    public enum FunnelType
    {
        Left,           // 左側
        Right,          // 右側
        Max,            // ファンネルの最大数
    }

    /// <summary>
    /// ファンネルの位置(本人を基準とした相対座標)
    /// </summary>
    public static readonly Vector3[] FUNNEL_POSITION = new Vector3[(int)FunnelType.Max] {
        new Vector3 (-0.5f, 0, -0.5f),  // FunnelType.Left
        new Vector3 (0.5f, 0, -0.5f),   // FunnelType.Right
    };

    protected int funnelEffectId;               // ファンネルエフェクトID
    protected int finishEffectId;               // ファンネル終了時エフェクトID
    protected GlobalDataManager.ProjectileWeapon projectileWeapon = null; // 射出武器情報
    protected float effectTime = 0.0f;   // 効果時間

    protected ShadowCloneFunnel[] shadowCloneFunnels = new ShadowCloneFunnel[(int)FunnelType.Max];  // ファンネル本体

    /// <summary>
    /// Reads the effect ids, projectile weapon and duration from the hit before base.Setup. It then
    /// adds a ShadowCloneFunnel component to the owner's own GameObject for each empty side.
    /// Existing funnels are kept on repeated Setup calls.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        this.funnelEffectId = (int)hit.Num0;
        // The finish effect is the next id; for example, Num0 = 20 gives a finish effect of 21.
        this.finishEffectId = this.funnelEffectId + 1;

        // 射出データの登録
        this.projectileWeapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find(p => p.burretId == hit.Num1);

        // ファンネルの効果時間
        this.effectTime = hit.num2;

        // If no weapon matched hit.Num1 above, projectileWeapon stays null and is passed to each
        // funnel as null.
        base.Setup(owner, hit);

        this.statusId = (int)Refer.Status.ShadowCloneFunnel;

        // ファンネルの作成
        int count = (int)FunnelType.Max;
        for (int i = 0; i < count; ++i)
        {
            if (this.shadowCloneFunnels[i] == null)
            {
                ShadowCloneFunnel scf = owner.gameObject.AddComponent<ShadowCloneFunnel>();
                // Each funnel gets funnelEffectId minus its index (left 20, right 19 for Num0 =
                // 20), plus its fixed offset from FUNNEL_POSITION.
                scf.Setup(i, count, owner, this.funnelEffectId - i, FUNNEL_POSITION[i], this.projectileWeapon, hit);
                this.shadowCloneFunnels[i] = scf;
            }
        }
    }

    /// <summary>ワープ演出終了コールバックメソッド</summary>
    public override void OnCompleteWarpEffect()
    {
        // Forwards warp completion to each funnel that still exists.
        base.OnCompleteWarpEffect();

        for (int i = 0; i < (int)FunnelType.Max; i++)
        {
            if (this.shadowCloneFunnels[i] != null)
            {
                this.shadowCloneFunnels[i].OnCompleteWarpEffect();
            }
        }
    }

    public override bool IsBad()
    {
        return false;
    }

    /// <summary>
    /// デフォルトの有効期限を返す
    /// </summary>
    protected override float GetDefaultTime()
    {
        // Uses hit.num2 as given, with no fallback for zero or negative values.
        return this.effectTime;
    }

    /// <summary>
    /// 効果時間を返す
    /// </summary>
    protected override float GetEffectTime()
    {
        // owner側並びに世界全体のステータスを反映
        float defaultTime = GetDefaultTime();
        return this.owner.GetBuffTime(defaultTime);
    }

    /// <summary>
    /// ステータスの有効期間を計測し、終了させます
    /// </summary>
    protected override void UpdateTimer()
    {
        // Replaces the base countdown using 3D delta time. When time runs out, a finish effect is
        // spawned at each live funnel's position and rotation, and then this status is destroyed;
        // its OnDestroy removes the funnels.
        this.timer -= TimeManager.I.DeltaTime3D;
        if (this.timer <= 0)
        {
            for (int i = 0; i < (int)FunnelType.Max; i++)
            {
                // Funnels whose effect is missing or already destroyed get no finish effect.
                if (this.shadowCloneFunnels[i] != null &&
                    this.shadowCloneFunnels[i].effectController != null &&
                    !this.shadowCloneFunnels[i].effectController.IsDestroyed)
                {
                    //エフェクトの消滅
                    int ef = this.finishEffectId;
                    Vector3 pos = this.shadowCloneFunnels[i].effectController.myTransform.position;
                    Quaternion rot = this.shadowCloneFunnels[i].effectController.myTransform.rotation;
                    Singleton<EffectManager>.I.Create(ef, pos, rot);
                }
            }

            UnityObject.Destroy(this);  //本体削除
        }
    }

    /// <summary>
    /// Unity calls this when the status is destroyed, whether by timeout or otherwise.
    /// </summary>
    void OnDestroy()
    {
        // 残存しているファンネルの削除
        for (int i = 0; i < (int)FunnelType.Max; ++i)
        {
            this.DestroyShadowClone(i);
        }
    }

    /// <summary>
    /// 影分身ファンネルの削除
    /// </summary>
    /// <param name="id">クローンID</param>
    public void DestroyShadowClone(int id)
    {
        // Out-of-range ids are ignored. Clearing the slot makes Attack and the warp callback skip
        // that side.
        if (id < 0 || (int)FunnelType.Max <= id)
        {
            return;
        }
        UnityObject.Destroy(this.shadowCloneFunnels[id]);
        this.shadowCloneFunnels[id] = null;
    }

    /// <summary>
    /// ファンネル攻撃
    /// </summary>
    /// <param name="skillId">スキルID</param>
    /// <param name="skillType">スキルタイプ</param>
    public virtual void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
    {
        // Forwards the skill id and type to each remaining funnel; empty slots are skipped.
        int count = (int)FunnelType.Max;
        for (int i = 0; i < count; ++i)
        {
            if (this.shadowCloneFunnels[i] != null)
            {
                this.shadowCloneFunnels[i].Attack(skillId, skillType);
            }
        }
    }
}

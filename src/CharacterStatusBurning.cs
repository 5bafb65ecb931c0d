/*
 * Burn status that deals a share of the owner's max HP on the base class's schedule and tints the
 * owner red. It can end early through dodge rolls when the player's gear sets a roll count. Every
 * public Setup path converts its inputs into a damage amount and a duration and then funnels into
 * the private Setup. The private Setup stores both values and registers for roll events on the
 * user controller.
 */
using UnityEngine;

/// <summary>
/// 灼熱・炎上状態
/// </summary>
public class CharacterStatusBurning : CharacterStatusSpaceTimeEffectBase
{
    private const int effectTimeDefault = 15;           //default効果時間(秒)
    float damageValue;
    float effectTime;
    int remainRollingCount; //ロール消化カウント
    UserController controller;   //主キャラ側の特殊状態・ステータスコントローラー

    /// <summary>
    /// 消火できるロールカウントのトリガ初期化
    /// </summary>
    private void SetupRollingDelegate()
    {
        remainRollingCount = Singleton<GlobalDataManager>.I.m_Player.info.rollingToExtinguish;
        controller = owner.controller as UserController;
        if (controller != null)
        {
            controller.OnRollingDelegate += OnRolling;
        }
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        int damageValue = 0;
        int timeValue = effectTimeDefault;
        // When stat is 1, statVal1 and statVal2 give the percent and seconds; otherwise Num0 and
        // num1 do. Example: MaxHp 2000 and a percent of 5 give 100 damage, and a non-positive
        // seconds value keeps 15.
        if (hit.stat == 1)
        {
            damageValue = (int)(owner.MaxHp * ((float)hit.statVal1 / 100));
            if (hit.statVal2 > 0) { timeValue = hit.statVal2; }
        }
        else
        {
            damageValue = (int)(owner.MaxHp * ((float)hit.Num0 / 100));
            if (hit.num1 > 0) { timeValue = hit.num1; }
        }
        this.hit = hit;
        Setup(owner, damageValue, (float)timeValue);
    }

    /// <summary>
    /// Overrides the base three-argument Setup, so the int here is read as a percent of max HP, not
    /// as an effect id.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
    {
        int time = effectTimeDefault;
        //defaultの異常時間(15秒)
        Setup(owner, hit, weaponParamStatVal1, time);
    }

    public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
    {
        int damageValue = (int)(owner.MaxHp * ((float)weaponParamStatVal1 / 100));
        damageValue = Mathf.Max(1, damageValue);
        float time = effectTimeDefault;
        if (weaponParamStatVal2 > 0) { time = weaponParamStatVal2; }
        this.hit = hit;
        Setup(owner, damageValue, time);
    }

    private void Setup(Character owner, int damage, float time)
    {
        // base.Setup sets timer through GetEffectTime while effectTime still has its old value.
        // The next lines overwrite timer with the real duration.
        base.Setup(owner, hit, 231);

        //ステータスの時に必要
        statusId = 16;

        //ダメージ値
        damageValue = Mathf.Max(1, damage);
        //効果時間
        timer = time;
        //effect用の時間
        effectTime = time;

        // テクスチャと状態監視に追加
        owner.SetStatusColor(this, Color.red);

        //消火ロール
        SetupRollingDelegate();
    }

    protected override float GetDefaultTime()
    {
        // Durations under one second fall back to the 15-second default.
        return effectTime < 1.0f ? effectTimeDefault : effectTime;
    }

    protected override float GetEffectTime()
    {
        return effectTime < 1.0f ? effectTimeDefault : effectTime;
    }

    protected override float GetSpaceTime()
    {
        //限定待ちしてから3秒後にダメージ
        return 3.0f;
    }

    protected override DamageData CreateDamageData()
    {
        AttackCollision.Attack atk = new AttackCollision.Attack();
        atk.AttackValue = (int)damageValue;

        DamageData damage = new DamageData();
        damage.Setup(atk, null, -1, owner.defence, null, false, true, false, DamageFont.ColorType.Burning, true);
        return damage;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        owner.RemoveStatusColor(this);

        // State ID 0 is the idle state; only then is Idle(false) called on removal.
        if (owner.StateContext.CurrentState != null && owner.StateContext.CurrentState.GetID() == 0)//state=IDLE
        {
            owner.Idle(false);
        }
        if (controller != null)
        {
            controller.OnRollingDelegate -= OnRolling;
        }
    }

    public override void OnCompleteCharaChangeApper()
    {
        base.OnCompleteCharaChangeApper();

        //キャラクターチェンジ完了時に消火ロールトリガを再設定
        if (owner != null)
        {
            if (controller != null)
            {
                // Moves the roll subscription from the old controller to the new one.
                // remainRollingCount is not reset, so rolls already made still count.
                controller.OnRollingDelegate -= OnRolling;
            }
            controller = owner.controller as UserController; //主キャラクター
            if (controller != null)
            {
                controller.OnRollingDelegate += OnRolling;
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        // Example: rollingToExtinguish 3 means the third roll ends the burn and informs co-op
        // peers. With a value of 0, rolls never end it.
        if (remainRollingCount <= 0 && Singleton<GlobalDataManager>.I.m_Player.info.rollingToExtinguish > 0) //ロール消化でエンチャ消火
        {
            End();
        }
    }

    private void OnRolling()
    {
        if (Singleton<GlobalDataManager>.I.m_Player.info.rollingToExtinguish > 0)//｢消化ロール付きの装備品(指輪など)｣を装備中のみ
        {
            remainRollingCount -= 1;
        }
    }
}

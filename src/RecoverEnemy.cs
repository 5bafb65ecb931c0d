/*
 * Placed breakable object that, every interval seconds of 3D time, heals each living Monster among
 * the enemies by recoverVal. recoverVal defaults to 300 and is replaced by a positive
 * generateData.atk. A surrounding effect is created in Start and destroyed on death or destroy. In
 * coop, the room owner's copy is ORIGINAL and other copies are MIRROR. Mirrors skip the healing
 * loop, so only the owner's copy heals.
 */
using UnityEngine;

public class RecoverEnemy : BreakableObjectBase {
    private float checkTime = 0;
    private EffectController roundEffect;

    private int atkId = -1;
    /// <summary>
    /// Seconds of DeltaTime3D between heal rounds.
    /// </summary>
    private float interval = 5.0f;
    private int recoverVal = 300;
    private AttackTable.Data attackData;

    public override void PlayBreakEffect() {
    }

    public override void PlayBreakSE() {
        Singleton<SoundManager>.I.Play(SoundManager.SE.statue, false, 0);
    }

    protected override void Start() {
        base.Start();

        this.CreateRoundEffect();

        // CoopManager is checked with IsValid before its instance is read, so outside coop the
        // CoopMode set elsewhere is left unchanged.
        bool _isCoopMode = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if(_isCoopMode)
        {
            if(Singleton<CoopManager>.I.IsRoomOwner())
                this.CoopMode = StageObject.CoopModeType.ORIGINAL;
            else
                this.CoopMode = StageObject.CoopModeType.MIRROR;
        }
    }

    private void CreateRoundEffect() {
        roundEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.EnemyRecover, myTransform);
    }

    public override void SetupQuestData(InGameManager.PlacementObject data) {
        base.SetupQuestData(data);

        InGameManager.PlacementObject _data = baseData as InGameManager.PlacementObject;
        if ((_data.generateData == null))
            return;
        
        // generateData.atk is reused as the heal amount. Zero or negative values keep 300.
        if (_data.generateData.atk > 0) { this.recoverVal = _data.generateData.atk; }
    }

    protected override void Update() {
        base.Update();

		if ( CoopMode == CoopModeType.MIRROR )
			return;

        // 一定間隔毎
        this.checkTime += Singleton<TimeManager>.I.DeltaTime3D;
        // Returns until the interval has passed. The timer is then set to 0 rather than reduced,
        // so overshoot is dropped: at 5.02 seconds it restarts from 0.
        if (this.checkTime < this.interval)
            return;
        
        this.checkTime = 0f;

        var _characters = Singleton<CharacterManager>.I.GetEnemies();
        foreach(var _character in _characters) {
            // Only Monster enemies are healed; other enemy types are skipped.
            var _monster = _character as Monster;
            if (_monster == null)
                continue;
            
            // 復活させない
            if(_monster.IsDead())
                continue;

            this.HealEnemy(_monster);
        }
    }
    
    private void HealEnemy(Monster monster) {
        // Heals with the same HealData form the capsule uses, with Myself as the target.
        HealData data = new HealData(this.recoverVal, true, Refer.AttackTarget.Myself);
        monster.Heal(data);
    }

    public override void Death() {
        base.Death();

        // Death and OnDestroy both destroy the round effect when it exists.
        if (this.roundEffect != null)
            Singleton<EffectManager>.I.Destroy(this.roundEffect, true);
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        if (this.roundEffect != null)
            Singleton<EffectManager>.I.Destroy(this.roundEffect, true);
    }
}

/*
 * Makes a breakable statue that, every five seconds, applies its attack entry as a sure hit to
 * each living monster. The entry comes from the quest's generation data. An aura effect chosen by
 * object name is shown until the statue dies or is destroyed.
 */
using UnityEngine;

public class EnhanceEnemy : BreakableObjectBase
{
    int atkId = -1;
	private const float collisionLifeTime = 1f;
	/// <summary>
	/// Adds up 3D game time. When it reaches interval it is reset to 0 and all enemies are handled
	/// at once, so each living monster is hit once every 5 s.
	/// </summary>
	private float checkTime=0f;
	private float interval=5f;

	private AttackTable.Data attackData=null;
	private EffectController roundEffect;

    public override void PlayBreakEffect()
    {
    }

    public override void PlayBreakSE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.statue);
    }

	protected override void Start ()
	{
		base.Start ();
		CreateRoundEffect ();
	}

    private void CreateRoundEffect()
    {
        // Only these two names get an aura, for attack and for defence. Any other name shows none.
        if (name=="obj_00170014")
        {
			roundEffect = Singleton<EffectManager>.I.Create (EffectManager.Effect.EnemyEnhanceAtk, myTransform);
        }else if ( name == "obj_00170016"){
			roundEffect = Singleton<EffectManager>.I.Create (EffectManager.Effect.EnemyEnhanceDef, myTransform);
        }
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
		base.SetupQuestData(data);
        var _baseData = baseData as InGameManager.PlacementObject;

        if (_baseData.generateData == null)
        {
            return;
        }

        //AttackTable.Data
        atkId = _baseData.generateData.atkId;
        // An unknown attack id leaves attackData null, so the timer keeps running but no monster
        // is affected.
        if (AttackTable.Datas.ContainsKey(atkId) == false)
        {
            return;
        }
        attackData = AttackTable.Datas[atkId];
    }

	protected override void Update ()
	{
		base.Update ();
		checkTime += Singleton<TimeManager>.I.DeltaTime3D;
		if (checkTime < interval){
			return;
		}
		checkTime = 0;
		var characters = Singleton<CharacterManager>.I.GetEnemies ();
		foreach (Character c in characters) {
			var monster = c as Monster;
			if (monster == null) {
				continue;
			}			
			if (monster.IsDead ()) {
				continue;
			}		
			CreateAttackCollision (monster);
		}
	}
	
	private void CreateAttackCollision(Monster monster)
	{
		if (attackData == null) {
			return;
		}
		
		// The box names the monster as its own attacker, has zero size and is applied directly
		// with BeHurt.
		var ac = AttackCollision.CreateAttackBoxCollision (monster, monster.gameObject, attackData, 0, Vector3.zero, Vector3.zero);
		ac.attack.IsSurehit = true;
		monster.BeHurt (this.gameObject, ac);
	}

	public override void Death ()
	{
		base.Death ();
		// The aura is removed on death as well as when the object is destroyed.
		if (roundEffect!=null) {
			Singleton<EffectManager>.I.Destroy(roundEffect);
		}
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (roundEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(roundEffect);
        }

    }

}

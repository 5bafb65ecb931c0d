/*
 * Makes a statue that answers a player's hit with an elemental strike around itself.
 * SetupQuestData loads the attack entry and picks an element effect. Both HitReaction overloads
 * lead into HitReaction_Impl. Attacked blocks any further reaction until StartAnimation clears it
 * at the end of the attack animation, while PlayAnimation plays the effect and sound half a second
 * in.
 */
using UnityEngine;

using System.Collections;

public class EnchantObject : PlacementObject
{
	[SerializeField]
	private int atkId = 30002100;

	private float LIMIT_TIME = 1.833f;//1474.Enchantfire_shot

	private AttackTable.Data attackData = null;
	private Animator animator = null;
	private int effectId;
	private Transform effectTransform;
	private const string ANIM_PARAM_ATTACK = "Attack";
	private const float ANIM_TIME_ATTACK = 1.833f;
	private const int EFFECT_ID_FIRE = 1396;
	private const int EFFECT_ID_WATER = 1398;
	private const int EFFECT_ID_THUNDER = 1397;
	[SerializeField]
	private bool Attacked = false;

	private const float collisionLifeTime = 1f;

	protected override void Awake() {
		base.Awake();
		effectTransform = myTransform.Find("Model_parts_C").transform;
		DoesKillShadowClone = false;
	}

	protected override void Start() 
	{
		
		base.Start();
		animator = GetComponent<Animator>();
	}



	public override void SetupQuestData (InGameManager.PlacementObject data)
	{
		base.SetupQuestData (data);

		//Set Hp
		Hp = MaxHp = int.MaxValue;

		var _baseData = baseData as InGameManager.PlacementObject;
		if (_baseData != null && _baseData.generateData != null) {
			atkId = _baseData.generateData.atkId;
		}
		if (AttackTable.Datas.ContainsKey (atkId) == false) {
			return;
		}
		attackData = AttackTable.Datas [atkId];

		var hitData = attackData.hitDatas [0];
		// Only hit effect 37 picks an element effect: elem 1, 2 and 3 map to the fire, water and
		// thunder ids. In every other case effectId stays 0 and no effect is spawned.
		if (hitData.effect == 37) {
			switch (hitData.elem) {
			case 1:
				effectId = EFFECT_ID_FIRE;
				break;
			case 2:
				effectId = EFFECT_ID_WATER;
				break;
			case 3:
				effectId = EFFECT_ID_THUNDER;
				break;
			}
		}
	}

	protected override void HitReaction (Collider collider)
	{
		if (Attacked) {
			return;
		}
		base.HitReaction (collider);
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		HitReaction_Impl (ac);
	}
	
	protected override void HitReaction (AttackCollision ac)
	{
		if (Attacked) {
			return;
		}
		base.HitReaction (ac);
		HitReaction_Impl (ac);
	}


	private void HitReaction_Impl (AttackCollision ac)
	{
		// The statue's own box does not set it off, and neither do attackers that are not players.
		if (ac.Attacker == this)
		{
			return;
		}
		var player = ac.Attacker as Player;
		if ( player == null )
		{
			return;
		}

		// Setting the flag before the two coroutines start means a second hit arriving during the
		// 1.833 s animation is dropped.
		Attacked = true;
		CreateAttackCollision (player);
		StartCoroutine("PlayAnimation");
		StartCoroutine ("StartAnimation");
	}

	private IEnumerator StartAnimation()
	{
		yield return new WaitForSeconds (ANIM_TIME_ATTACK);
		animator.SetBool (ANIM_PARAM_ATTACK, false);
		Attacked = false;
	}

	private IEnumerator PlayAnimation() 
	{
		animator.SetBool(ANIM_PARAM_ATTACK, true);
		float time = 0.5f;
		yield return new WaitForSeconds(time);
		if (this.effectId>0) {
			Singleton<EffectManager>.I.Create((EffectManager.Effect)this.effectId, this.effectTransform);
		}
		Singleton<SoundManager>.I.PlaySE(SoundManager.SE.charagacha_lowrare.ToString());
	}
	


	private void CreateAttackCollision(Player player)
	{
		if (attackData == null) {
			return;
		}

		var ac = AttackCollision.CreateAttackBoxCollision (this, this.gameObject, attackData, 0, Vector3.zero, Vector3.one);

		// Example: an x scale of 1.5 gives size 6, so the box is 6×5×6 and centred 3 up.
		float size = 4f * myTransform.localScale.x;
		ac.SetCollisionData ( collisionLifeTime, new Vector3 (0, size / 2, 0), new Vector3 (size, 5, size), 0, 0);
		ac.SetupAttacker (this);
		ac.attack.IsSurehit = true;
		ac.gameObject.layer = LayerMask.NameToLayer ("StageAction");

		// Only a player who is in a skill is hurt directly through BeHurt.
		if(player.IsSkillPlaying)
		{
			player.BeHurt (this.gameObject, ac);
		}
	}

	public override void Death(){
	}
}

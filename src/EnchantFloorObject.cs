/*
 * Turns the object into a circular floor zone that keeps applying one attack-table entry to
 * players standing in it. SetupQuestData loads the entry and picks a speed-up or speed-down effect
 * and sound from it. Start builds the AngleArea that marks out the zone, and Update polls that
 * area every frame. Players are tracked by slot, so the arrival effect and sound play once each
 * time a player enters. Attack boxes are limited by one one-second flag shared by all players.
 */
using UnityEngine;
using System.Collections;

public class EnchantFloorObject : PlacementObject
{
	[SerializeField]
	private int atkId = 30002100;
	/// <summary>
	/// -1 means no effect. Only a positive id is spawned when a player arrives.
	/// </summary>
	private int effectId=-1;

	/// <summary>
	/// Serves as both the lifetime of each attack box and the cooldown of attackedFlag, so this
	/// zone has at most one box at a time.
	/// </summary>
	private const float collisionLifeTime = 1f;

	private AttackTable.Data attackData = null;

	private bool attackedFlag = false;

	private AngleArea angleArea = null;

	private SoundManager.SE se = SoundManager.SE.NONE;
	/// <summary>
	/// Indexed by PlayerSlotNo, so slot numbers must stay below 8. A null entry means no player
	/// from that slot is inside.
	/// </summary>
	private Player[] alreadyInsidePlayers = new Player[8];

	protected override void Awake ()
	{
		base.Awake ();
		DoesKillShadowClone = false;
	}

	public override void SetupQuestData (InGameManager.PlacementObject data)
	{
		base.SetupQuestData (data);

		//Set Hp
		Hp = MaxHp = int.MaxValue;


		//Attack
		var _baseData = baseData as InGameManager.PlacementObject;
		// Without generation data or a known attack id, attackData stays null. The zone then still
		// reacts to arrivals but never creates attack boxes.
		if (_baseData.generateData == null) {
			return;
		}
		atkId = _baseData.generateData.atkId;
		if (AttackTable.Datas.ContainsKey (atkId) == false) {
			return;
		}
		attackData = AttackTable.Datas [atkId];
		SetEffectId ();
		SetSe ();
	}

	protected override void Start ()
	{
		base.Start ();
		SetAngleArea ();
	}

	protected override void Update ()
	{
		base.Update ();

		var characters = angleArea.GetCharactersInside (angleArea.FilterOtherTeamId);
		foreach (Character c in characters) {
			var player = c as Player;
			if (player == null) {
				continue;
			}
			if (player.IsEnemy ()) 
			{
				continue;
			}
			if (player.IsDead ()) {
				continue;
			}
			if (player.IsReturning || player.IsAppearing) {
				continue;
			}
			// A player seen on an earlier frame is found by scanning the slot array. A newcomer is
			// stored in its slot and gets the arrival effect and sound in CreateAttackCollision.
			bool alreadyInside = false;
			foreach (Player p in this.alreadyInsidePlayers)
			{
				if (p == player)
				{
					alreadyInside = true;
				}
			}
			if(alreadyInside == false)
			{
				this.alreadyInsidePlayers[player.PlayerSlotNo] = player;
			}
			CreateAttackCollision (player, alreadyInside);
		}

		// Clears the slot of each player no longer in the area, so stepping out and back in plays
		// the arrival effect and sound again.
		foreach (Player p in this.alreadyInsidePlayers) {
			if (p == null) continue;
			if(characters.Contains(p) == false)
			{
				this.alreadyInsidePlayers[p.PlayerSlotNo] = null;
			}
		}


	}

	private void CreateAttackCollision(Player p, bool alreadyInside)
	{
		if (alreadyInside == false) {
			if (effectId>0) {
				var e = Singleton<EffectManager>.I.Create ((EffectManager.Effect)effectId, p.myTransform);
				if (e!=null) {
					e.Parent = p.myTransform;
					e.LocalPosition = Vector3.zero;
					e.LocalScale = Vector3.one;
					e.isDependRotation = false;
				}
			}
			Singleton<SoundManager>.I.PlaySE (se.ToString ());
		}

		if (attackData == null) {
			return;
		}
		// The flag is shared by all players. If any player set off a box within the last second,
		// no one in the zone gets a new box until ResetAttackedFlag clears the flag.
		if (attackedFlag) {
			return;
		}
		attackedFlag = true;
		StartCoroutine ("ResetAttackedFlag");
		
		var ac = AttackCollision.CreateAttackBoxCollision (this, gameObject, attackData, 0, Vector3.zero, Vector3.one);
		float size = 2f;
		// Example: a scale of (3,1,3) gives a 6×5×6 box centred 2.5 up, which covers heights 0 to
		// 5 above the object.
		var colliderSize = new Vector3 (size * myTransform.localScale.x, 5, size * myTransform.localScale.z);
		ac.SetCollisionData (collisionLifeTime, new Vector3 (0, 2.5f, 0), colliderSize, 0, 0);
		ac.SetupAttacker (this);
		ac.attack.IsSurehit = true;
		ac.gameObject.layer = LayerMask.NameToLayer ("StageAction");
		// BeHurt is called directly with the box only for a player who is in a skill.
		if(p.IsSkillPlaying)
		{
			p.BeHurt (this.gameObject, ac);
		}

		OnHitPlayer (p);
	}

	/// <summary>
	/// Hook for subclasses. It is called every time a box is created for a player, including
	/// players who were already inside.
	/// </summary>
	virtual protected void OnHitPlayer( Player player ){
	}

	private int SetEffectId()
	{
		if (effectId > 0) {
			return effectId;
		}
		if (attackData == null) {
			effectId = -1;
			return effectId;
		}
		// Only the first hit entry counts: effect 4 maps to SpdUp and 44 to SpdDown. Any other
		// value leaves effectId at -1.
		var hitEffectId = attackData.hitDatas [0].effect;
		switch (hitEffectId) {
		case 4:
			effectId = (int) EffectManager.Effect.SpdUp;
			break;
		case 44:
			effectId = (int)EffectManager.Effect.SpdDown;
			break;
		}
		return effectId;
	}
	private void SetSe()
	{
		if (attackData == null) {
			return;
		}
		var hitEffectId = attackData.hitDatas [0].effect;
		switch (hitEffectId) {
		case 4:
			se = SoundManager.SE.enchant_speedUp;
			break;
		case 44:
			se = SoundManager.SE.enchant_speedDown;
			break;
		}
	}

	private IEnumerator ResetAttackedFlag()
	{
		yield return new WaitForSeconds (collisionLifeTime);
		attackedFlag = false;
	}

	private void SetAngleArea()
	{
		//アングルエリア
		angleArea = ((GameObject)Instantiate (Resources.Load ("Common/Prefabs/AngleArea"))).GetComponent<AngleArea>();
		angleArea.owner = this;
		angleArea.color = new Color (255, 255, 255, 0);
		angleArea.renderer.enabled = true;//視覚情報表示の為に一時的に外部から参照無効に

		angleArea.transform.parent = myTransform;
		angleArea.transform.localPosition = Vector3.zero;
		angleArea.transform.localRotation = Quaternion.identity;
		// The area starts at zero radius and covers 360 degrees. endValue follows the object's x
		// scale, and iTween sends values from 0 to 1 over 0.1 s to OnUpdateCreateRadius on the
		// area's object.
		angleArea.radius = 0;
		angleArea.degree = 360;
		angleArea.endValue = 1.0f * myTransform.localScale.x;
		iTween.ValueTo (angleArea.gameObject, iTween.Hash(
			"from", 0.0f, "to", 1.0f, "time", 0.1f
			, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateCreateRadius"));

		// radius is still 0 here, so the area starts at zero scale.
		angleArea.transform.localScale = Vector3.one * (angleArea.radius * 2);
		angleArea.renderer.material.SetFloat ("_Angle", angleArea.degree);
	}


	/// <summary>
	/// This override is empty, so the base death handling never runs for this zone.
	/// </summary>
	public override void Death(){
	}
}

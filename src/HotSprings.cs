/*
 * Runs a hot spring trigger that heals players who enter. After a player stays idle long enough,
 * it switches them into the in-hot-springs character state. Quest setup can replace the heal
 * amounts and attach attack data that is applied as a sure hit on entry. Healing, attack and the
 * idle timer skip mirror and puppet players, while the splash sound plays for any enabled player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HotSprings : PlacementObject
{
    private AttackTable.Data attackData;
    private float inHotSpringsTime	= 0f;

    //HPの回復量と行動力の回復量（デフォルトは値を代入してるが、データから値を代入される）
    private int hpRecover = 999;
	private int spRecover = 999;

    void Start()
    {
    }

    public override void SetupQuestData( InGameManager.PlacementObject data )
    {
        base.SetupQuestData( data );
        InGameManager.PlacementObject objectData = baseData as InGameManager.PlacementObject;
        if (null == objectData) return;
        if (null == objectData.generateData) return;
        // Only positive values replace the 999 defaults, so an atk or def of 0 or below keeps the
        // default amount.
        if (objectData.generateData.atk > 0) hpRecover = objectData.generateData.atk;
        if (objectData.generateData.def > 0) spRecover = objectData.generateData.def;
        int attackId = objectData.generateData.atkId;
        if (!AttackTable.Datas.ContainsKey(attackId)) return;
        attackData = AttackTable.Datas[attackId];
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Player	player		= collider.gameObject.GetComponent<Player>();
            if( player == null || player.controller == null )	return;
            if( !player.controller.enabled )					return;

            // 温泉に入った時の足音
            Singleton<SoundManager>.I.Play(SoundManager.SE.enterHotSprings, false, 0.0f);

            // The sound has already played by this point, so mirror and puppet players make the
            // splash but are not healed.
            if (player.IsMirror || player.IsPuppet) return;
            OnPlayerEnter(player);

            inHotSpringsTime = 0f;

        }
    }

    protected void OnTriggerStay(Collider collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Player	player		= collider.gameObject.GetComponent< Player >() as Player;
            if( player == null || player.controller == null )	return;
            if( !player.controller.enabled )					return;
            
            if (player.IsMirror || player.IsPuppet) return;
            // The timer resets while the player is already in InHotSprings and grows only in
            // DEFAULT; other states leave it unchanged. For example, 3 seconds in DEFAULT switches
            // the player to InHotSprings, and the next stay callback resets the timer.
            if (player.StateContext.CurrentState.GetID() == (int)Character.StateID.InHotSprings)
                inHotSpringsTime = 0f;
            if (player.StateContext.CurrentState.GetID() == (int)Character.StateID.Idle)
                inHotSpringsTime += Singleton<TimeManager>.I.DeltaTime3D;

            if (inHotSpringsTime >= 3f)
            {
                CharacterStateInHotSprings state = new CharacterStateInHotSprings(player);
                player.StateContext.SetState(state, true);
            }
        }
    }

    private void OnPlayerEnter(Character player)
    {
        //リザルトのフェイズの時は罠及び回復を機能しない
        if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing) return;

        // The coroutine runs on the player, so the delayed SP heal belongs to the player object,
        // not the spring.
        player.StartCoroutine(Recover(player, hpRecover, spRecover));

        if (attackData != null)
        {
            // A sure-hit box collision is built from the spring's own attack data, put on the
            // StageAction layer and applied directly through BeHurt.
            AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackData, 0, Vector3.zero, Vector3.zero, string.Empty, 1f);
            ac.SetupAttacker(this);
            ac.attack.IsSurehit = true;
            ac.gameObject.layer = LayerMask.NameToLayer("StageAction");
			player.BeHurt(gameObject, ac);
        }
    }

    private IEnumerator Recover( Character player, int hpRecoverVal, int spRecoverVal )
    {
        HealData healData = new HealData(hpRecoverVal, true, Refer.AttackTarget.Myself);
		SpHealData spHealData = new SpHealData( spRecoverVal, true, Refer.AttackTarget.Myself, player );
        player.Heal(healData);

        // SP is healed 0.4 seconds after HP.
        yield return new WaitForSeconds( 0.4f );

        player.SpHeal( spHealData, false, true, false );
    }

    protected void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Player	player		= collider.gameObject.GetComponent<Player>();
            if( player == null || player.controller == null )	return;
            if( !player.controller.enabled )					return;
            Singleton<SoundManager>.I.Play(SoundManager.SE.enterHotSprings, false, 0.0f);
        }
    }
}

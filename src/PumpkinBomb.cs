/*
 * A placed bomb that caps how many the shooter keeps and stays non-colliding while its animator
 * plays "born". It collides only with the shooter's enemies or breakable stage objects. Start
 * counts the shooter's bombs and assigns an id, and Update re-enables the collider after birth.
 * OnHit resets rotation, runs the base hit and, on the co-op original side, broadcasts a crush
 * packet carrying the id.
 */
using UnityEngine;

public class PumpkinBomb : MagicBulletController
{
    protected int bombId = 0;
	public Animator animator = null;

    public int Id
    {
        get
        {
            return bombId;
        }
    }

    protected override Vector3 GetBurstSize()
    {
        return new Vector3(weaponData.burstRange, 5.0f, weaponData.burstRange);
    }

    // Use this for initialization
    void Start () 
	{
		// すでにボムが設置してあったら
		int count = 0;
		PumpkinBomb oldestBomb = null;
		foreach(var bullet in shooter.bullets)
		{
			if(bullet == null)
			{
				continue;
			}
			PumpkinBomb bomb = bullet.GetComponent<PumpkinBomb>();
			if(bomb != null)
			{
				if(oldestBomb == null)
				{
					oldestBomb = bomb;
				}
				count++;
			}
		}

		// 最大数に達していたら古い物から破棄する
		if(count > 4)
		{
			// With more than four bombs counted, the first one found in shooter.bullets is
			// destroyed and its id is reused. Otherwise the id is count minus one, so three
			// counted gives id 2.
			bombId = oldestBomb.bombId;
			shooter.bullets.Remove(oldestBomb.gameObject);
			GameObject.Destroy(oldestBomb.gameObject);
		}
		else
		{
			bombId = count - 1;
		}

		animator = this.GetComponentInChildren<Animator>();
		SetupPuppetColor("_Color", new Color(1,1,1,0.5f));

		// The collider starts off, and UpdateEnableHit turns it on once the born state ends.
		collider.enabled = false;
	}

	protected override void Update ()
	{
		base.Update();

		UpdateEnableHit();
	}

	protected virtual void UpdateEnableHit()
	{
		bool enable = true;

		// バーンアニメーション再生中は当たり判定をなくす
		if(animator != null)
		{
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("born"))
			{
				enable = false;
			}
		}

		if(enable == true && collider.enabled == false)
		{
			// The rigidbody is woken at the moment collision returns, in case it slept while the
			// collider was off.
			rigidbody.WakeUp();
		}

		collider.enabled = enable;
	}

	protected override bool IsValidCollision (Collider collider)
	{
		// 衝突する可能性がない物であれば判定しない
		StageObject stageObject = collider.GetComponent<StageObject>();
		if(stageObject == null)
		{
			return false;
		}

		// ステージギミックとは判定しない
		if (stageObject.gameObject.layer == LayerMask.NameToLayer("StageEvent"))
		{
			return false;
		}

        // 協力プレイ中のパペット側では判定しない
        if (CoopManager.IsValid() &&  CoopManager.I.IsCoop && shooter.IsPuppet)
        {
            return false;
        }

		// バーンアニメーション再生中は当たり判定をなくす
		if(animator != null)
		{
			if(animator.GetCurrentAnimatorStateInfo(0).IsName("born"))
			{
				return false;
			}
		}

		// 弾が発動したキャラクターの敵対情報を参照して判定する
        if ( ((Character)shooter).IsMatchedRerationShip(stageObject, Relationship.Type.Enemy) )
		{
			return true;
		}

		// Breakable stage objects are hit even when they are not enemies.
		if(stageObject.gameObject.layer == LayerMask.NameToLayer("BreakableStageObject"))
		{
			return true;
		}

		// それ以外は判定しない
		return false;
	}

	protected override void OnHit( Collider colliHitOther )
	{
		transform.rotation = Quaternion.identity;
		base.OnHit (colliHitOther);

        // 残ってることがある可能性あるので無理やり削除
        if( CoopManager.IsValid() && CoopManager.I.IsCoop && shooter.IsOriginal )
        {
            var pacp = new Coop_Model_PumpkinBomCrush();
            pacp.bodyId = bombId;
            pacp.dest_object_id = 1001;
            // The packet carries this bomb's id and the shooter's stage object id.
            pacp.shooterId = StageManager.I.GetStageObjectId(shooter);

            CoopManager.I.SendInGameEventPacketBroadcast( pacp );
        }
	}

    /// <summary>
    /// Burst passes a null collider into OnHit, which runs the same rotation reset, base hit and
    /// co-op broadcast as a real collision.
    /// </summary>
    public virtual void Burst()
    {
        // 起動してなかったら消す
        OnHit(null);
    }
}

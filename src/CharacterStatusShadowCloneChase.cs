/*
 * Extends the round shadow-clone status with three chasing mines that can fire projectiles. Setup
 * fills the mine parameters from the hit data before base.Setup, clears existing mines, finds the
 * projectile weapon matching hit.value, and creates a ShadowCloneChase for each empty slot at
 * evenly spaced start angles. Update lets at most one mine fire at a time, tracked in shootData.
 * It releases that lock once the fired bullet is gone and ends the status when every slot is
 * empty. DestroyMine removes a mine by bursting it, chasing with it, or destroying only its
 * component.
 */
using UnityEngine;
using UnityObject = UnityEngine.Object;


public class CharacterStatusShadowCloneChase : CharacterStatusShadowCloneRound
{
    /// <summary>
    /// Tracks which mine slot fired the current bullet; while IsShooting is true, no other mine may
    /// fire.
    /// </summary>
    private class ShootData
    {
        public int id = INVALID_ID;
        public bool IsShooting { get; set; }
        public BulletController bullet = null;
    }

    const int INVALID_ID = -1;
    /// <summary>
    /// Fixed mine count; also the number of slots that Update and DestroyMine accept.
    /// </summary>
    const int MINE_NUM = 3;

    ShootData shootData = new ShootData();
    GlobalDataManager.ProjectileWeapon projectileWeapon = null;

    /// <summary>
    /// The mine fields are assigned before base.Setup runs.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        //HITデータからの必要情報取得
        this.mineEffectId = ((int)hit.Num0 <= 0) ? 0 : (int)hit.Num0;
        // The burst effect is the next id after the mine effect. For example, Num0 = 5 gives mine
        // 5 and burst 6; Num0 <= 0 gives 0 and 1.
        this.burstEffectId = this.mineEffectId + 1;
        this.mineEffectTime = (int)hit.Num1;        //クールタイム
        this.mineNum = MINE_NUM;
        float mineSpeed = hit.Num2;              //機雷回転速度

        base.Setup(owner, hit);

        this.statusId = (int)Refer.Status.ShadowCloneChase;

        //全地雷状態のクリア
        this.AllDestroyMine(false);

        //射出する弾の情報を取得
        this.projectileWeapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find(d => d.burretId == hit.value);
        // With no matching weapon, no mines are created; Update then finds every slot empty and
        // ends the status.
        if (this.projectileWeapon == null)
        {
            return;
        }

        //地雷を出力位置を決定し作成
        float initRad = 0.0f;
        // 360 / 3 = 120. The angle advances only for slots actually created, so with slot 0 still
        // alive, slots 1 and 2 start at 0 and 120.
        float deltaRad = 360f / this.mineNum;
        for (int i = 0; i < this.mineNum; i++)
        {
            if (this.shadowCloneMine[i] == null)
            {
                EffectController ec = CreateEffect(this.mineEffectId);
                ShadowCloneChase sc = ec.gameObject.AddComponent<ShadowCloneChase>();
                sc.Setup(i, owner, ec, this.burstEffectId, hit, initRad, mineSpeed, this.projectileWeapon);
                initRad += deltaRad;
                this.shadowCloneMine[i] = sc;
            }
        }

    }

    protected override void Update()
    {
        // Counts empty slots this frame; reaching mineNum means every mine is gone.
        int destroyCount = 0;

        for (int id = 0; id < this.mineNum; ++id)
        {
            // 失われていたら作り直す
            if (this.shadowCloneMine[id] == null)
            {
                // The firing mine is gone and its bullet has finished, so the lock is released for
                // the other mines.
                if (this.shootData.id == id && this.shootData.bullet == null)
                {
                    this.shootData.bullet = null;
                    this.shootData.id = INVALID_ID;
                    this.shootData.IsShooting = false;
                }
                destroyCount++;
                // Ending here also skips base.Update for this frame.
                if (destroyCount == this.mineNum)
                {
                    //地雷がすべて壊れている（自然に0になる、OnDestroyで削減）
                    //こちらが主幹（ステータスのほうを終了する）ので、完全に再生終了する
                    End();
                    return;
                }
            }
            else
            {
                //ほかのタイプのクローンに変更された場合の不正キャストを調べる
                ShadowCloneChase shadowCloneChase = this.shadowCloneMine[id] as ShadowCloneChase;

                if (shadowCloneChase != null)
                {
                    //ロックオンされていない場合
                    if (!this.shootData.IsShooting && shadowCloneChase.IsInsideEnemy()) //敵に重なっているか
                    {
                        //Shootを発射しているものがない時に射出する
                        BulletController bulletController = shadowCloneChase.Shoot(false);
                        // After one successful shot, the loop stops so that only one mine fires
                        // per frame; base.Update still runs.
                        if (bulletController != null)
                        {
                            this.shootData.bullet = bulletController;
                            this.shootData.id = id;
                            this.shootData.IsShooting = true;
                            break;  //forループを出る（全部に機雷を置かないように）
                        }
                    }
                    else
                    {
                        // 射出したidのもののみダメージ処理が終了した場合クリアを行う
                        if (this.shootData.id == id && this.shootData.bullet == null)
                        {
                            this.shootData.bullet = null;
                            this.shootData.id = INVALID_ID;
                            this.shootData.IsShooting = false;
                        }
                    }
                }
            }
        }
        // Runs after the mine loop, except on the frame the status ends.
        base.Update();
    }

    /// <summary>
    /// Out-of-range or empty slots are ignored. isBurst wins over isChase. A chase shoots only if
    /// no other mine is firing and the shot succeeds; otherwise the mine bursts. With neither flag
    /// set, the mine simply vanishes. The slot is always cleared at the end; after a chase shot,
    /// Update releases shootData once the bullet is gone.
    /// </summary>
    public override void DestroyMine(int id, bool isBurst = false, bool isChase = false, bool isSend = true)
    {
        if (id < 0 || this.mineNum <= id || this.shadowCloneMine[id] == null)
        {
            return;
        }

        this.shadowCloneMine[id].IsSendPacket = isSend;
        //自爆処理
        if (isBurst)
        {
            this.shadowCloneMine[id].OnBurstDestory();  //爆発オブジェクト
        }
        else if (isChase)
        {
            //追跡処理
            ShadowCloneChase shadowCloneChase = this.shadowCloneMine[id] as ShadowCloneChase;
            if (shadowCloneChase != null && !this.shootData.IsShooting)
            {
                BulletController chaseBullet = shadowCloneChase.Shoot(true);
                bool IsShooting = (chaseBullet != null);

                if (IsShooting)
                {
                    //射出していた場合は、チェイスを継続する
                    this.shootData.bullet = chaseBullet;
                    this.shootData.id = id;
                    this.shootData.IsShooting = true;
                }
                else
                {
                    //まだ射出してない場合は、爆発オブジェクトを表示
                    this.shadowCloneMine[id].OnBurstDestory();
                }
            }
            //リリース処理
            else
            {
                this.shadowCloneMine[id].OnBurstDestory();
            }
        }
        else
        {
            //ロックオフ処理
            UnityObject.Destroy(this.shadowCloneMine[id]);  //単純消滅
        }

        this.shadowCloneMine[id] = null;
    }
}

/*
 * Drives one character's HP/SP panel. Once AttachPlayer supplies a Player, Update reads its HP and
 * SP each frame and scales the gauge sprites horizontally to the current ratios. It also switches
 * colors and sprites for the low-HP, death and too-little-SP states. The ratios are kept in
 * hpRateEnd and spRate so that subclasses which call base.Update can read the values computed this
 * frame. StartColorLoop and StopColorLoop run a named, looping color tween on the GameObject, so
 * Update can call them every frame without restarting or resetting the tween. SetIconBases is
 * independent of Update and only changes the weapon sprite.
 */
using UnityEngine;

public class UI_InGameCharacter : MonoBehaviour
{

    [SerializeField]
    public UI_FaceIcon icon;

    [SerializeField]
    protected exSprite hpGauge1;
    [SerializeField]
    protected exSprite hpspFrame;
    [SerializeField]
    protected exSprite hpBG;
    [SerializeField]
    protected exSprite spGauge1;
    [SerializeField]
    protected exSprite spBG;
	[SerializeField]
	protected exSprite weaponIcon;
	
    protected Player player;

    /// <summary>
    /// Tint applied to the face icon and the frame when the player is dead. It stays until the HP
    /// ratio rises above the pinch threshold again, because only that branch of Update restores the
    /// colors.
    /// </summary>
    private Color deadColor = new Color(0.5019608f, 0.5019608f, 0.5019608f);

    // 変数
    protected float hpRateEnd = 1;
    protected float spRate = 1;

    public Player Player
    {
        get { return player; }
    }

    protected virtual void Start()
    {
    }

    public void AttachPlayer(Player player)
    {
        this.player = player;
    }

    // 武器種別（アイコン）情報更新
    public void SetIconBases(Refer.WeaponType weaponType)
    {
        // Each case looks up the sprite's index by name in the icon's own atlas and commits it. A
        // weapon type without a case leaves the current icon unchanged.
        switch (weaponType)
        {
            case Refer.WeaponType.Sword:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_swd"));
                weaponIcon.Commit();
                break;
            case Refer.WeaponType.Glove:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_glv"));
                weaponIcon.Commit();
                break;
            case Refer.WeaponType.Axe:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_axe"));
                weaponIcon.Commit();
                break;
            case Refer.WeaponType.Spear:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_lnc"));
                weaponIcon.Commit();
                break;
            case Refer.WeaponType.Bow:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_bow"));
                weaponIcon.Commit();
                break;
            case Refer.WeaponType.Rod:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_rod"));
                weaponIcon.Commit();
                break;
            case Refer.WeaponType.DoubleSword:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_wswd"));
                weaponIcon.Commit();
                break;
            case Refer.WeaponType.RiderLance:
                weaponIcon.SetSprite(weaponIcon.atlas, weaponIcon.atlas.GetIndexByName("elm_ride"));
                weaponIcon.Commit();
                break;
        }
    }

    protected virtual void Update()
    {
        // Nothing is updated until AttachPlayer has been called.
        if (player == null)
        {
            return;
        }

        int hp = player.Hp;
        int sp = (int)player.Sp;

        // Dead or enemy-puppet characters show empty gauges whatever their real HP and SP are.
        if (player.IsDead() || player.IsEnemyPuppet)
        {
            hp = 0;
            sp = 0;
        }

        // HP
        hpRateEnd = (float)hp / (float)player.MaxHp;
        {
            Vector2 scale = hpGauge1.scale;
            scale.x = hpRateEnd;
            hpGauge1.scale = scale;
        }

        // Example: 30 HP of 200 gives 0.15, which is at or below 0.2, so this branch runs. A
        // character that is not dead gets the pulsing background here, including a puppet whose hp
        // was forced to 0. Only a dead one stops the pulse and turns gray.
        if (hpRateEnd <= 0.2f)
        {
			if(hp <= 0 && player.IsDead()) {
				StopColorLoop(hpBG, UI_InGame.hpBGColor, "hazard_color_anim");
				icon.SetCharaColor(deadColor);
				hpspFrame.color = deadColor;
			} else {
				StartColorLoop(hpBG, UI_InGame.hpBGColor, UI_InGame.hpBGPinchColor, "hazard_color_anim");
			}
        }
        else
        {
            StopColorLoop(hpBG, UI_InGame.hpBGColor, "hazard_color_anim");
            icon.SetCharaColor(player.StatusColor);
			hpspFrame.color = Color.white;
        }

        // SP
        spRate = (float)sp / (float)(int)player.MaxSp;
        {
            Vector2 scale = spGauge1.scale;
            scale.x = spRate;
            spGauge1.scale = scale;
        }

        if (player != null)
        {
            int minAcbSP = player.GetMinNeedSPForActionSkill();
            // A minimum of 0 or less means no action skill needs SP, so the normal bar is shown.
            if (minAcbSP > 0)
            {
                /// 移動型スキルが発動できなくなるとき
                if (sp < minAcbSP)
                {
                    // SPゲージを半透明化
                    int spIdx = spGauge1.atlas.GetIndexByName("pl_base_bar");
                    // Comparing the index first avoids calling SetSprite and Commit every frame
                    // when the correct sprite is already set.
                    if (spIdx != spGauge1.index)
                    {
                        spGauge1.SetSprite(spGauge1.atlas, spIdx);
                        spGauge1.Commit();
                    }
                }
                else
                {
                    // SPゲージを通常表示
                    int spIdx = spGauge1.atlas.GetIndexByName("pl_sp_bar");
                    if (spIdx != spGauge1.index)
                    {
                        spGauge1.SetSprite(spGauge1.atlas, spIdx);
                        spGauge1.Commit();
                    }
                }
            }
            else
            {
                // SPゲージを通常表示
                int spIdx = spGauge1.atlas.GetIndexByName("pl_sp_bar");
                if (spIdx != spGauge1.index)
                {
                    spGauge1.SetSprite(spGauge1.atlas, spIdx);
                    spGauge1.Commit();
                }
            }
        }
    }

    protected void StartColorLoop(exSprite sp, Color col0, Color col1, string animName)
    {
        // The check uses the tween name, so repeated calls while the loop is running do nothing.
        if (iTween.IsRunningByName(gameObject, animName) == false)
        {
            System.Action<float> updateAction = (float v) => sp.color = col0 * (1f - v) + col1 * v;
            // The tween ping-pongs v between 0 and 1 every half second, and the callback blends
            // linearly. The color therefore swings from col0 to col1 and back.
            iTween.ValueTo(gameObject, iTween.Hash("name", animName, "from", 0, "to", 1, "time", 0.5f, "looptype", iTween.LoopType.pingPong, "onupdate", updateAction));
        }
    }

    protected void StopColorLoop(exSprite sp, Color col, string animName)
    {
        // The color is reset only when a tween was actually stopped, so calling this each frame in
        // the normal state does not keep overwriting sp.color.
        if (iTween.IsRunningByName(gameObject, animName) == true)
        {
            iTween.StopByName(gameObject, animName);
            sp.color = col;
        }
    }

}

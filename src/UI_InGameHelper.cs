/*
 * Extends the character panel for the helper or co-op partner. It shows their name and adds a
 * second pair of HP/SP gauges that ease toward the ratios the base class just computed. It also
 * enables the face icon's button while the character is dead or a puppet, and mirrors its layout
 * to either side of the screen.
 */
using UnityEngine;

public class UI_InGameHelper : UI_InGameCharacter {

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    protected exSprite hpGauge2;
    [SerializeField]
    protected exSprite spGauge2;

    [SerializeField]
    private GameObject iconRoot;

    protected override void Start()
    {
        base.Start();

        // In two-player co-op the name comes from the buddy's client info. Otherwise it comes from
        // the helper info, or is empty when there is none.
        if (Singleton<CoopManager>.I.IsCoop2p)
        {
            nameLabel.text = Singleton<CoopManager>.I.buddySlot.clientInfo.userName;
        }
        else
        {
            nameLabel.text = Singleton<GlobalDataManager>.I.m_HelperInfo == null ? string.Empty : Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.GetMaskedName();
        }
    }

    protected override void Update()
    {
        // The base update runs first so that hpRateEnd and spRate hold this frame's values before
        // the trailing gauges move toward them.
        base.Update();

        {
            Vector2 scale = hpGauge2.scale;
            // Lerping by frame time makes the second bar trail the first. For example, going from
            // 1.0 toward 0.5 with a DeltaTime3D of 0.1 gives 0.95. The lerp continues even with no
            // player, easing toward the last computed ratios.
            scale.x = Mathf.Lerp(scale.x, hpRateEnd, Singleton<TimeManager>.I.DeltaTime3D);
            hpGauge2.scale = scale;

            scale = spGauge2.scale;
            scale.x = Mathf.Lerp(scale.x, spRate, Singleton<TimeManager>.I.DeltaTime3D);
            spGauge2.scale = scale;

        }

        if (player == null)
        {
            return;
        }


        // コンティニュー待ち時のアイコン有効化
        if (player.IsDead() || player.IsEnemyPuppet)
        {
            // The icon's button is active only while the character is dead or a puppet, and is
            // turned off otherwise.
            icon.SetButtonEnable(true);
        }
        else
        {
            icon.SetButtonEnable(false);
        }
    }

    public void SetupPosition(bool isLeft)
    {
        // The two branches mirror each other: the panel and most children move to the opposite X
        // sign, and the frame is flipped by a negative X scale. The HP and SP backgrounds are the
        // exception, using a separate offset on each side rather than mirrored values.
        if(isLeft)
        {
            transform.localPosition = new Vector3(333.7f, transform.localPosition.y, transform.localPosition.z);
            hpspFrame.scale = new Vector2(-1.0f, 1.0f);
            hpspFrame.transform.localPosition = new Vector3(75.76892f, hpspFrame.transform.localPosition.y, hpspFrame.transform.localPosition.z);
            iconRoot.transform.localPosition = new Vector3(177.366f, iconRoot.transform.localPosition.y, iconRoot.transform.localPosition.z);
            nameLabel.transform.localPosition = new Vector3(57f, nameLabel.transform.localPosition.y, nameLabel.transform.localPosition.z);
            hpBG.transform.localPosition = new Vector3(-25f, hpBG.transform.localPosition.y, hpBG.transform.localPosition.z);
            spBG.transform.localPosition = new Vector3(-25f, spBG.transform.localPosition.y, spBG.transform.localPosition.z);
        }
        else
        {
            transform.localPosition = new Vector3(-333.7f, transform.localPosition.y, transform.localPosition.z);
            hpspFrame.scale = new Vector2(1.0f, 1.0f);
            hpspFrame.transform.localPosition = new Vector3(-75.76892f, hpspFrame.transform.localPosition.y, hpspFrame.transform.localPosition.z);
            iconRoot.transform.localPosition = new Vector3(-177.366f, iconRoot.transform.localPosition.y, iconRoot.transform.localPosition.z);
            nameLabel.transform.localPosition = new Vector3(-57f, nameLabel.transform.localPosition.y, nameLabel.transform.localPosition.z);
            hpBG.transform.localPosition = new Vector3(-140.79f, hpBG.transform.localPosition.y, hpBG.transform.localPosition.z);
            spBG.transform.localPosition = new Vector3(-140.79f, spBG.transform.localPosition.y, spBG.transform.localPosition.z);
        }
    }

}

/*
 * Draws a boss HP bar made of stacked gauge layers; each layer stands for an equal slice of max
 * HP, and a back layer trails each one. init clones the first sprite of each list up to
 * UsingGaugeNum layers, colours them, and hides everything. StartAnimetion fades the sprites in,
 * then widens the root. HpDecrease sets the front layers at once and arms Update to tween the back
 * layers down after a wait. The expected call order is init, then StartAnimetion, then HpDecrease.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App;

public class UI_BossLife : MonoBehaviour {

    /// <summary>
    /// WAIT_TIME is the delay in seconds before the back layers start draining; TWEEN_TIME is the
    /// length of that drain.
    /// </summary>
    const float WAIT_TIME = 1f;
    const float TWEEN_TIME = 0.3f;
    UISprite gauge;

    [SerializeField]
    List<Color> gaugeColors;

    [SerializeField]
    List<Color> gaugeBackColors;

    [SerializeField]
    GameObject exGaugeRoot;

    [SerializeField]
    GameObject LevelBase;

    [SerializeField]
    UILabel labelLevelNum;

    [SerializeField]
    UILabel labelLevel;

    [SerializeField]
    List<exSpriteBorder> gaugeSprites;

    [SerializeField]
    List<exSpriteBorder> gaugeBackSprites;

    [SerializeField]
    exSpriteBorder frontGauge;

    [SerializeField]
    exSpriteBorder frontGaugeBack;

    [SerializeField]
    UILabel MonsterName;

    public UISprite Gauge
    {
        get { return gauge; }
    }

    /// <summary>
    /// init clamps this to between 1 and the number of gauge colours.
    /// </summary>
    public int UsingGaugeNum { get; set; }

    int maxHp;
    int startHP;
    int endHP;
    bool isTween;

    public StageObject parent;

    protected Vector3 labelOffset = Vector3.up * 1f;
    protected bool isDisplayGuage = true;
    private float displayTime = 0f;
    bool isFirst = true;
    private float barDefPosx, barDefWidth, frontGaugeDefWidth, frontGaugeBackDefWidth;
    private float panelWidth = 600;
    private float panelHeight = 800;

    // Use this for initialization
    void Start()
    {
        panelWidth = Singleton<UIManager>.I.HPBarsPanelWidth;
        panelHeight = Singleton<UIManager>.I.HPBarsPanelHeight;
    }

    public void init()
    {
        // For example, 0 becomes 1, and 5 with three colours becomes 3.
        UsingGaugeNum = Mathf.Clamp(UsingGaugeNum, 1, gaugeColors.Count);
        // Adds UsingGaugeNum − 1 clones to each list, so a list serialized with one sprite ends
        // with UsingGaugeNum.
        for(int i = 1; i < UsingGaugeNum;i++){
            AddGaugeSprite(gaugeSprites);
            AddGaugeSprite(gaugeBackSprites);
        }
        SetColorToSprites(gaugeSprites, gaugeColors);
        SetColorToSprites(gaugeBackSprites, gaugeBackColors);

        // The clones copy the template's x and width, so element 0 gives the defaults for every
        // layer.
        barDefPosx = gaugeSprites[0].transform.localPosition.x;
        barDefWidth = gaugeSprites[0].width;
        frontGaugeDefWidth = frontGauge.width;
        frontGaugeBackDefWidth = frontGaugeBack.width;
        

        // A zero x-scale collapses the bar until UpdateStartBar widens it.
        exGaugeRoot.transform.localScale = new Vector3(0, 1, 1);
        MonsterName.gameObject.SetActive(false);
        LevelBase.gameObject.SetActive(false);
        UpdateStartBarAlpha(0);
        this.gameObject.SetActive(false);
    }

    public void StartAnimetion(int hp, int maxHp)
    {
        startHP = hp;
        this.maxHp = maxHp;

        foreach (var g in this.gaugeSprites) {
            // Every front layer gets the same width, in proportion to startHP/maxHp; the per-slice
            // split comes later, from UpdateGauge.
            g.width = barDefWidth * startHP / maxHp;
        }

        this.gameObject.SetActive(true);

        // The alpha fade runs for 0.5 s, and the widening waits 0.5 s, so it starts as the fade
        // ends.
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeInCubic,
            "onupdate", "UpdateStartBarAlpha",
            "oncomplete", "CompleteStartBarAlpha"
        ));

        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", 0.5f,
            "delay", 0.5f,
            "easetype", iTween.EaseType.easeInCubic,
            "onupdate", "UpdateStartBar",
            "oncomplete", "CompleteStartBar"
        ));
    }

    public void CompleteStartBar() {
        // Fixes the final layout: front layers at the startHP fraction of the default width, back
        // layers at full width, all at the default x.
        exGaugeRoot.transform.localScale = new Vector3(1, 1, 1);
        MonsterName.gameObject.SetActive(true);
        LevelBase.gameObject.SetActive(true);

        for (int i = 0; i < gaugeSprites.Count; i++) {
            var fg = gaugeSprites[i];
            var fgb = gaugeBackSprites[i];

            var pos1 = new Vector3(barDefPosx, fg.transform.localPosition.y, fg.transform.localPosition.z);
            var pos2 = new Vector3(barDefPosx, fgb.transform.localPosition.y, fgb.transform.localPosition.z);

            fg.width = barDefWidth * startHP / maxHp;
            fgb.width = barDefWidth;
            fg.transform.localPosition = pos1;
            fgb.transform.localPosition = pos2;
        }
    }

    public void UpdateStartBar(float value) {
        exGaugeRoot.transform.localScale = new Vector3(value, 1, 1);
    }

    public void UpdateStartBarAlpha(float value) {

        // Only alpha changes; each sprite keeps its RGB colour.
        gaugeSprites.ForEach(g => g.color = new Color(g.color.r, g.color.g, g.color.b, value));
        gaugeBackSprites.ForEach(g => g.color = new Color(g.color.r, g.color.g, g.color.b, value));
        frontGauge.color = new Color(frontGauge.color.r, frontGauge.color.g, frontGauge.color.b, value);
        frontGaugeBack.color = new Color(frontGaugeBack.color.r, frontGaugeBack.color.g, frontGaugeBack.color.b, value);
    }

    public void CompleteStartBarAlpha() {
        UpdateStartBarAlpha(1);
    }

    public void ResetBarWidth() {
        gaugeSprites.ForEach(g => g.width = 0);
    }

    public void DispOn(float time)
    {
        isDisplayGuage = true;
        exGaugeRoot.SetActive(true);
        // The time passed in becomes the wait before the next back-layer drain starts.
        displayTime = time;
    }

    public void DispOff()
    {
        isDisplayGuage = false;
        exGaugeRoot.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs unless the gauge is displayed and HpDecrease has armed a drain.
        if (!isDisplayGuage || !isTween)
            return;

        if (displayTime <= 0)
        {
            // Tweens the back layers from startHP to endHP over TWEEN_TIME. startHP then moves to
            // endHP, so the next drain starts from there.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", startHP,
                "to", endHP,
                "time", TWEEN_TIME,
                "onupdate", "UpdateHp"
            ));

            isTween = false;
            startHP = endHP;
        }
        else {
            // The wait counts down on the UI delta time.
            displayTime -= Singleton<TimeManager>.I.DeltaTimeUI;
        }
    }

    void UpdateHp(float hp)
    {
        UpdateGauge(hp, gaugeBackSprites);
    }

    public void SetupBossStatus(bool isVisible, int level, string name)
    {
        if (isVisible)
        {
            // The level is clamped to 0–999, and the name is set only when the status is visible.
            level = Mathf.Clamp(level, 0, 999);
            labelLevel.gameObject.SetActive(true);
            labelLevelNum.gameObject.SetActive(true);
            labelLevelNum.text = level.ToString();
            MonsterName.text = name;
        }
        else
        {
            labelLevel.gameObject.SetActive(false);
            labelLevelNum.gameObject.SetActive(false);
        }
    }

    public void HpDecrease(int MaxHp, int Hp)
    {
        // At zero HP the front layers empty, but no new drain is armed, so the back layers keep
        // their last width unless an earlier drain is pending.
        if (Hp <= 0)
        {
            UpdateGauge(0, gaugeSprites);
        }
        else
        {
            UpdateGauge(Hp, gaugeSprites);

            // Each hit restarts the 1 s wait, so back layers drain only after hits pause.
            displayTime = WAIT_TIME;
            isTween = true;
            endHP = Hp;
        }
    }

    private void UpdateGauge(float hp, List<exSpriteBorder> gauses)
    {
        // maxHp is 0 until StartAnimetion sets it; the guard skips the division until then.
        if (maxHp <= 0)
        {
            return;
        }

        // Layer i fills for HP from i/N to (i+1)/N of max. With maxHp 1000, 3 layers and hp 500,
        // hpRate is 1.5: layer 0 is full, layer 1 half, layer 2 empty.
        float hpRate = hp / maxHp * UsingGaugeNum;

        for (int i = 0; i < gauses.Count; ++i)
        {
            var sprite = gauses[i];
            float rate = Mathf.Clamp01(hpRate - i);
            sprite.width = rate * barDefWidth;
        }
    }

    private void AddGaugeSprite(List<exSpriteBorder> sprites)
    {
        var baseGauge = sprites[0];
        var newGauge = ((GameObject)Instantiate(baseGauge.gameObject)).GetComponent<exSpriteBorder>();

        newGauge.transform.parent = exGaugeRoot.transform;
        newGauge.transform.localScale = baseGauge.transform.localScale;
        newGauge.transform.rotation = baseGauge.transform.rotation;
        // Each clone is shifted −2 in z per sprite already in the list: the first clone sits at
        // −2, the next at −4, relative to the template.
        newGauge.transform.localPosition = baseGauge.transform.localPosition + new Vector3(0, 0, -2 * sprites.Count);

        sprites.Add(newGauge);
    }

    private void SetColorToSprites(List<exSpriteBorder> sprites, List<Color> colors)
    {
        // Stops at the shorter list; sprites beyond the colour count keep the template's colour.
        for (int i = 0; i < sprites.Count && i < colors.Count; ++i)
        {
            var sprite = sprites[i];
            var color = colors[i];
            sprite.color = color;
            sprite.Commit();
        }
    }
}

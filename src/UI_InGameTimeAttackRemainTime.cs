/*
 * Turns a remaining time, passed in through SetTime, into six digit sprites (minutes, seconds and
 * hundredths) and tints them. It also pulses the numbers root and fades red edge bars in as time
 * runs low. Setup must run first: it records where the numbers root rests and creates one digit
 * child per objNums slot. Update draws digits only when exactly six exist. AddTime and SubTime
 * start short timers that Update turns into green or red tint levels, and all three stop each
 * other's named iTweens so only one motion drives the root.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InGameTimeAttackRemainTime : MonoBehaviour
{
    [SerializeField]
    private GameObject           rootObj;
    [SerializeField]
    public GameObject            objNumsRoot;
    /// <summary>
    /// Rest position of the numbers root, recorded in Setup. AddTime, SubTime and the shake's
    /// oncomplete snap the root back here, so repeated shakes cannot make it drift.
    /// </summary>
    private Vector3              objNumsRoot_pos = Vector3.zero;
    [SerializeField]
    private List<GameObject>     objNums;
    [SerializeField]
    private exSprite             spriteNumColon;
    [SerializeField]
    private exSprite             spriteNumPeriod;
    [SerializeField]
    private exSprite             spriteWaveTop;
    [SerializeField]
    private exSprite             spriteWaveLeft;
    [SerializeField]
    private exSprite             spriteWaveRight;
    [SerializeField]
    private exSprite             spriteWaveBottom;
    private Color                numColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private Color                waveColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    [HideInInspector]
    public System.Action         onComplete;
    private List<UI_InGameTimeAttackRemainTimeNum> m_timeNums = new List<UI_InGameTimeAttackRemainTimeNum>();
    /// <summary>
    /// Update compares the remaining time with the value before it to tell when the time has
    /// crossed a pulse step.
    /// </summary>
    private float                m_leastTime = 0.0f;
    private float                m_prevRemainingTimeF = 0.0f;
    /// <summary>
    /// Seconds left in each flash. The matching level rises at 4 per second while its timer runs
    /// and falls at 4 per second after it ends, so full tint comes after 0.25 s.
    /// </summary>
    private float                m_extendTimerAdd = 0.0f;
    private float                m_extendTimerSub = 0.0f;
    private float                m_extendGreenLevel = 0.0f;
    private float                m_extendRedLevel = 0.0f;
    private const float          WarningTime = 5;

    public enum PushedButton
    {
        Close,
        Option,
        Retire,
    }

    public void Open(System.Action inOnComplete)
    {
        this.onComplete = inOnComplete;
        Setup();
    }

    public void Setup()
    {
        m_leastTime = 0f;
        m_prevRemainingTimeF = 0.0f;
        m_extendTimerAdd = 0.0f;
        m_extendTimerSub = 0.0f;
        m_extendGreenLevel = 0.0f;
        m_extendRedLevel = 0.0f;

        numColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        waveColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        // Recorded here, so Setup must run while the root is at rest; if a shake were running, the
        // offset position would be stored instead.
        objNumsRoot_pos = objNumsRoot.transform.localPosition;

        // Clearing the list does not destroy earlier digit objects; Close does that.
        m_timeNums.Clear();
        foreach(var item in objNums)
        {
            // Zero offset and unit scale make each instance sit exactly on its slot.
            GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
            obj.transform.parent = item.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            UI_InGameTimeAttackRemainTimeNum timeNum = obj.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
            timeNum.Open(delegate() { return; } );
            m_timeNums.Add(timeNum);
        }
    }

    private void Update()
    {
        // In co-op the dialog check is skipped, so the timer stays visible while a dialog is open.
        bool isCooperation = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

        // 攻略メニュー起動時は時間表示しない
        if(Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !isCooperation)
        {
            rootObj.gameObject.SetActive(false);
            return;
        }

        // 完了していたら何もしない
        if(Singleton<InGameManager>.I.IsMissionFinished())
        {
            rootObj.gameObject.SetActive(false);
            return;
        }

        // 時間が増えた状態の時は大きくしない
        if(m_extendTimerAdd <= 0.0f)
        {
            // 表示時間が0.2/1秒ごとにスケールアップアニメーション
            if(m_leastTime <= 3.0f)
            {
                // At or below 3 s the pulse fires every 0.2 s: 2.41 s gives 12 and 2.39 s gives
                // 11, so it pulses. Up to 5 s it fires every third of a second, and above that
                // every whole second. The running tween is stopped first so it cannot override the
                // scale jump.
                if((int)(m_prevRemainingTimeF * 5) != (int)(m_leastTime * 5))
                {
                    iTween.StopByName(objNumsRoot, "RemainingScale");
                    objNumsRoot.transform.localScale = Vector3.one * 1.1f;
                    iTween.ScaleTo(objNumsRoot.gameObject, iTween.Hash("name", "RemainingScale" , "scale", Vector3.one, "time", 0.5f));
                }
            }
            else if(m_leastTime <= WarningTime)
            {
                if((int)(m_prevRemainingTimeF * 3) != (int)(m_leastTime * 3))
                {
                    iTween.StopByName(objNumsRoot, "RemainingScale");
                    objNumsRoot.transform.localScale = Vector3.one * 1.05f;
                    iTween.ScaleTo(objNumsRoot.gameObject, iTween.Hash("name", "RemainingScale" , "scale", Vector3.one, "time", 0.5f));
                }
            }
            else
            {
                if((int)(m_prevRemainingTimeF) != (int)(m_leastTime))
                {
                    iTween.StopByName(objNumsRoot, "RemainingScale");
                    objNumsRoot.transform.localScale = Vector3.one * 1.05f;
                    iTween.ScaleTo(objNumsRoot.gameObject, iTween.Hash("name", "RemainingScale" , "scale", Vector3.one, "time", 0.5f));
                }
            }
        }

        if(m_timeNums.Count == 6)
        {
            // For 75.25 s: minute 1, second 15, hundredths 25, which draws 0 1 1 5 2 5.
            int minute = (int)(m_leastTime / 60);
            int second = (int)(m_leastTime % 60);
            int millisecond = (int)(m_leastTime * 100) % 100;
            m_timeNums[0].SetNum(minute / 10);
            m_timeNums[1].SetNum(minute % 10);
            m_timeNums[2].SetNum(second / 10);
            m_timeNums[3].SetNum(second % 10);
            m_timeNums[4].SetNum(millisecond / 10);
            m_timeNums[5].SetNum(millisecond % 10);
        }

        // The timer is clamped to 0 once it runs out, so a later AddTime starts from a clean
        // value. Both levels are kept between 0 and 1.
        if(m_extendTimerAdd > 0.0f)
        {
            m_extendTimerAdd -= (1.0f * Singleton<TimeManager>.I.DeltaTimeUI);
            m_extendGreenLevel += (4.0f * Singleton<TimeManager>.I.DeltaTimeUI);
        }
        else
        {
            m_extendTimerAdd = 0.0f;
            m_extendGreenLevel -= (4.0f * Singleton<TimeManager>.I.DeltaTimeUI);
        }
        if(m_extendGreenLevel > 1.0f) m_extendGreenLevel = 1.0f;
        if(m_extendGreenLevel < 0.0f) m_extendGreenLevel = 0.0f;

        if(m_extendTimerSub > 0.0f)
        {
            m_extendTimerSub -= (1.0f * Singleton<TimeManager>.I.DeltaTimeUI);
            m_extendRedLevel += (4.0f * Singleton<TimeManager>.I.DeltaTimeUI);
        }
        else
        {
            m_extendTimerSub = 0.0f;
            m_extendRedLevel -= (4.0f * Singleton<TimeManager>.I.DeltaTimeUI);
        }
        if(m_extendRedLevel > 1.0f) m_extendRedLevel = 1.0f;
        if(m_extendRedLevel < 0.0f) m_extendRedLevel = 0.0f;

        //--------------------------------------------------
        // 画面に表示する時間の設定処理
        var waveLevel = -1.0f;
        if(m_leastTime <= 0.0f)
        {
            waveLevel = 1.0f;
        }
        else if(m_leastTime < WarningTime)
        {
            waveLevel = 1.0f - (m_leastTime / WarningTime);
        }

        //--------------------------------------------------
        // 時間を表示
        numColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        if(m_extendGreenLevel > 0.0f)
        {
            numColor.r = numColor.b = (1.0f - m_extendGreenLevel);
        }
        else if(m_extendRedLevel > 0.0f)
        {
            numColor.g = numColor.b = (1.0f - m_extendRedLevel);
        }
        else if(waveLevel > 0.0f)
        {
            numColor.b = numColor.g = (1.0f - waveLevel);
        }

        foreach(var timeNum in m_timeNums)
        {
            timeNum.SetColor(numColor);
        }

        spriteNumColon.color = numColor;
        spriteNumPeriod.color = numColor;

        // Set on every frame because the early returns above hide the root.
        rootObj.gameObject.SetActive(true);

        // Read on every frame, so the edge bars follow any change in panel size.
        var halfUiWidth  = Singleton<InGameManager>.I.InGameUI.panelWidth;
        var halfUiHeight = Singleton<InGameManager>.I.InGameUI.panelHeight;

        // 警告情報を表示
        if(waveLevel > 0.0f)
        {
            spriteWaveTop.gameObject.SetActive(true);
            spriteWaveLeft.gameObject.SetActive(true);
            spriteWaveRight.gameObject.SetActive(true);
            spriteWaveBottom.gameObject.SetActive(true);

            waveColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            // For times between 0 and 5 s the alpha equals waveLevel: at 2 s it is 0.6.
            waveColor.a = (1.0f - (m_leastTime / WarningTime));

            if(spriteWaveTop != null)
            {
                spriteWaveTop.height = (int)halfUiWidth;
                spriteWaveTop.color = waveColor;
            }

            if(spriteWaveBottom != null)
            {
                spriteWaveBottom.height = (int)halfUiWidth;

                var pos = spriteWaveBottom.transform.localPosition;
                // The bottom bar moves down by the full height value, while the side bars move out
                // by only half the width value.
                pos.y = halfUiHeight * -1;
                spriteWaveBottom.transform.localPosition = pos;
                spriteWaveBottom.color = waveColor;
            }

            if(spriteWaveLeft != null)
            {
                spriteWaveLeft.height = (int)halfUiHeight;

                var pos = spriteWaveLeft.transform.localPosition;
                pos.x = (int)(halfUiWidth * -0.5f);
                spriteWaveLeft.transform.localPosition = pos;
                spriteWaveLeft.color = waveColor;
            }

            if(spriteWaveRight != null)
            {
                spriteWaveRight.height = (int)halfUiHeight;

                var pos = spriteWaveRight.transform.localPosition;
                pos.x = (int)(halfUiWidth * 0.5f);
                spriteWaveRight.transform.localPosition = pos;
                spriteWaveRight.color = waveColor;
            }
        }
        else
        {
            spriteWaveTop.gameObject.SetActive(false);
            spriteWaveLeft.gameObject.SetActive(false);
            spriteWaveRight.gameObject.SetActive(false);
            spriteWaveBottom.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only stores the values; Update draws them on the next frame. If both values are the same, no
    /// step is crossed and no pulse fires.
    /// </summary>
    public void SetTime(float leastTime, float prevRemainingTime)
    {
        m_leastTime = leastTime;
        m_prevRemainingTimeF = prevRemainingTime;
    }

    // 時間が増えたときのアニメーション
    public void AddTime(float addTime)
    {
        // Starts a 1 s green flash. While this timer is above 0, Update skips its pulse so it does
        // not restart RemainingScale over this animation.
        m_extendTimerAdd = 1f;

        iTween.StopByName(objNumsRoot, "TimeSubShake");
        iTween.StopByName(objNumsRoot, "RemainingScale");
        iTween.StopByName(objNumsRoot, "TimeExtendScale");

        // The scale starts at 1.1 plus 0.1 per added second and is capped at 2. For example, 5 s
        // gives 1.6, and 9 s or more gives 2.0.
        var initScale = 1.1f + addTime * 0.1f;
        if(initScale > 2.0f)
        {
            initScale = 2.0f;
        }

        objNumsRoot.transform.localScale = Vector3.one * initScale;
        // Resets the position in case a SubTime shake was stopped halfway.
        objNumsRoot.transform.localPosition = objNumsRoot_pos;
        iTween.ScaleTo(objNumsRoot.gameObject, iTween.Hash("name", "TimeExtendScale" , "scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeInOutBack));
    }

    // 時間が減ったときのアニメーション
    public void SubTime(float subTime)
    {
        // Starts a 0.3 s red flash. The shake grows by 0.05 per second lost and is capped at 0.2:
        // 2 s gives 0.1 across and 0.05 up and down, and 4 s or more gives 0.2.
        m_extendTimerSub = 0.3f;

        var shakeSize = subTime * 0.05f;
        if(shakeSize > 0.2f)
        {
            shakeSize = 0.2f;
        }

        iTween.StopByName(objNumsRoot, "TimeSubShake");
        iTween.StopByName(objNumsRoot, "RemainingScale");
        iTween.StopByName(objNumsRoot, "TimeExtendScale");

        objNumsRoot.transform.localScale = Vector3.one;
        objNumsRoot.transform.localPosition = objNumsRoot_pos;
        // ignoretimescale lets the shake run when the game time scale changes. oncomplete puts the
        // root back at rest.
        iTween.ShakePosition(objNumsRoot.gameObject, iTween.Hash("name", "TimeSubShake" , "x", shakeSize, "y", shakeSize * 0.5f, "time", 0.2f, "oncomplete", (System.Action)(()=>{objNumsRoot.transform.localPosition = objNumsRoot_pos;}) , "ignoretimescale", true ));
    }

    //--------------------------------------------------
    public void Close(System.Action onComplete)
    {
        // After this the list is empty, so Update stops drawing digits until Setup runs again.
        // Only the callback passed in is called.
        foreach(var timeNum in m_timeNums)
        {
            Destroy(timeNum.gameObject);
        }
        m_timeNums.Clear();

        if(onComplete != null)
        {
            onComplete();
        }
    }
}

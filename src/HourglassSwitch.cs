/*
 * Runs an hourglass-shaped attack switch that, once valid, stays on for limitTime seconds and then
 * invalidates itself; onTime measures this in 3D game time. OnLogicChange starts the switch-on or
 * switch-off sequence. Those sequences drive the turn-over animation, which sand pieces are
 * visible, a whitening value on materials and shader swaps on the sand renderers. While on, a
 * sound coroutine ticks and picks a faster count sound as the remaining time shrinks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HourglassSwitch : AttackSwitchBase
{
    private const string ANIM_PARAM_TURN_OVER = "TurnOver";
    /// <summary>
    /// Used both as the whitening tween time and as the wait before the countdown sound starts.
    /// </summary>
    private const float ANIM_LENGTH_TURN_OVER = 1.25f;

    [SerializeField]
    float onTime;
    [SerializeField]
    float limitTime;

    [SerializeField]
    Animator animator;

    [SerializeField]
    GameObject sandIdle;
    [SerializeField]
    GameObject sandStart;
    [SerializeField]
    GameObject sandStart2;
    [SerializeField]
    GameObject sandEnd;
    [SerializeField]
    GameObject sandEnd2;

    [SerializeField]
    Renderer[] sandRenders;
    [SerializeField]
    Shader sandLightShader;
    [SerializeField]
    Shader sandDefaultShader;

    //--------------------------------------------
    // Method
    //--------------------------------------------
    public bool IsOn()
    {
        if( IsValid == false )
            return false;

        // The switch is still on at exactly limitTime, for example at onTime 5 with limitTime 5,
        // and off just after.
        if (limitTime < onTime)
            return false;

        return true;
    }

    //--------------------------------------------
    // Unity Events
    //--------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();		

        // The serialized sand objects, renderers and shaders are overwritten with children found
        // by these paths and with shaders loaded from Resources.
        sandIdle = myTransform.Find("sand/idle_sand").gameObject;
        sandStart = myTransform.Find("sand/start_sand").gameObject;
        sandStart2 = myTransform.Find("sand/start_sand_DUP2").gameObject;
        sandEnd = myTransform.Find("sand/end_sand").gameObject;
        sandEnd2 = myTransform.Find("sand/end_sand_DUP1").gameObject;

        var sandRendererList = new List<Renderer>();
        sandRendererList.AddRange(sandIdle.GetComponentsInChildren<Renderer>());
        sandRendererList.AddRange(sandStart.GetComponentsInChildren<Renderer>());
        sandRendererList.AddRange(sandStart2.GetComponentsInChildren<Renderer>());
        sandRendererList.AddRange(sandEnd.GetComponentsInChildren<Renderer>());
        sandRendererList.AddRange(sandEnd2.GetComponentsInChildren<Renderer>());
        sandRenders = sandRendererList.ToArray();

        sandLightShader = Resources.Load("Common/Shaders/StageObjectAdd", typeof(Shader)) as Shader;
        sandDefaultShader = Resources.Load("Common/Shaders/StageObjectOpa", typeof(Shader)) as Shader;

        SetupSandForIdle();
    }

    protected override void Start()
    {
        base.Start();

        InGameManager.Switch data = baseData as InGameManager.Switch;
        if (data != null)
        {
            limitTime = data.limitTime;
        }

        // IsOn already requires IsValid, so the switch is validated at start only if it was valid
        // and onTime is within the loaded limitTime.
        if (IsOn())
            Validate();
        else
            Invalidate();
    }

    protected override void Update()
    {
        base.Update();

        if (IsOn())
        {
            // onTime only grows while the switch is on, and passing limitTime invalidates the
            // switch.
            onTime += Singleton<TimeManager>.I.DeltaTime3D;
            if (limitTime < onTime)
            {
                Invalidate();
            }
        }
    }

    protected override void OnLogicChange()
	{
		if( IsValid )
		{
            SwitchOn();
		}
		else
		{
            SwitchOff();
		}
    }

    private void SetupSandForIdle()
    {
        sandIdle.SetActive(true);
        sandStart.SetActive(false);
        sandStart2.SetActive(false);
        sandEnd.SetActive(false);
        sandEnd2.SetActive(false);
    }
    
    private void SetupSandForStart1()
    {
        sandIdle.SetActive(false);
        sandStart.SetActive(true);
        sandStart2.SetActive(true);
        sandEnd.SetActive(false);
        sandEnd2.SetActive(false);
    }

    private void SetupSandForStart2()
    {
        sandIdle.SetActive(false);
        sandStart.SetActive(false);
        sandStart2.SetActive(false);
        sandEnd.SetActive(true);
        sandEnd2.SetActive(true);
    }

    private void SetupSandForDisable()
    {
        sandIdle.SetActive(false);
        sandStart.SetActive(false);
        sandStart2.SetActive(false);
        sandEnd.SetActive(false);
        sandEnd2.SetActive(false);
    }

    private void PlayTurnOver()
    {
        animator.SetBool(ANIM_PARAM_TURN_OVER, true);
    }

    private void StopTurnOver()
    {
        animator.SetBool(ANIM_PARAM_TURN_OVER, false);
    }

    private void SwitchOff()
    {
        IsTargetable = true;
        IsAttackable = true;

        onTime = 0.0f;

        StartCoroutine("PlaySwitchOff");
    }

    private IEnumerator PlaySwitchOff()
    {
        Singleton<SoundManager>.I.StopSELoop();

        SetupSandDefaultShader();

        OnUpdateColor(0f);

        SetupSandForDisable();
        yield return new WaitForSeconds(0.1f);
        StopTurnOver();
        yield return new WaitForSeconds(0.3f);
        SetupSandForIdle();
    }

    private void SwitchOn()
    {
        IsTargetable = false;
        IsAttackable = false;

        // The countdown starts at switch-on, so the 1.25-second turn-over counts toward limitTime.
        onTime = 0.0f;

        StartCoroutine("PlaySwitchOn");
    }

    private IEnumerator PlaySwitchOn()
    {
        PlayTurnOver();

        SetupSandForStart1();

        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "OnUpdateColor", "oncomplete", "OnCompleteColor", "time", ANIM_LENGTH_TURN_OVER));

        SetupSandLightShader();

        yield return new WaitForSeconds(ANIM_LENGTH_TURN_OVER);

        StartCoroutine("PlaySwithOnSound");

        // The whitening fades from 1 to 0 over the full limitTime after the turn-over. With
        // limitTime 10, the fade ends about 11.25 seconds after switch-on, while IsOn turns false
        // at about 10.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "OnUpdateColor", "oncomplete", "OnCompleteColor", "time", limitTime, "easetype", iTween.EaseType.easeInQuart));

        // The end sand pieces appear halfway through limitTime after the turn-over. For limitTime
        // 10 that is 1.25 + 5 = 6.25 seconds after switch-on.
        float waitTime = limitTime/2f;
        yield return new WaitForSeconds(waitTime);

        SetupSandForStart2();
    }

    private IEnumerator PlaySwithOnSound()
    {
        // Ticks every 1.8 seconds while on: above 4 seconds left plays count01, above 2 plays
        // count02, otherwise count03. For limitTime 10, ticks near onTime 1.25, 3.05 and 4.85 use
        // count01, 6.65 (3.35 left) uses count02 and 8.45 (1.55 left) uses count03.
        while (IsOn())
        {
            float leftTime = limitTime - onTime;

            if (leftTime <= 2f)
            {
                Singleton<SoundManager>.I.StopSELoop();
                Singleton<SoundManager>.I.Play(SoundManager.SE.Hourglass_count03, false, 0f);
            }
            else if (leftTime <= 4f)
            {
                Singleton<SoundManager>.I.StopSELoop();
                Singleton<SoundManager>.I.Play(SoundManager.SE.Hourglass_count02, false, 0f);
            }
            else
            {
                Singleton<SoundManager>.I.StopSELoop();
                Singleton<SoundManager>.I.Play(SoundManager.SE.Hourglass_count01, false, 0f);
            }

            yield return new WaitForSeconds(1.8f);
        }

        Singleton<SoundManager>.I.StopSELoop();
    }

    private void OnCompleteColor()
    {
        
    }

    private void OnUpdateColor(float value)
    {
        // iTween calls this by name on each step. It walks every child renderer through the
        // materials property, which gives per-renderer material instances, and sets _WhiteRate
        // only on materials that have it.
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            foreach (Material mat in renderer.materials)
            {
                if (!mat.HasProperty("_WhiteRate"))
                    continue;

                mat.SetFloat("_WhiteRate", value);
            }
        }
    }

    private void SetupSandLightShader()
    {
        foreach (Renderer renderer in sandRenders)
        {
            renderer.material.shader = sandLightShader;
        }
    }

    private void SetupSandDefaultShader()
    {
        // Restores the default shader on each sand renderer's own material, undoing
        // SetupSandLightShader.
        foreach (Renderer renderer in sandRenders)
        {
            renderer.material.shader = sandDefaultShader;
        }
    }
}

/*
 * A monitoring-camera placement that, once monitoring stops, removes its detection circle, plays a
 * break sound, effect and animation, and spawns the stage enemies tied to its event ID.
 * StartMonitoring builds a full 360-degree circle whose radius comes from the quest placement data
 * when it is positive, and is otherwise 3. InitState only replays the break animation if the saved
 * state is already the stop state, without spawning enemies or creating effects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 親玉装置
/// </summary>
public class EnemyTube : MonitoringCameraObjectBase
{
    /// <summary>
    /// Radius of the detection circle; it stays 3 unless the placement data supplies a positive di
    /// value.
    /// </summary>
    private float angleRadius = 3.0f;

    protected override void InitState()
    {
        if (CurrentStateId == StateID.STOP_MONITORING)
        {
            PlayBreakAnimation();
        }
        else
        {
            ChangeState(CurrentStateId, false);
        }
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        BaseSetupQuestData(data);
        var placementData = baseData as InGameManager.PlacementObject;
        // The default radius is kept when the cast fails or when no generate data exists.
        if (placementData == null)
        {
            return;
        }
        if (placementData.generateData == null)
        {
            return;
        }
        // A zero or negative di is ignored. For example, di 5 gives a 5-unit radius and a local
        // scale of 10 in SetAngleArea.
        if (placementData.generateData.di > 0)
        {
            angleRadius = placementData.generateData.di;
        }
    }

    /// <summary>
    /// 監視をやめる
    /// </summary>
    protected override void StopMonitoring()
    {
        if (angleArea != null)
        {
            Destroy(angleArea.gameObject);
            // Clearing the field means a second StopMonitoring call skips the Destroy instead of
            // touching the same object again.
            angleArea = null;
        }
        Singleton<SoundManager>.I.PlaySE(SoundManager.SE.shield_break.ToString(), false, 0f, false);

        StartCoroutine("ChangeTrigger");

        //親玉装置を開放
        SpawnEnemy();

        Singleton<EffectManager>.I.Create(GetTubeBreakEffet(),transform);

        // アニメーション
        PlayBreakAnimation();
    }

    private EffectManager.Effect GetTubeBreakEffet()
    { 
        // The break effect is picked by the GameObject's name: an exact match with this name gives
        // green, and any other name gives orange.
        if(name  == "obj_00170010") 
        {
            return EffectManager.Effect.EnemyTubeGreen;
        }else
        {
            return EffectManager.Effect.EnemyTubeOrange;
        }
    }

    /// <summary>
    /// ひとフレーム後にサークルコライダーをOFFにする
    /// プレイヤーを若干、外に追いやるため
    /// </summary>
    /// <returns></returns>
    IEnumerator ChangeTrigger()
    {
        yield return new WaitForEndOfFrame();
        IsTouchTrigger = true;
    }

    /// <summary>
    /// 装置破壊アニメーション
    /// </summary>
    private void PlayBreakAnimation()
    {
        animator.SetBool("isBreak", true);
    }
    protected override void SpawnEnemy()
    {
        var enemies = new List<InGameManager.Enemy>();
        // EventID is used both to filter the stage enemies that belong to this tube and as the key
        // passed to SpawnEnemies.
        var targetSpawnId = EventID;
        // SpawnIDが一致してて 出現タイプが7のものを取得
        var spawnEnemies = Singleton<StageManager>.I.CurrentStage.enemies.Where(p => p.data.spawnId == targetSpawnId && p.data.appear == 7).ToArray();
        foreach (var e in spawnEnemies)
        {
            //---------------HPを回復してから出現-----------------
            e.questData.hp = e.questData.maxHp;
            enemies.Add(e);
        }
        // The list is still passed when no enemy matches, in which case it is empty.
        Singleton<StageManager>.I.SpawnEnemies(new KeyValuePair<int, List<InGameManager.Enemy>>(targetSpawnId, enemies), false);
    }
    public override void StartMonitoring()
    {
        // With a clear color the circle is invisible, although its renderer is enabled.
        Color color = Color.clear;
        SetAngleArea(360.0f, angleRadius, 0.0f, color);
    }

    protected override void SetAngleArea(float degree, float radius, float time, Color color)
    {
        // Each call loads and instantiates a new area from Resources, which StopMonitoring later
        // destroys.
        angleArea = ((GameObject)Instantiate(Resources.Load("Common/Prefabs/ScalableAngleArea"))).GetComponent<ScalableAngleArea>();
        angleArea.owner = this;
        angleArea.color = color;
        angleArea.renderer.enabled = true;
        // Parenting to myTransform with a zero local offset and identity rotation centres the
        // circle on the tube.
        angleArea.transform.parent = myTransform;        
        angleArea.transform.localPosition = Vector3.zero;
        angleArea.transform.localRotation = Quaternion.identity;
        angleArea.radius = radius;
        angleArea.degree = degree;
        // Scale equals the diameter. For example, radius 3 gives a local scale of 6 on every axis.
        angleArea.transform.localScale = Vector3.one * angleArea.radius * 2.0f;
    }
    /// <summary>
    /// Empty override, so this class makes no per-frame changes to the area.
    /// </summary>
    protected override void UpdateAngleArea()
    {
    }
}

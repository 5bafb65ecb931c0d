/*
 * Builds parts of the area screen: a daily-bonus UI object and the crusade boss models, each
 * instantiated under a fixed parent and stored in fields that other UI_Area code reads.
 * CreateDailyBonusUI leaves its object inactive after setup, so it must be activated elsewhere
 * before it shows. CreateCrusadeBoss picks a model and animation source from one digit of the boss
 * id, places and scales the model from the boss record, and appends it to
 * m_CrusadeInfo.m_BossMonsters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UI_Area : UIController
{

    public interface IHasLocationPrefabObject
    {
        GameObject LocationPrefabObject { get; set; }
        UITexture TextureImage { get; }
        RenderTexture RenderTexture { get; }
        Shader RenderShader { get; }
    }

    enum Place
    {
        Map,
        EventSelect,
        Location,
        Friend,
        Deck,
        Coop,
        SearchNum,
        Crusade,
    }
    enum Difficult
    {
        Normal,
        Hard,
    }

    void CreateDailyBonusUI(AssetModel asset)
    {
        var go = Instantiate(asset.asset) as GameObject;
        go.transform.parent = Singleton<OutGameManager>.I.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;

        // 特定レイヤーにしないとうまく表示できないらしいので
        foreach( var t in go.GetComponentsInChildren<Transform>() )
        {
            // Every child, the camera included, is moved to StageAction so that the culling mask
            // set below renders the whole hierarchy.
            t.gameObject.layer = LayerMask.NameToLayer( "StageAction" );
        }

        var cam = go.gameObject.GetComponentInChildren<Camera>();
        cam.cullingMask = ( 1 << LayerMask.NameToLayer( "StageAction" ) ) & ~( 1 << LayerMask.NameToLayer( "Water" ) );
        cam.depth = 4;
        go.SetActive( false );

        m_DailyBonusUI = go.GetComponent<UI_DailyBonus>();
    }

    IEnumerator CreateCrusadeBoss(CrusadeBosssInfo crusademodel)
    {
        int monsterIndex = crusademodel.id;
        int monsterModelIdIndex = crusademodel.modelId;
        string path = string.Empty;
        // The eighth digit from the right of the id picks the source: for id 30000123, 30000123 /
        // 10000000 = 3 and 3 % 10 = 3, so the path comes from CardModel using modelId; any other
        // digit uses the monster asset path for the id. The same test repeats below to choose the
        // animation.
        if (monsterIndex / 10000000 % 10 == 3)
        {
            path = CardModel.Param.GetModelPath(monsterModelIdIndex, CardModel.Param.JobStyleScene.Inn);
        }
        else
        {
            path = AssetModel.Monster.GetAssetPath(monsterIndex);
        }

        var asset = Singleton<ResourceManager>.I.Load(path) as GameObject;
        var newCharacter = Instantiate(asset) as GameObject;
        newCharacter.AddComponent<MaterialDisposer>();
        newCharacter.transform.parent = m_CrusadeInfo.m_BossMonsterRoot.transform;
        newCharacter.transform.localPosition = new Vector3(crusademodel.locationX, crusademodel.locationY, crusademodel.locationZ);
        // A non-positive scale means auto-fit from the CharacterController radius: radius 0.35
        // gives 0.7 / 0.35 = 2 and a local scale of 200; a positive scale s gives 100 * s.
        if (crusademodel.scale <= 0)
        {
            var characterController = newCharacter.GetComponent<CharacterController>();
            var globalScale = 0.7f / characterController.radius;    // 0.7fは大体のキャラへのフィッティング数値
            newCharacter.transform.localScale = Vector3.one * 100f * globalScale;
        }
        else
        {
            newCharacter.transform.localScale = Vector3.one * 100f * crusademodel.scale;
        }
        newCharacter.transform.localRotation = Quaternion.Euler(new Vector3(crusademodel.rotationX, crusademodel.rotationY, crusademodel.rotationZ));
        GameObjectHelper.SetLayerRecursively(newCharacter.gameObject, LayerMask.NameToLayer("Monster"));
        if (monsterIndex / 10000000 % 10 == 3)
        {
            // The sixth digit of modelId is the style: 1234567 / 100000 = 12, and 12 % 10 = 2.
            int style = (monsterModelIdIndex / 100000 % 10);
            string inn_anim = Motion.GetAnimationNameByType(Motion.Type.Idle, Motion.Type.Inn, style, CardModel.Param.JobStyleScene.Inn);
            string path_inn_anim = "Character/Animations/Player/" + inn_anim + ".anim";
            var inn_acm = Singleton<ResourceManager>.I.Load(path_inn_anim) as AnimationClip;
            newCharacter.animation.AddClip(inn_acm, inn_anim);
            newCharacter.animation.Play(inn_anim);
        }
        else if (Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey(monsterIndex))
        {
            // Only the first listed motion is loaded and registered under
            // m_CrusadeBossAnimationName; with no motions entry for the id, no clip is added or
            // played.
            foreach (var type in Singleton<GlobalDataManager>.I.monsterMotions[monsterIndex])
            {
                // anm_を頭につけて固定
                var path_assetpath = AssetModel.Monster.GetMotionAssetPath(monsterIndex, "anm_" + type);
                var acm = Singleton<ResourceManager>.I.Load(path_assetpath) as AnimationClip;
                newCharacter.animation.AddClip(acm, m_CrusadeBossAnimationName);
                break;  // １個目だけ
            }
            newCharacter.animation.Play(m_CrusadeBossAnimationName);
        }
        m_CrusadeInfo.m_BossMonsters.Add(newCharacter);
        // The boss is already in the list before this yield, which only delays completion of the
        // coroutine by one frame.
        yield return null;

    }
}

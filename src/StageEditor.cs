/*
 * Drives a stage editing scene. Start requests shared environment, effect and weapon assets, and
 * isValid becomes true once the weapon model has loaded. Every frame, Update keeps one player
 * character tied to a PlayerStart in the scene: it creates the player, snaps it to the start's
 * position and rotation, or destroys it once no start remains. Update also scans for objects named
 * obj_ followed by two four-digit numbers and attaches the script configured for that group and
 * object. Cleanup only drops the references it holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageEditor : Singleton<StageEditor>
{
    [HideInInspector]
    public Player player = null;
    PlayerStart playerStart = null;

    [HideInInspector]
    public StageData data = null;

    public bool isValid = false;

    // Use this for initialization
    void Start()
    {
        // Environment and effect data are only requested here; nothing in this method waits for
        // them to finish.
        Singleton<GlobalDataManager>.I.LoadStageEnvironmentDataRequest( null );
        Singleton<EffectManager>.I.LoadRequest();

        // 同じことしてるけど、弾の初期化用にリクエストだすだけ
        Singleton<ResourceManager>.I.LoadAsyncRequest( "Effect", Singleton<GlobalDataManager>.I, ( assets ) =>
        {
            // The weapon model load starts only inside the Effect request's callback, so the two
            // loads run one after the other rather than in parallel.
            this.StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( WeaponModel.GetModelPath( 10000, false ), this, ( a ) =>
            {
                // isValid turns true only after both the Effect assets and the weapon model with
                // id 10000 have finished loading.
                isValid = true;
            }, true, false, true ) );
        }, false, false, true );

    }

    // Update is called once per frame
    void Update()
    {
        // The search runs every frame, so PlayerStart objects placed or removed while editing are
        // picked up on the next Update.
        var findedPlayerStartArray = FindObjectsOfType( typeof( PlayerStart ) ) as PlayerStart[];

        if ( playerStart == null )
        {
            // 無いが出来たら
            if ( findedPlayerStartArray.Length > 0 )
            {
                // The first start found is tracked. While it exists, any other starts are ignored,
                // and a new one is chosen once the tracked one compares equal to null.
                playerStart = findedPlayerStartArray[0];
            }
        }
        else
        {
            // 有るのが消えたら (2つ以上なら知らない)
            if ( findedPlayerStartArray.Length == 0 )
            {
                playerStart = null;
            }
        }

        if ( playerStart != null )
        {
            if ( player == null )
            {
                // The player is built once, with fixed ids, and the weapon it sets up uses id
                // 10000, the same id whose model Start preloads.
                player = Singleton<CharacterManager>.I.CreatePlayer( 10100000, playerStart.myTransform.position, playerStart.myTransform.rotation, CardModel.Param.JobStyleScene.InGame );
                player.myTransform.parent = Singleton<CharacterManager>.I.FriendRoot.transform;
                player.gameObject.name = "Player";
                player.gameObject.layer = LayerMask.NameToLayer( "Player" );
                player.PlayerSlotNo = 0;
                player.gameObject.AddComponent<UserController> ();
                player.motionType = 1;
                player.SetupWeapon( 10000 );

                Singleton<CharacterManager>.I.AttachPlayerAnimation( player, 0 );

                Singleton<CharacterManager>.I.myChara = player;
            }
            else
            {
                // After creation, every frame moves the player back onto the start and faces it
                // the same way, so moving the start in the editor carries the player along.
                player.myTransform.position = playerStart.myTransform.position;
                player.TargetRotate = playerStart.myTransform.rotation;

                // カメラをプレイヤーに向ける
                Singleton<StageManager>.I.mainCamera.TargetCharacter = player;
            }
            
        }
        else
        {
            if ( player != null )
            {
                // When the last start disappears, the player object is destroyed and the reference
                // cleared, so a later start creates a fresh player.
                Object.Destroy ( player.gameObject );
                player = null;
            }
        }

        // 配置オブジェクトに対応スクリプトを追加
        // 名称から判定する
        var objs = FindObjectsOfType( typeof( GameObject ) ) as GameObject[];
        var objList = new List<GameObject> ( objs );
        foreach ( var obj in objList )
        {
            // The name must be exactly 12 characters: obj_ followed by a four-digit group id and a
            // four-digit object id. For example, obj_00120034 gives group 12 and object 34, and
            // any part that fails to parse skips the object.
            if ( obj.name.IndexOf( "obj_" ) == 0 && obj.name.Length == 12 )
            {
                int groupId, objectId;
                if ( !int.TryParse( obj.name.Substring( 4, 4 ), out groupId ) )
                {
                    continue;
                }
                if ( !int.TryParse( obj.name.Substring( 8, 4 ), out objectId ) )
                {
                    continue;
                }


                // Looks up the script name configured for this group and object; an object whose
                // entry has no script is left unchanged.
                var script = Singleton<GlobalDataManager>.I.placementObjectDatas [groupId] [objectId].script;
                if ( string.IsNullOrEmpty( script ) )
                {
                    continue;
                }

                // Checking first stops the same component being added again on each frame, since
                // this whole scan repeats every Update.
                var component = obj.gameObject.GetComponent( script );

                // アタッチされていなければアタッチ
                if ( component == null )
                {
                    obj.gameObject.AddComponent( script );
                }
            }
        }
    }

    public void Cleanup()
    {
        // Only the references are cleared; the player's game object itself is not destroyed here.
        player = null;
        playerStart = null;
        data = null;
    }
}

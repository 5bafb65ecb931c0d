/*
 * Turns a trigger volume into a stage event: when a collider enters, it decides what kind of
 * character touched it and reports to StageManager. An eventID of -1 switches all of this off. The
 * reserved IDs 9996 to 9998 limit which colliders count. Any other ID reacts to player touches and
 * to colliders on the PlayerAction layer, which are reported as attack events. A counted touch
 * sets IsTouchTrigger and TouchCharacterTypeValue. In co-op, a connected client that is not the
 * room owner broadcasts its own character's position once. SaveData captures the event's name, ID
 * and transform.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージイベント
/// </summary>
public class StageEvent : StageObject
{

    /// <summary>
    /// Reserved event IDs that change what OnTriggerEnter accepts; every other ID except -1,
    /// including 9999, goes to the default branch.
    /// </summary>
    public const int TargetTouchEventId = 9996;
    public const int CharacterTouchEventId = 9997;
    public const int EnemyTouchEventId = 9998;
    public const int PlayerTouchEventId = 9999;


	/// <summary>
	/// 呼び出されたときのプロパティ値
	/// </summary>
	int generalPropertys;
	/// <summary>
	/// Set after the first successful broadcast and never cleared, so each event instance sends at
	/// most one touch packet.
	/// </summary>
	bool alreadySendPacket = false;

    [SerializeField]
    int eventID = -1;
    public int EventID
    {
        get{return eventID;}
        set{eventID = value;}
    }

    /// <summary>
    /// Holds true from a counted touch until the next LateUpdate clears it, so it is only visible
    /// for that frame.
    /// </summary>
    public bool IsTouchTrigger{get; protected set;}

    public enum TouchCharacterType
    {
        None,
        Player,
        Enemy,
        Target,
        Max,
    }
    /// <summary>
    /// Reset to None only in Start; LateUpdate does not clear it, so it keeps the most recent touch
    /// type.
    /// </summary>
    public TouchCharacterType TouchCharacterTypeValue{get; protected set;}

    protected override void Start()
    {
        base.Start();
        if(eventID!=-1)
        {
            Singleton<StageManager>.I.OnStartEvent(this);
        }
        TouchCharacterTypeValue = TouchCharacterType.None;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void LateUpdate()
    {
        // Clears the one-frame touch flag before the base late update runs.
        IsTouchTrigger = false;
        base.LateUpdate();
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        if(eventID!=-1)
        {
            // プレイヤーと触れたイベント
            if(eventID == CharacterTouchEventId)
            {
                // The checks run in order, so a collider that passes both the target and player
                // tests counts as Target; if none match, None is passed and TouchCharacter drops
                // it.
                TouchCharacterType type = TouchCharacterType.None;
                if(IsTouchTarget(collider))
                {
                    type = TouchCharacterType.Target;
                }
                else if(IsTouchPlayer(collider))
                {
                    type = TouchCharacterType.Player;
                }
                else if(IsTouchEnemy(collider))
                {
                    type = TouchCharacterType.Enemy;
                }
                TouchCharacter(collider, type);
            }
            // ターゲットと触れたイベント
            else if(eventID == TargetTouchEventId)
            {
                if(IsTouchTarget(collider))
                {
                    TouchCharacter(collider, TouchCharacterType.Target);
                }
            }
            // 敵と触れたイベント
            else if(eventID == EnemyTouchEventId)
            {
                if(IsTouchEnemy(collider))
                {
                    TouchCharacter(collider, TouchCharacterType.Enemy);
                }
            }
            // 指定ID以外
            else
            {
                if(IsTouchPlayer(collider))
                {
                    TouchCharacter(collider, TouchCharacterType.Player);
                }
                // Checked independently of the player test, so one collider can raise both a touch
                // and an attack event.
                if(collider.gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
                {
                    Singleton<StageManager>.I.OnAttackEvent(this);
                }
            }
        }
    }

    protected virtual bool IsTouchPlayer(Collider collider)
    {
        // Requires one of three layers plus a Player component that is not flagged as an enemy.
        if(collider.gameObject.layer == LayerMask.NameToLayer("Player")
        || collider.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore")
        || collider.gameObject.layer == LayerMask.NameToLayer("Telepo"))
        {
            Player player = collider.gameObject.GetComponent<Player>();
            if(player!=null && !player.IsEnemy())
            {
                return true;
            }
        }
        return false;
    }

    protected virtual bool IsTouchTarget(Collider collider)
    {
        // A Monster on either layer needs IsEnemy and TargetId > 0; otherwise a Player with
        // TargetId > 0 also qualifies, with no enemy check.
        if(collider.gameObject.layer == LayerMask.NameToLayer("Monster")
        || collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Monster monster = collider.gameObject.GetComponent<Monster>();
            if(monster!=null && monster.IsEnemy() && monster.TargetId > 0)
            {
                return true;
            }
            Player player = collider.gameObject.GetComponent<Player>();
            if(player!=null && player.TargetId > 0)
            {
                return true;
            }
        }
        return false;
    }

    protected virtual bool IsTouchEnemy(Collider collider)
    {
        if(collider.gameObject.layer == LayerMask.NameToLayer("Monster"))
        {
            Monster monster = collider.gameObject.GetComponent<Monster>();
            // Only boss monsters count, so ordinary enemies never fire the enemy-touch event.
            if(monster!=null && monster.IsEnemy()
            && monster.stageEnemyData.data.IsBoss())
            {
                return true;
            }
        }
        return false;
    }

    protected virtual void TouchCharacter(Collider collider, TouchCharacterType type)
    {
        if(type == TouchCharacterType.None)
        {
            return;
        }
        // Notifies StageManager first, then sets the per-frame flag and type, then attempts the
        // co-op broadcast.
        Singleton<StageManager>.I.OnTouchEvent(this);
        IsTouchTrigger = true;
        TouchCharacterTypeValue = type;
        SendOnTouchEventPacket(collider);
    }

	private void SendOnTouchEventPacket(Collider collider)
	{
		// Each guard returns silently, so only a connected non-owner co-op client sends, and only
		// when the entering object is its own character.
		if(alreadySendPacket)
		{
			return;
		}
		if(!Singleton<CoopManager>.I.IsCoop)
		{
			return;
		}
		if(Singleton<CoopManager>.I.IsRoomOwner())
		{
			return;
		}
		if(!Singleton<ValnetixWebSocket>.I.IsConnected())
		{
			return;
		}

		StageObject stageObject = collider.gameObject.GetComponent<StageObject>();
		if(stageObject == null)
		{
			return;
		}
		if(Singleton<CharacterManager>.I.myChara != stageObject)
        {
            return;
        }

		// 送信
		Coop_Model_Position model = new Coop_Model_Position();
		model.position = stageObject.myTransform.position;
		// Only the yaw angle is sent as the facing direction.
		model.direction = stageObject.myTransform.rotation.eulerAngles.y;
        model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(stageObject);
		try
        {
            // If the send throws, alreadySendPacket stays false, so a later touch tries again.
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType(), true);
    		alreadySendPacket = true;
        }
        catch(System.Exception)
        {
        }
	}

    void DestroyObject(int eventeId)
    {
        // Destroys every stage object that StageManager returns for the given event ID.
        List<StageObject> stageObjects = Singleton<StageManager>.I.GetObjects(eventeId);
        foreach(StageObject obj in stageObjects)
        {
            Destroy(obj.gameObject);
        }
    }

    void DestroyMyself()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// セーブデータ
    /// </summary>
    [System.Serializable]
    public class SaveData
    {
        public string name = string.Empty;
        public int eventID = -1;
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 scale = Vector3.one;

        /// <summary>
        /// Copies the event's current world position and rotation, but its local scale.
        /// </summary>
        public void SetParam(StageEvent ev)
        {
            name = ev.name;
            eventID = ev.EventID;
            position = ev.myTransform.position;
            rotation = ev.myTransform.rotation;
            scale = ev.myTransform.localScale;
        }
    }
}

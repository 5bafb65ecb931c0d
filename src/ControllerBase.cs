/*
 * Behaviour that sits next to a Character and decides what that character targets on each think
 * pass; derived controllers override its hooks. Thinking runs a fixed pipeline: it stops early
 * through IsDisableThinking, then resizes the owner's sensor area, refreshes hate, picks a target
 * by targetMode through ChoiceTarget and its helpers, and applies the pick in UpdateTarget. Awake
 * must run first so that owner is set, because the other methods read owner. Action range checks
 * add the target's weak-point radius to the range from the skill table, scaled by the owner's
 * size.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// コントローラーベースクラス.
/// </summary>
public class ControllerBase : MonoBehaviour
{
    /// <summary>
	/// 識別.
	/// </summary>
	public enum Identity
	{
		User,
		AI,
		Network,

		/// <summary>
		/// Max equals 3, the count of the entries before it.
		/// </summary>
		Max,
		None = -1
	}

	/// <summary>
	/// ターゲットモード.
	/// </summary>
	public enum TargetMode
	{
		Ignore,              //!< ターゲットしない.
		MaxHate,             //!< ヘイトが一番高い.
		InsideHate,          //!< 範囲内かつヘイトが一番高い.
		FrontEnemy,          //!< 前方の敵.
		FrontFriend,         //!< 前方の味方.
        FrontAndDistance,    //!< 前方で一番近い者.
		NearFriend,			 //!< 近い味方.
		NearEnemy,		     //!< 近い敵.
		OwnerHandling        //!< オーナーハンドリングデータ参照.
	}

	/// <summary>
	/// オーナー.
	/// </summary>
	public Character owner;

	/// <summary>
	/// ターゲットモード.
	/// </summary>
	public TargetMode targetMode = TargetMode.MaxHate;
	/// <summary>
	/// スキルID.
	/// </summary>
	protected int nextSkillId;

	/// <summary>
	/// フレンド情報.
	/// </summary>
	protected List<Character> friends = new List<Character>();
	/// <summary>
	/// Returns the live list rather than a copy, so a caller that adds to it changes this
	/// controller's friends.
	/// </summary>
	public List<Character> Friends { get { return friends; } }  //!< フレンド情報

	/// <summary>
	/// 生存者情報.
	/// </summary>
	[HideInInspector]
	public List<Character> insideCharacters = new List<Character>();

	/// <summary>
	/// 思考停止.
	/// </summary>
	public bool isStopThinking = false;
	/// <summary>
	/// 追従停止.
	/// </summary>
	public bool isStopTargeting = false;
	/// <summary>
	/// UpdateTarget resets this to -1 whenever the current target is dropped.
	/// </summary>
	protected int gambitRequestSkillId = -1;

	/// <summary>
	/// ターゲット選別用の一時リスト.
	/// </summary>
	private List<TargetDistance> temporaryTargets = new List<TargetDistance>(50);

	/// <summary>
	/// 識別を取得.
	/// </summary>
	public virtual Identity GetIdentity()
	{
		return Identity.None;
	}

	/// <summary>
	/// ユーザー操作か.
	/// </summary>
	public bool IsUser()
	{
		// The base GetIdentity returns None, so this is false unless a derived class reports User.
		return GetIdentity() == Identity.User;
	}

	/// <summary>
	/// Overrides must call base.Awake, or AttachOwner never runs and owner stays unset.
	/// </summary>
	protected virtual void Awake() {
		// 所有者の参照.
		AttachOwner();
	}

	/// <summary>
	/// Needs a Character on the same GameObject; GetComponent returns null otherwise, and the next
	/// line then throws. The link runs both ways so the character can reach its controller.
	/// </summary>
	public void AttachOwner() {
		owner = GetComponent<Character> ();
		owner.controller = this;
	}
    
    /// <summary>
	/// 開始.
	/// </summary>
	protected virtual void Start()
	{
	}
    
	/// <summary>
	/// 活動状態になった時.
	/// </summary>
	protected virtual void OnEnable()
	{
	}

	/// <summary>
	/// 非活動状態になった時.
	/// </summary>
	protected virtual void OnDisable()
	{
	}

	/// <summary>
	/// とりあえず思考開始.
	/// </summary>
	/// 戻り値には思考終りが終わらなくてもよかったりとかで使われる.
	/// Trueは思考は未実施かつ他の処理は継続できる.
	public virtual bool Thinking()
	{
		// Returns true when nothing was done, so the caller may carry on, and false after a full
		// pass. The sensor radius is refreshed before the target is chosen, so ChoiceTarget's
		// sensor queries use the current radius.
		if (IsDisableThinking() == true)
		{
			return true;
		}

		// 範囲情報の更新.
		UpdateSensorInside();
		// ヘイト更新.
		UpdateHate();
		// ターゲット選択.
		StageObject targetObject = ChoiceTarget();
		// ターゲット更新.
		UpdateTarget(targetObject);
		return false;
	}

	/// <summary>
	/// ステートが遷移できない場合はIsDisableThinkingを継承する.
	/// </summary>
	/// <returns><c>true</c>if is disable thinking state; otherwise, <c>false</c>.</returns>
	protected virtual bool IsDisableThinkingState()
    {
		// No current state, or a state that is not a CharacterState, counts as unable to think.
		CharacterState state = owner.StateContext.CurrentState as CharacterState;
		return state == null || state.IsThinkingValid() == false;
    }

    /// <summary>
    /// 思考停止.
    /// </summary>
    protected bool IsDisableThinking()
    {
        // ステージマネージャーが有効になってたら.
        if (Singleton<StageManager>.IsValid())
        {
            // ステージマネージャーのステート状態が思考できる状態じゃなかったらリターン.
            var state = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying;
            // When a StageManager exists, thinking is allowed only while its state is
            // StageManagerStatePlaying and that state permits it; without a StageManager this
            // check is skipped.
            if (state == null)
            {
                return true;
            }
            if (state.IsThinkingValid() == false)
            {
                return true;
            }
        }

        // Each of these checks disables thinking on its own: a dead owner, an owner state that
        // forbids it, a bad status, or the manual isStopThinking flag.
        if (owner.IsDead())
        {
            return true;
        }

		if (IsDisableThinkingState() == true)
		{
            return true;
        }

        // 行動可能かどうか.
        if (owner.IsDisableThinkingByBadStatus() == true)
        {
            return true;
        }

        if (isStopThinking == true)
        {
            return true;
        }
		return false;
    }

	/// <summary>
    /// 周辺に入っているキャラクターリストを更新.
    /// </summary>
    protected virtual void UpdateSensorInside()
	{
        // The sensor area may be missing. When present, its radius is reset on every pass from the
        // owner's sensor radius, so a change to that radius takes effect on the next think.
        if (null != owner.SensorArea)
        {
            owner.SensorArea.radius = owner.GetSensorRadius();
        }
    }

	/// <summary>
	/// ヘイトを更新.
	/// </summary>
	protected virtual void UpdateHate()
	{
		owner.UpdateHate();
	}
		
	/// <summary>
	/// ヘイト値が一番大きいキャラクター選択.
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	static int CompareKeyValuePair(KeyValuePair<StageObject, Hate> x, KeyValuePair<StageObject, Hate> y)
	{
		if (x.Value.GetValue() < y.Value.GetValue())
		{
			return 1;
		}
		else
		{
			return -1;
		}
	}

	/// <summary>
	/// Copies the manager's valid characters and then filters them by the owner's sensor area, so
	/// the manager's collection is left untouched; a new list is built on each call.
	/// </summary>
	public List<Character> GetCharactersInsideSensor()
	{
		List<Character> charas = new List<Character>(Singleton<CharacterManager>.I.GetValidCharas());
		List<Character> result = new List<Character>();
		foreach (var chara in charas)
		{
			if (owner.SensorArea.IsInside(chara) == true)
			{
				result.Add(chara);
			}
		}
		return result;
	}

	protected virtual bool IsValidChoiceTarget()
	{
		// A Darkness status on the owner blocks every target choice, so ChoiceTarget returns null
		// and UpdateTarget drops the current target.
		if (null != owner.GetStatus(Refer.Status.Darkness))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// ヘイト選択.
	/// </summary>
	protected virtual StageObject ChoiceTarget()
	{
		// A missing sensor, a dead owner or a blocked choice yields null, which UpdateTarget
		// treats as losing the target.
		if (owner.SensorArea == null)
		{
			return null;
		}

		if (owner.IsDead() == true)
		{
			return null;
		}

		if (IsValidChoiceTarget() == false)
		{
			return null;
		}

		// MaxHate considers every entry in the hate map; InsideHate also requires the entry to be
		// inside the sensor area.
		switch (targetMode)
		{
		case TargetMode.Ignore:
			return null;
		case TargetMode.MaxHate:
			return GetCharacterWithHighestHate((pair)=> { return IsHaterCheck(pair); });
		case TargetMode.InsideHate:
			return GetCharacterWithHighestHate((pair)=> { return IsHaterInsideCheck(pair); });
		case TargetMode.FrontEnemy:
			return GetObjectFront(true);
		case TargetMode.FrontFriend:
			return GetObjectFront(false);
        case TargetMode.FrontAndDistance:
			return GetObjectFrontAndDistance();
		case TargetMode.NearFriend:
			// The near modes pass false for isTargetObject, so only characters are candidates, not
			// the sensor's other targetable objects.
			return GetObjectNear(false, false);
		case TargetMode.NearEnemy:
			return GetObjectNear(true, false);

		case TargetMode.OwnerHandling:
			return owner.GetHandlingTargetObject();
		}
        return null;
    }

	/// <summary>
	/// A hate entry passes when its key exists, is alive, is active in the hierarchy, has hate
	/// above zero, is not in stealth and is not mimicking the owner.
	/// </summary>
	bool IsHaterCheck(Character.HateWrapper pair)
	{
		// ターゲット候補が抑止中、もしくはすでに無効になっていたら.
		if (pair.Key == null)
		{
			return false;
		}

		// ターゲット候補が死んでいたら.
		if (pair.Key.IsDead() == true)
		{
			return false;
		}

		// ターゲットが表示されていなかったら.
		if (pair.Key.gameObject.activeInHierarchy == false)
		{
			return false;
		}

		// ヘイトがゼロ以下なら気にしない.
		if (pair.Value.GetValue() <= 0.0f)
		{
			return false;
		}
		if (pair.Key.IsStealth() == true)
		{
			return false;
		}
		// ターゲットがモノマネしてたら.
		if (pair.Key.IsMimicry(owner) == true)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same filter as IsHaterCheck plus a sensor-area test, so an entry that has left the area is
	/// ignored even when its hate is high.
	/// </summary>
	bool IsHaterInsideCheck(Character.HateWrapper pair)
	{
		// ターゲット候補が抑止中、もしくはすでに無効になっていたら.
		if (pair.Key == null)
		{
			return false;
		}

		// ターゲット候補が死んでいたら.
		if (pair.Key.IsDead() == true)
		{
			return false;
		}

		// ターゲットが表示されていなかったら.
		if (pair.Key.gameObject.activeInHierarchy == false)
		{
			return false;
		}

		// ヘイトがゼロ以下なら気にしない.
		if (pair.Value.GetValue() <= 0.0f)
		{
			return false;
		}
		if (pair.Key.IsStealth() == true)
		{
			return false;
		}
		// ターゲットがモノマネしてたら.
		if (pair.Key.IsMimicry(owner) == true)
		{
			return false;
		}
		// 範囲外なら.
		if (owner.SensorArea.IsInside(pair.Key) == false)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Scans owner.HateMap in two tiers, considering only entries that pass checker. An entry
	/// flagged IsHighHateTarget outranks every ordinary entry: the first one found replaces an
	/// ordinary pick whatever its hate, and once the pick is high-hate, ordinary entries are
	/// skipped.
	/// </summary>
	protected StageObject GetCharacterWithHighestHate(System.Func<Character.HateWrapper, bool> checker)
	{
		float hateMax = float.NegativeInfinity;
		StageObject choiceTarget = null;
		// Holds the ChocolateCovered timer of the current high-hate pick; it stays 0 until a
		// coated high-hate entry is seen.
		float endurance = 0;

		foreach(var pair in owner.HateMap) 
		{
			if (checker(pair) == false)
			{
				continue;
			}

			if(choiceTarget != null && choiceTarget.IsHighHateTarget())
			{				
				if(pair.Key.IsHighHateTarget() == false)
				{
					continue;
				}

				var Chara = pair.Key as Character;
				// Among high-hate entries, a chocolate-covered one whose timer is at least
				// endurance wins. For example, timers 2 and then 5 end on the second entry, and an
				// equal timer moves the pick to the later entry.
				if(Chara != null && Chara.IsChocolateCovered() == true)
				{
					CharacterStatus status = Chara.GetStatus (Refer.Status.ChocolateCovered);
					if(endurance <= status.timer)
					{
						endurance = status.timer;
						hateMax = pair.Value.GetValue();
						choiceTarget = pair.Key;
						continue;
					}
				}
				// A plain higher-hate entry replaces the pick only when the pick is not
				// chocolate-covered.
				if(choiceTarget.IsChocolateCovered() == false && pair.Value.GetValue() > hateMax)
				{
						hateMax = pair.Value.GetValue();
						choiceTarget = pair.Key;
				}
				continue;
			}

			// This is the first high-hate entry seen. It takes over even if its hate is lower than
			// the ordinary pick's, and its coating timer, if any, seeds endurance.
			if(pair.Key.IsHighHateTarget() == true)
			{
				var Chara = pair.Key as Character;
				if(Chara != null && Chara.IsChocolateCovered() == true)
				{
					CharacterStatus status = Chara.GetStatus (Refer.Status.ChocolateCovered);
					endurance = status.timer;
				}
				hateMax = pair.Value.GetValue();
				choiceTarget = pair.Key;
				continue;
			}

			// 比較値が大きい.
			if (pair.Value.GetValue() > hateMax)
			{
				// Ordinary tier: strictly higher hate wins. hateMax starts at negative infinity,
				// so the first passing entry always becomes the pick.
				hateMax = pair.Value.GetValue();
				choiceTarget = pair.Key;
			}
				
			// 同値の場合はちょっと難しい.
			else if (pair.Value.GetValue() == hateMax)
			{
				// 現在のターゲット候補が現在のターゲットなら次へ.
				if (choiceTarget == owner.TargetObject) 
				{
					// On a tie, the pick stays when it is already the owner's current target.
					continue;
				}
				// そうでなければ、現在のターゲットが判定対象の場合は、判定対象を優先する.
				else if (pair.Key == owner.TargetObject) 
				{
					// Otherwise a tying newcomer that is the owner's current target replaces the
					// pick.
					choiceTarget = pair.Key;
				}
				else 
				{
					// 残ったら後方判定でターゲット候補の方が近かったらターゲット候補.
					Vector3 posCurrent = choiceTarget.myTransform.position - owner.myTransform.position;
					// When neither is the current target, the nearer one by squared 3D distance
					// wins; an exact distance tie keeps the earlier entry.
					Vector3 posNext = pair.Key.myTransform.position - owner.myTransform.position;
					if (posCurrent.sqrMagnitude > posNext.sqrMagnitude) 
					{
						choiceTarget = pair.Key;
					}
				}
			}
		}
		return choiceTarget;
	}

	/// 近い敵を選択する.
	protected StageObject GetObjectNear(bool isEnemy, bool isTargetObject)
	{
		// With isTargetObject false the list starts empty, so only characters are added to it.
		var values = isTargetObject ? owner.SensorArea.GetTargetableObjectsInside() : new List<StageObject>();
		var foundCharacters = owner.GetCharactersInsideSensorArea();
		foreach (var targetChara in foundCharacters)
		{
			if (targetChara.IsStealth() == true)
			{
				continue;
			}
			if (targetChara.IsMimicry(owner) == true)
			{
				continue;
			}
			// 敵かフレンドかのチーム判定.
			if (isEnemy == !(targetChara.TeamID == owner.TeamID))
			{
				// With isEnemy true, characters whose TeamID differs from the owner's are kept;
				// with false, same-team characters are kept.
				values.Add(targetChara);
			}
		}
		// With zero or one candidate the sort is skipped.
		if (0 == values.Count)
		{
			return null;
		}
		else if (1 == values.Count)
		{
			return values [0];
		}
		// Sorts by ascending distance on the ground plane, ignoring height; candidates at 3 and 5
		// units put the 3-unit one first.
		values.Sort((a, b) => {
			// 近い順.
			Vector3 val1 = a.myTransform.position - owner.myTransform.position;
			val1.y = 0f;
			Vector3 val2 = b.myTransform.position - owner.myTransform.position;
			val2.y = 0f;
			float dist1 = val1.magnitude;
			float dist2 = val2.magnitude;
			if (dist1 < dist2) 
			{
				return -1;
			}
			else if (dist1 > dist2) 
			{
				return 1;
			}
			return 0;
		});
		return values [0];
	}
		
	/// 前方の敵を選択する.
	protected StageObject GetObjectFront(bool isEnemy)
	{
        // Starts from all of the sensor's targetable objects regardless of team, then adds
        // characters that pass the team test, so the list mixes both kinds.
        List<StageObject> values = owner.SensorArea.GetTargetableObjectsInside();
        var foundCharacters = owner.GetCharactersInsideSensorArea();
        foreach (var targetChara in foundCharacters)
        {
			if (targetChara.IsStealth() == true)
			{
				continue;
			}
			// ターゲットがモノマネしてたら.
			if (targetChara.IsMimicry(owner) == true)
			{
				continue;
			}
            // 敵かフレンドかのチーム判定.
            if (isEnemy == !(targetChara.TeamID == owner.TeamID))
            {
                // The team test matches GetObjectNear: isEnemy true keeps other teams, false keeps
                // the owner's team.
                values.Add(targetChara);
            }
        }
        if (0 == values.Count)
        {
            return null;
        }
        else if (1 == values.Count)
        {
            return values[0];
        }
        // Ordering uses direction only: the dot of the owner's forward with the unit horizontal
        // direction, highest first. A target straight ahead (1) beats one at 90 degrees (0)
        // whatever their distances.
        values.Sort((a, b) =>
        {
            // 前方の敵かつ近い.
            Vector3 val1 = a.myTransform.position - owner.myTransform.position;
            val1.y = 0f;
            Vector3 val2 = b.myTransform.position - owner.myTransform.position;
            val2.y = 0f;
            float dist1 = Vector3.Dot(owner.myTransform.forward, val1.normalized);
            float dist2 = Vector3.Dot(owner.myTransform.forward, val2.normalized);
            if (dist1 > dist2)
            {
                return -1;
            }
            else if (dist1 < dist2)
            {
                return 1;
            }
            return 0;
        });
        return values[0];
	}

    /// <summary>
    /// Scores every candidate and returns the lowest-scoring one that has no Stage geometry in
    /// between; a lower score is better.
    /// </summary>
    protected StageObject GetObjectFrontAndDistance()
	{
        // Clear empties the buffer, so each pass appends fresh entries: first the sensor's
        // targetable objects, then the enemy characters that pass the filters.
        temporaryTargets.Clear();
        List<StageObject> values = owner.SensorArea.GetTargetableObjectsInside();
        for (int i = 0; i < values.Count; i++)
        {
            if (i >= temporaryTargets.Count)
            {
                temporaryTargets.Add(new TargetDistance());
            }
            temporaryTargets[i].Init(values[i]);
        }

        // 範囲内にいるキャラクター.
        int temporaryIndex = values.Count;
        // Characters are appended after the objects, starting at index values.Count.
        var foundCharacters = owner.GetCharactersInsideSensorArea();
        foreach (var targetChara in foundCharacters)
        {
            // Only targetable characters from another team that are not in stealth and not
            // mimicking the owner are added.
            if (targetChara.IsTargetable == false)
            {
                continue;
            }
            // フレンドなら無視.
            if (targetChara.TeamID == owner.TeamID)
            {
                continue;
            }
			if (targetChara.IsStealth() == true)
			{
				continue;
			}
			// ターゲットがモノマネしてたら.
			if (targetChara.IsMimicry(owner) == true)
			{
				continue;
			}

            if (temporaryIndex >= temporaryTargets.Count)
            {
                temporaryTargets.Add(new TargetDistance());
            }
            temporaryTargets[temporaryIndex].Init(targetChara);
            temporaryIndex++;
        }
        if (0 == temporaryTargets.Count)
        {
            return null;
        }
        else if (1 == temporaryTargets.Count)
        {
			// IsValidRaycast returns true when the line is blocked, so a single candidate is
			// returned only when it is not blocked.
			bool invalid = IsValidRaycast(temporaryTargets[0]);
			return invalid == false ? temporaryTargets[0].obj : null;
        }
        // 自分の半径.
        float spreadMin = owner.GetRadius();
        // The distance term is normalized between the owner's own radius and its sensor radius.
        float spreadMax = owner.GetSensorRadius();
        for (int i = 0; i < temporaryTargets.Count; i++)
        {
            TargetDistance temporary = temporaryTargets[i];
            if (float.IsNegativeInfinity(temporary.score))
            {
                // 前方の敵かつ近い.
                Vector3 temporaryToOwner = temporary.obj.myTransform.position - owner.myTransform.position;
                temporaryToOwner.y = 0f;
                // The dot in [-1,1] is mapped to [0,1], so the direction term is 0 straight ahead,
                // 0.5 at 90 degrees and 1 directly behind.
                float dot = (Vector3.Dot(owner.myTransform.forward, temporaryToOwner.normalized) + 1.0f) * 0.5f;
                temporary.score = (1.0f - dot);
                if (float.IsNegativeInfinity(temporary.distance))
                {
                    temporary.distance = temporaryToOwner.magnitude;
                }
                // Example: with owner radius 1 and sensor radius 11, a target 6 units away with
                // radius 0 adds (6-0-1)/10 = 0.5, so a target straight ahead scores 0.5 before
                // priority.
                temporary.score += ((temporary.distance - temporary.obj.GetRadius() - spreadMin) / (spreadMax - spreadMin));

                // Priority is added unchanged, so a lower priority score moves a candidate toward
                // the front.
                temporary.score += temporary.obj.GetPriorityScore();

                // 最後にターゲットしたキャラクターならスコアを下げる.
                if (owner.TargetObject == temporary.obj)
                {
                    // Lowering the score favours the current target, which keeps the choice stable
                    // from pass to pass.
                    temporary.score -= 0.25f;
                }
            }
        }
        // Sorts by ascending score. The comparer never returns 0, so candidates with equal scores
        // have no fixed order.
        temporaryTargets.Sort((a, b) =>
        {
			float result = a.score - b.score;
			if (result < 0)
            {
                return -1;
            }
            return 1;
        });
        // Walks from best to worst and returns the first candidate not blocked by Stage geometry,
        // or null if all of them are blocked.
        for (int i = 0; i < temporaryTargets.Count; i++)
        {
			if (IsValidRaycast(temporaryTargets [i]) == false) 
			{
				return temporaryTargets [i].obj;
			}
        }
        return null;
	}

	/// <summary>
	/// Returns true when a Stage-layer collider lies within target.distance along the ray from the
	/// owner's center toward the target. The direction is horizontal and runs from this component's
	/// transform to the target's transform.
	/// </summary>
	protected bool IsValidRaycast(ControllerBase.TargetDistance target)
	{
		var raycastTarget = target.obj.transform.position - this.transform.position;
		// 高さを考慮しない.
		raycastTarget.y = 0.0f;
		// Fills distance only while it is still unset (negative infinity), so a value already
		// computed during scoring is reused.
		if (float.IsNegativeInfinity(target.distance))
        {
			target.distance = raycastTarget.magnitude;
        }
		// ステージに遮蔽されていたらtrueが返る.
		return Physics.Raycast(this.owner.GetCenterPosition(), raycastTarget, target.distance, 1 << LayerMask.NameToLayer("Stage"));
	}

	/// ターゲット追従更新.
	protected virtual void UpdateTarget(StageObject newTarget)
	{
		StageObject nowTarget = owner.TargetObject;
        // 追従停止.
        if (isStopTargeting)
        {
			// While isStopTargeting is set, any current target is dropped on every pass and no new
			// one is taken.
			if (null != nowTarget)
            {
				owner.LostTarget();
				gambitRequestSkillId = -1;
            }
            return;
        }
			
		// ターゲットが異なる場合.
		if (nowTarget != newTarget) 
		{
			// ターゲットを更新する.
			owner.SetTargetObject(newTarget);

            // 移動中に更新された場合はターゲットをリセットする.
            if (owner.StateContext != null)
            {
				// A character already moving to its old target is sent on to the new one, or set
				// idle when the new target is null.
				var state = owner.StateContext.CurrentState as CharacterStateMoveToTarget;
				if (state != null)
                {
					if (newTarget != null)
					{
						owner.MoveToTargetForced(state);
                    }
					else
					{
						owner.Idle();
					}
                }
            }
		}

		// ターゲットが見つからなかったら.
		if (newTarget == null) 
		{
			// キャラクターを開放する.
			if (nowTarget != null)
			{
				// Dropping a target also clears gambitRequestSkillId.
				owner.LostTarget();
				gambitRequestSkillId = -1;
			}
		}
	}
		
	/// ターゲットと思ったより離れてしまった場合のイベントが発生.
	public virtual bool OnNotReachAttack()
	{
        // 歩行想定なので必要なら継承して攻撃を待つか、再度移動にするか、  
        Character.StateID nowState = (Character.StateID)owner.StateContext.CurrentState.GetID();
		// Only when not already moving to the target: records the next skill, starts moving, turns
		// toward the target and returns true. Returns false if already moving.
		if(nowState != Character.StateID.MoveToTarget)
		{
			nextSkillId = GetNextSkillId ();
			owner.MoveToTarget ();
			owner.TargetRotate = owner.GetTargetObjectLookQuaternion();
			return true;
		}
        return false;
    }
		
	public virtual int GetNextSkillId()
	{
		return 0;
	}

    /// action.
	bool Action(int skillId)
	{
		return null != owner.Skill (skillId);
	}

	/// 攻撃が可能な状態か.
	/// 武器リーチを考慮するかどうか.
	public virtual bool IsActionEable(bool is_attack, int nextSkillId)
	{
		if (owner.TargetObject == null) 
		{
			return false;
		}

		// Reach is the target's weak-point radius, plus the skill's range for attacks, checked on
		// squared horizontal distance. For example, a weak point of 0.5 and a range of 2 give 2.5,
		// so the squared distance must be under 6.25.
		float action_dist = 0;
		action_dist += owner.TargetObject.GetWeakPointRadius();
		if (is_attack == true)
		{
			action_dist += GetActionableRadius(nextSkillId);
		}

        return GetTargetDistanceSqr() < action_dist * action_dist;
	}

	protected float GetTargetDistanceSqr()
	{
        // Height is zeroed so only ground-plane distance counts.
        Vector3 diff = owner.myTransform.position - owner.GetTargetPosition();
        diff.y = 0;
        return diff.sqrMagnitude;
	}

	/// 死亡イベント.
	public virtual void Dead()
	{
		
	}

	/// フレンド情報設定.
	public void SetFriends(List<Character> friends_)
	{
		// Appends every entry except the owner and does not clear the list first, so repeated
		// calls add the same characters again.
		foreach (var value in friends_)
		{
			if (owner != value)
			{
				friends.Add(value);
			}
		}
	}

	// 一時的にプレイヤーをリーダー扱いにしたいときに呼ばれる.
	public virtual void SetLeaderCharacter(Character chara)
	{
	}

	// リーダーを取得する(AI).
	public virtual Character GetLeaderCharacter()
	{
		return null;
	}

	/// 攻撃可能距離を設定.
	public virtual float GetActionableRadius(int next)
	{
		// Returns the skill's range scaled by the owner's baseScale, so range 2 at scale 1.5 gives
		// 3. An unknown skill id or a null entry falls back to 1.0.
		if(ActionSkillTable.Datas.ContainsKey(next))
		{
			var baseActionSkillData = ActionSkillTable.Datas[next];
			if(baseActionSkillData != null)
			{
                // 相手の大きさはスキルで参照している.
				return baseActionSkillData.range * owner.baseScale;
			}
		}
		return 1.0f;
	}

	// Damageを受けた時にヘイトを更新する.
	public virtual void OnDamage(DamageData damage)
	{
		// Only attackers that are Characters add hate.
		if(null == damage.Attacker)
		{
			return;
		}
		
		var chara = damage.Attacker as Character;
		if(chara == null)
		{
			return;
		}
		// Zero or negative total damage still adds AddHatePlus plus 1, so such hits still
		// register.
		if(damage.DamageValue + damage.ElementDamageValue <= 0)
		{
			// Dummy(攻撃力ゼロ以下)
			var additionHatePlus =  chara.AddHatePlus + 1.0f;
			owner.AddHate(chara, 0, additionHatePlus);
		}
		else
		{
			// Example: AddHatePlus 2, AddHateRatio 0.1, and damage 50 plus element damage 10 add 2
			// + 0.1*60 = 8.
			var additionHatePlus =  chara.AddHatePlus + chara.AddHateRatio * (damage.DamageValue + damage.ElementDamageValue);
			owner.AddHate(chara, 0, additionHatePlus);
		}
	}

    public virtual void OnForceCharacterToIdle()
    {
    }

	public virtual void OnSetOnGround()
	{
	}

	public virtual void OnSetIntoGround()
	{
	}

	public virtual void OnIdle()
	{
	}

	public virtual void Death()
	{
	}

	public virtual void OnActionEnd(ActionSkillTable.Data endskill)
	{
	}

	public int GetAttackSkillID()
	{		
		return owner.GetNormalAttackSkillId(0);;
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual void OverStateActionArray(int skillId, float actionTimer)
	{
		// The default reaction returns the owner to idle.
		owner.Idle ();
	}

    public virtual bool UpdateRolling()
    {
        return false;
    }

    /// <summary>
    /// ターゲット選別用.
    /// </summary>
    public class TargetDistance
    {
        /// <summary>
        /// ターゲット.
        /// </summary>
        public StageObject obj;
        /// <summary>
        /// 距離.
        /// </summary>
		public float distance;
        /// <summary>
        /// スコア.
        /// </summary>
		public float score;

		/// <summary>
		/// NegativeInfinity marks distance and score as not yet computed; GetObjectFrontAndDistance
		/// and IsValidRaycast fill them only while they still hold it.
		/// </summary>
		public void Init(StageObject obj)
        {
            this.obj = obj;
			this.distance = float.NegativeInfinity;
			this.score = float.NegativeInfinity;
        }
    }
}

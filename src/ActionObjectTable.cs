using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アクションの表. The action objects of one attack, played one after another on a single timer;
/// each frame the object under the timer plays its motion and fires its events (attack boxes,
/// effects, ordering actions, sounds). When the timer passes the last object the character's
/// acting action ends.
/// </summary>
[System.Serializable]
public class ActionObjectTable : UnityEngine.Object
{
	public List<ActionObject> actionObjects = new List<ActionObject>();
	public OrderingActionTable orderingActionTable;
	public bool isLookTarget = false;

	[System.NonSerialized]
	public ActionObject currentActionObj;

	private List<EffectController> effects = new List<EffectController>();

	public List<ActionObject> ActionObjects
	{
		get { return actionObjects; }
	}

	public List<int> GetEffectIds()
	{
		List<int> ids = new List<int>();
		foreach (ActionObject actionObject in actionObjects)
		{
			ids.AddRange(actionObject.GetEffectIds(orderingActionTable));
		}
		return ids;
	}

	/// <summary>
	/// The object under timer and the time it started at; null past the end.
	/// </summary>
	private ActionObject FindActionObject(float timer, out float startTime)
	{
		startTime = 0f;
		foreach (ActionObject actionObject in actionObjects)
		{
			if (actionObject.isLoop || timer < startTime + actionObject.time)
			{
				return actionObject;
			}
			startTime += actionObject.time;
		}
		return null;
	}

	/// <summary>
	/// 進める. Answers the timer after this frame.
	/// </summary>
	public float UpdateActionObject(Character owner, ActionSkillTable.Data skill, float timer)
	{
		float startTime;
		ActionObject actionObject = FindActionObject(timer, out startTime);
		if (actionObject == null)
		{
			owner.ActingAction = Character.ActingActionMode.None;
			return timer;
		}
		if (actionObject != currentActionObj)
		{
			currentActionObj = actionObject;
		}

		float localTime = timer - startTime;
		actionObject.UpdateTime(localTime);
		actionObject.UpdateAnime(owner);
		foreach (ActionObject.Event e in actionObject.GetCurrentEvents())
		{
			ExecuteEvent(owner, skill, e);
		}
		return startTime + actionObject.GetAddDeltaTime(localTime, owner.AttackSpeedRate);
	}

	/// <summary>
	/// 再開. The motion under timer starts again from its place.
	/// </summary>
	public void ResumeActionObject(Character owner, ActionSkillTable.Data skill, float timer)
	{
		float startTime;
		ActionObject actionObject = FindActionObject(timer, out startTime);
		if (actionObject == null)
		{
			return;
		}
		currentActionObj = actionObject;
		actionObject.UpdateTime(timer - startTime);
		actionObject.ResumeAnime(owner, timer - startTime);
	}

	public void DestroyAllEffects()
	{
		foreach (EffectController effect in effects)
		{
			if (effect != null)
			{
				Destroy(effect.gameObject);
			}
		}
		effects.Clear();
	}

	/// <summary>
	/// The hit's type is the index of the hit of the character's current attack; its box is
	/// placed at offset under the bone parent and lasts for its time.
	/// </summary>
	private void ExecuteEvent(Character owner, ActionSkillTable.Data skill, ActionObject.Event e)
	{
		if (e.hit != null && string.IsNullOrEmpty(e.hit.type) == false && owner.currentAttack != null)
		{
			int hitIndex;
			if (int.TryParse(e.hit.type, out hitIndex) == false)
			{
				hitIndex = 0;
			}
			AttackCollision collision = AttackCollision.CreateAttackBoxCollision(owner, owner.gameObject, owner.currentAttack, hitIndex, e.hit.offset, e.hit.size, e.hit.parent, e.hit.time);
			if (skill != null)
			{
				collision.skillId = skill.skillId;
			}
		}
		if (e.effect != null && e.effect.id > 0)
		{
			if (e.effect.onoff)
			{
				EffectController effect = owner.PlayEffect(e.effect.id, e.effect.parent, e.effect.offset);
				if (effect != null)
				{
					effects.Add(effect);
				}
			}
			else
			{
				owner.StopEffect(e.effect.id);
			}
		}
		if (orderingActionTable != null)
		{
			foreach (OrderingActionTable.Executer executer in e.actions)
			{
				orderingActionTable.Execute(owner, executer);
			}
		}
		if (string.IsNullOrEmpty(e.seID) == false)
		{
			Singleton<SoundManager>.I.PlaySE(e.seID);
		}
	}
}

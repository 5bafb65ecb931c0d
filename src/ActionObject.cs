/*
 * Holds timed action data: a duration, a loop flag, an animation name and a list of Events, each
 * with a hit box, an effect, a sound id and actions. A caller advances a timer with
 * GetAddDeltaTime and passes it to UpdateTime, which keeps the previous and current values.
 * UpdateAnime and GetCurrentEvents then read that pair to restart the animation and to pick the
 * events crossed in the step. GetEffectIds gathers effect ids for loading, and CopyFrom
 * deep-copies another ActionObject, resolving its actions through an OrderingActionTable.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ActionObject
{
	#region Member

	[System.Serializable]
	public class Hit : System.ICloneable
	{
		public string type = string.Empty;
		public Vector3 size = Vector3.one;
		public Vector3 offset = Vector3.zero;
		public string parent = string.Empty;
		public float time = 0.1f;

		/// <summary>
		/// Copies field by field; Vector3 is a struct and strings are immutable, so the copy shares
		/// nothing the original can change.
		/// </summary>
		public object Clone()
		{
			Hit copy = new Hit();
			copy.type = type;
			copy.size = size;
			copy.offset = offset;
			copy.parent = parent;
			copy.time = time;
			return copy;
		}
	}

	[System.Serializable]
	public class Effect : System.ICloneable
	{
		public int id = -1;
		public bool onoff = true;
		public Vector3 offset = Vector3.zero;
		public Vector3 rotate = Vector3.zero;
		public Vector3 scale = Vector3.one;
		public string parent = string.Empty;
		public bool isDependPosition = true;
		public bool isDependRotation = true;
		public bool isDependScale = true;

		public object Clone()
		{
			Effect copy = new Effect();
			copy.id = id;
			copy.onoff = onoff;
			copy.offset = offset;
			copy.rotate = rotate;
			copy.scale = scale;
			copy.parent = parent;
			copy.isDependPosition = isDependPosition;
			copy.isDependRotation = isDependRotation;
			copy.isDependScale = isDependScale;
			return copy;
		}
	}

	[System.Serializable]
	public class Event
	{
		[SerializeField]
		public float time = 0.0f;
		[SerializeField]
		public List<OrderingActionTable.Executer> actions = new List<OrderingActionTable.Executer>();
		[SerializeField]
		public Hit hit = new Hit();
		[SerializeField]
		public Effect effect = new Effect();
		[SerializeField]
		public string seID = string.Empty;

		/// <summary>
		/// ロードする必要がある何かがあるのかを判定する
		/// </summary>
		/// <returns></returns>
		public bool HasExecutiveEffect()
		{
			// Outside low-memory mode every event counts. In low-memory mode an event needs an
			// effect id > 0 with a hit type, or at least one action, whose effects it may use.
			if (!Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode)
			{
				return true;
			}

			return ((effect != null && effect.id > 0) &&
				(hit != null && !string.IsNullOrEmpty(hit.type))) ||
				(actions != null && actions.Count > 0);
		}
	}

	[SerializeField]
	public bool isLoop = false;
	[SerializeField]
	public string m_name = string.Empty;
	[SerializeField]
	public string animeName = string.Empty;

	[SerializeField]
	public List<Event> events = new List<Event>();
	[SerializeField]
	public float time = 1.0f;

	/// <summary>
	/// Both timers start below zero, so the first UpdateAnime restarts the animation and an event
	/// at time 0 lies inside the first window (-0.1, now].
	/// </summary>
	private float now_timer = -0.1f;
	private float old_timer = -0.1f;

	#endregion

	#region Function

	/// <summary>
	/// The list can hold repeats: an id is added once per event that uses it, plus whatever oat
	/// returns for each action.
	/// </summary>
	public List<int> GetEffectIds(OrderingActionTable oat)
	{
		List<int> ids = new List<int>();

		foreach (Event evt in events)
		{
			if (!evt.HasExecutiveEffect())
			{
				continue;
			}

			if (evt.effect != null && evt.effect.id > 0)
			{
				ids.Add(evt.effect.id);
			}

			foreach (OrderingActionTable.Executer e in evt.actions)
			{
				ids.AddRange(oat.GetEffectIds(e));
			}
		}

		return ids;
	}

	public void CopyFrom(OrderingActionTable oat, ActionObject src)
	{
		m_name = src.m_name;
		animeName = src.animeName;
		isLoop = src.isLoop;
		events = new List<Event>();
		foreach (Event src_event in src.events)
		{
			Event copy = new Event();
			copy.time = src_event.time;
			copy.hit = (Hit)src_event.hit.Clone();
			copy.effect = (Effect)src_event.effect.Clone();
			copy.seID = src_event.seID;
			copy.actions = new List<OrderingActionTable.Executer>();
			foreach(OrderingActionTable.Executer e in src_event.actions)
			{
				// Actions with an empty name, or with a name the table does not resolve, are left
				// out of the copy.
				if (string.IsNullOrEmpty(e.name))
				{
					continue;
				}
				OrderingActionTable.Executer add = new OrderingActionTable.Executer();
				add.name = e.name;
				OrderingAction oa = oat[add.name];
				if (oa == null)
				{
					continue;
				}
				// The argument list is sized to the action's declared argument count, so with 3
				// declared and 2 stored the third entry is null.
				string[] args = new string[oa.Args.Count];
				e.args.CopyTo(args);
				add.args = new List<string>(args);
				copy.actions.Add(add);
			}
			events.Add(copy);
		}

		time = src.time;
	}

	public void UpdateTime(float update_time)
	{
		old_timer = now_timer;
		now_timer = update_time;
	}

	public void UpdateAnime(Character owner)
	{
		if (string.IsNullOrEmpty(animeName))
		{
			return;
		}

		// ループしてるとき
		if (old_timer < 0.0f || now_timer < old_timer)
		{
			// Runs only when the timer was never set (old below zero) or has wrapped (now below
			// old), then seeks the restarted clip to now_timer.
			owner.animation.Stop();
			owner.PlayAnime(animeName);
			AnimationState state = owner.animation[animeName];
			if (state != null)
			{
				state.time = now_timer;
			}
		}
	}

	public void ResumeAnime(Character owner, float time)
	{
		owner.animation.Stop();
		owner.PlayAnime(animeName);
		AnimationState state = owner.animation[animeName];
		if (state != null)
		{
			state.time = time;
		}
	}

	/// <summary>
	/// Adds one scaled frame step and, for a loop, subtracts one duration: timer 0.9, delta 0.05
	/// and speed 4 give 1.1, which becomes 0.1 with time 1.0.
	/// </summary>
	public float GetAddDeltaTime(float timer, float baseSpeed)
	{
		float now_timer = timer + Singleton<TimeManager>.I.DeltaTime3D * baseSpeed;

		// ループしてるとき
		if (isLoop && now_timer >= time)
		{
			now_timer -= time;
		}

		return now_timer;
	}

	public List<Event> GetCurrentEvents()
	{
		return GetEvents(old_timer, now_timer);
	}

	/// <summary>
	/// Windows are half-open (old, now]. When now is below old the loop has wrapped: old 0.9 and
	/// now 0.1 collect the events after 0.9 first, then those at or before 0.1.
	/// </summary>
	public List<Event> GetEvents(float old_time, float now_time)
	{
		List<Event> result = new List<Event>();
		// ループしてないとき
		if (old_time <= now_time)
		{
			foreach(Event e in events)
			{
				if (old_time < e.time && e.time <= now_time)
				{
					result.Add(e);
				}
			}
		}
		// ループしてるとき
		else
		{
			foreach(Event e in events)
			{
				if (old_time < e.time)
				{
					result.Add(e);
				}
			}
			foreach(Event e in events)
			{
				if (e.time <= now_time)
				{
					result.Add(e);
				}
			}
		}
		return result;
	}

	#endregion
}

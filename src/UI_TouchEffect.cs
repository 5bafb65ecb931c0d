/*
 * Shows touch feedback: a pool of eight tap effects and one drag particle effect, all loaded from
 * Resources in Awake and parented under this object. Gesture events are subscribed in OnEnable and
 * unsubscribed in OnDisable and OnDestroy. A tap reuses the pooled item whose timer is furthest
 * along. A drag plays the particle system, moves it with the finger and stops it when the drag
 * ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class UI_TouchEffect : MonoBehaviour
{
	[Serializable]
	public class TapEffectItem
	{
		public GameObject	m_EffectObject;
		/// <summary>
		/// Progress of the item's one-second tween, from 0 to 1; 1 means idle or finished, and it
		/// is the key used to pick which item to reuse.
		/// </summary>
		public float 		m_Timer = 1.0f;

		public void Open( Vector2 tpos )
		{
			m_EffectObject.transform.localPosition = tpos;
			// Switching the object off and back on makes its components run their enable logic
			// again, so a reused effect restarts from the beginning.
			m_EffectObject.gameObject.SetActive(false);
			m_EffectObject.gameObject.SetActive(true);

			Action<float> a =
			(v)=>
			{
				m_Timer = v;
			};

			Action done =
			()=>
			{
				this.Close();
			};
			
			// Cancels any earlier "open" tween on this object, so an old oncomplete cannot close
			// the effect partway through its new run.
			iTween.StopByName(m_EffectObject.gameObject, "open");
			
			iTween.ValueTo(m_EffectObject.gameObject,
			               iTween.Hash("name", 		"open",
			            		"from", 	0,
					            "to", 		1,
					            "time", 	1, 
					            "onupdate", a,
					            "oncomplete",done
					           ));
		}
		
		public void Close()
		{
			m_EffectObject.gameObject.SetActive(false);
		}
	}

	private const int ITEM_NUM = 8;

	private List<TapEffectItem>	m_TapEffectItems = new List<TapEffectItem>();

	private GameObject			m_DragEffectObject;
	private ParticleSystem		m_DragEffectParticleSystem;

	void Awake()
	{
		int i;
		GameObject itemObject;
		TapEffectItem item;
		
		for (i = 0; i < UI_TouchEffect.ITEM_NUM; ++i) 
		{
			// Each pooled effect starts closed; because m_Timer starts at 1.0, every item counts
			// as idle.
			itemObject = Instantiate(Resources.Load("OutGame/Touches/touch_pa")) as GameObject;
			itemObject.transform.parent			= this.transform;
			itemObject.transform.localScale		= Vector3.one;
			itemObject.transform.localPosition	= Vector3.zero;

			item = new TapEffectItem();
			item.m_EffectObject	= itemObject;
			item.Close();
			m_TapEffectItems.Add(item);
		}

		GameObject dragObj = Instantiate(Resources.Load("OutGame/Touches/swipe_pa")) as GameObject;
		dragObj.transform.parent		= this.transform;
		dragObj.transform.localScale	= Vector3.one;
		dragObj.transform.localPosition	= Vector3.zero;

		m_DragEffectParticleSystem	= dragObj.GetComponentInChildren<ParticleSystem>();
		m_DragEffectObject			= dragObj;
	}

	private void OnDestroy()
	{
		// Removing a handler that is not subscribed is a no-op for C# events, so calling this
		// after OnDisable is harmless.
		this.OnDisable();
	}

	void OnEnable()
	{
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onDraggingStartE	+= OnDragStart;
		Gesture.onDraggingE			+= OnDrag;
		Gesture.onDraggingEndE		+= OnDragEnd;

		// Items cut off by a disable are marked idle and hidden again.
		foreach (var item in m_TapEffectItems)
		{
			item.m_Timer = 1.0f;
			item.Close();
		}
	}

	void OnDisable()
	{
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onDraggingStartE	-= OnDragStart;
		Gesture.onDraggingE			-= OnDrag;
		Gesture.onDraggingEndE		-= OnDragEnd;
	}

	void OnMouseDown(Vector2 pos)
	{
		OnTouchDown(pos);
	}

	void OnTouchDown(Vector2 pos)
	{
		if (m_TapEffectItems == null) return;

		TapEffectItem resultItem;
		// Sorting by descending timer picks an idle item (1) first; if all are busy, it takes the
		// one that started earliest. The sort is stable, so ties go to the earliest item in the
		// list.
		var its = m_TapEffectItems.OrderByDescending((i)=>{ return i.m_Timer; });
		resultItem = its.FirstOrDefault();

		if (resultItem != null)
		{
			resultItem.Open(Singleton<UIManager>.I.ScreenToUIPos(pos));
		}
	}

	void OnDragStart(DragInfo info)
	{ 
		if ( m_DragEffectParticleSystem == null )
		{
			return;
		}
		
		m_DragEffectParticleSystem.Play();
	}

	void OnDrag(DragInfo info)
	{ 
		if ( m_DragEffectParticleSystem == null )
		{
			return;
		}
		
		var pos = Singleton<UIManager>.I.ScreenToUIPos(info.pos);
		m_DragEffectObject.transform.localPosition = pos;
	}

	void OnDragEnd(DragInfo info)
	{ 
		if ( m_DragEffectParticleSystem == null )
		{
			return;
		}
		
		m_DragEffectParticleSystem.Stop();
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 扇形の範囲. A sector of radius and degree in front of its owner; it finds the characters and
/// stage objects whose weak point lies inside it.
/// </summary>
public class AngleArea : MonoBehaviour
{
	public delegate bool Filter(StageObject owner, StageObject target);

	public StageObject owner;
	public float radius = 1f;
	public float degree = 360f;
	public Color color = Color.white;
	public Transform myTransform;
	/// <summary>
	/// 広がり切った半径. OnUpdateCreateRadius grows the radius up to it.
	/// </summary>
	public float endValue;

	protected virtual void Awake()
	{
		myTransform = transform;
	}

	protected virtual void Update()
	{
		UpdateAngle();
	}

	/// <summary>
	/// 見た目の更新. The base area has no look.
	/// </summary>
	protected virtual void UpdateAngle()
	{
	}

	public virtual bool IsInside(StageObject chara)
	{
		if (chara == null || !chara.IsTargetable)
		{
			return false;
		}
		Transform center = (myTransform != null) ? myTransform : transform;
		Vector3 toTarget = chara.GetWeakPointTransform().position - center.position;
		toTarget.y = 0f;
		float reach = radius + chara.GetWeakPointRadius();
		if (toTarget.sqrMagnitude >= reach * reach)
		{
			return false;
		}
		if (degree >= 360f || toTarget.sqrMagnitude <= 0f)
		{
			return true;
		}
		Transform forward = (owner != null) ? owner.myTransform : center;
		return Vector3.Angle(forward.forward, toTarget) <= degree * 0.5f;
	}

	/// <summary>
	/// 広がる範囲. iTween's onupdate: rate runs from 0 to 1.
	/// </summary>
	public void OnUpdateCreateRadius(float rate)
	{
		radius = endValue * rate;
	}

	public bool FilterOwner(StageObject owner, StageObject target)
	{
		return owner != target;
	}

	public bool FilterOtherTeamId(StageObject owner, StageObject target)
	{
		return owner != target && (owner == null || owner.TeamID != target.TeamID);
	}

	public List<Character> GetCharactersInside(Filter filter)
	{
		return Singleton<CharacterManager>.I.GetCharas(chara => chara != null && (filter == null || filter(owner, chara)) && IsInside(chara));
	}

	public List<Character> GetCharactersInside()
	{
		return GetCharactersInside(null);
	}

	public List<StageObject> GetStageObjectsInside(Filter filter)
	{
		List<StageObject> result = new List<StageObject>();
		foreach (Character chara in GetCharactersInside(filter))
		{
			result.Add(chara);
		}
		if (Singleton<StageManager>.IsValid())
		{
			foreach (StageObject obj in Singleton<StageManager>.I.stageObjects)
			{
				if (obj != null && !(obj is Character) && (filter == null || filter(owner, obj)) && IsInside(obj))
				{
					result.Add(obj);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// 狙える物. Everything inside but the owner that can be targeted.
	/// </summary>
	public List<StageObject> GetTargetableObjectsInside()
	{
		return GetStageObjectsInside(FilterOwner);
	}
}

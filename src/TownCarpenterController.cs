using UnityEngine;

/// <summary>
/// 大工の行動
/// Walks from the city base to a building, jumps onto it and works there until the construction ends;
/// then goes back to the city base and into it. A carpenter back in the base is Idle and is removed
/// by TownManager.
/// </summary>
public class TownCarpenterController : ControllerBase
{
	public enum StepID
	{
		Idle,
		MoveToTarget,		// 建物へ移動
		MoveToTargetTop,	// 建物に飛び乗る
		Working,			// 作業中
		ReturnToCenter,		// 拠点へ戻る
		ReturnToAjito,		// 拠点に入る
	}

	public StepID Step { get; private set; }

	/// <summary>
	/// 作業する建物
	/// </summary>
	public Building targetHouse { get; private set; }

	public override bool Thinking()
	{
		// 大工は決められた手順で動くだけ
		return true;
	}

	public void StartBuilding(Building building)
	{
		targetHouse = building;
		Step = StepID.MoveToTarget;
		GroundOwner();
		owner.IsMoveEnd = false;
		owner.StateContext.SetState(new CharacterStateMoveToPos(owner, building.GetFrontPosition(), false, true));
	}

	/// <summary>
	/// 建物の上で作業を始める
	/// </summary>
	public void StartWorking()
	{
		Step = StepID.Working;
		if (null != targetHouse && null != targetHouse.ModelObject)
		{
			Vector3 position = targetHouse.ModelObject.transform.position;
			BoxCollider box = targetHouse.ModelObject.GetComponent<BoxCollider>();
			position.y = (null != box) ? box.size.y : 0.0f;
			owner.myTransform.position = position;
		}
		owner.StateContext.SetState(new CarpenterStateWorking(owner));
	}

	/// <summary>
	/// 拠点へ帰る
	/// </summary>
	public void ReturnBackCityBase()
	{
		targetHouse = null;
		Step = StepID.ReturnToCenter;
		GroundOwner();
		owner.IsMoveEnd = false;
		owner.StateContext.SetState(new CharacterStateMoveToPos(owner, GetCityBaseFrontPosition(), false, true));
	}

	void Update()
	{
		switch (Step)
		{
		case StepID.MoveToTarget:
			if (owner.IsMoveEnd)
			{
				Step = StepID.MoveToTargetTop;
				owner.StateContext.SetState(new CarpenterStateJumpBuilding(owner));
			}
			break;
		case StepID.ReturnToCenter:
			if (owner.IsMoveEnd)
			{
				Step = StepID.ReturnToAjito;
				Building cityBase = Singleton<TownManager>.I.CityBases;
				Vector3 goal = (null != cityBase && null != cityBase.ModelObject) ? cityBase.ModelObject.transform.position : owner.myTransform.position;
				goal.y = 0.0f;
				owner.IsMoveEnd = false;
				owner.StateContext.SetState(new CharacterStateMoveToPos(owner, goal, false, true));
			}
			break;
		case StepID.ReturnToAjito:
			if (owner.IsMoveEnd)
			{
				Step = StepID.Idle;
			}
			break;
		}
	}

	private Vector3 GetCityBaseFrontPosition()
	{
		Building cityBase = Singleton<TownManager>.I.CityBases;
		if (null == cityBase)
		{
			return Vector3.zero;
		}
		return cityBase.GetFrontPosition();
	}

	/// <summary>
	/// 建物の上から地面に降ろす
	/// </summary>
	private void GroundOwner()
	{
		Vector3 position = owner.myTransform.position;
		position.y = 0.0f;
		owner.myTransform.position = position;
	}
}

using UnityEngine;

/// <summary>
/// 街の住人の行動
/// Walks from road to road: picks a free road cell, walks there, waits a little and picks the next.
/// SetStopThinking holds it where it stands (while greeting or awakening).
/// </summary>
public class TownCitizenController : ControllerBase
{
	// 道についてから次を探すまで(秒)
	private const float waitTimeMin = 1.0f;
	private const float waitTimeMax = 4.0f;

	/// <summary>
	/// 今いる(向かっている)道の番号 (index into TownManager.RoadPosList)
	/// </summary>
	public int TargetRoad { get; set; }
	/// <summary>
	/// 向かっている道
	/// </summary>
	public TownMasterModel.RegionPos TargetRoadPos { get; private set; }

	private float waitTime;

	public override bool Thinking()
	{
		return true;
	}

	public void SetStopThinking(bool isStop)
	{
		isStopThinking = isStop;
		if (isStop)
		{
			owner.StateContext.SetState(new CharacterStateIdle(owner));
		}
		else
		{
			waitTime = 0.0f;
		}
	}

	protected override void Start()
	{
		base.Start();
		waitTime = Random.Range(waitTimeMin, waitTimeMax);
	}

	void Update()
	{
		if (isStopThinking || !owner.IsMoveEnd)
		{
			return;
		}

		waitTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if (0.0f < waitTime)
		{
			return;
		}
		waitTime = Random.Range(waitTimeMin, waitTimeMax);

		TownManager manager = Singleton<TownManager>.I;
		if (0 == manager.RoadPosList.Count)
		{
			return;
		}
		int next = Random.Range(0, manager.RoadPosList.Count);
		TownMasterModel.RegionPos pos = manager.RoadPosList[next];
		if (!manager.IsValidMoveRoad(pos.posX, pos.posZ))
		{
			return;
		}

		TargetRoad = next;
		TargetRoadPos = pos;
		owner.IsMoveEnd = false;
		Vector3 goal = Building.GetFieldPosition(pos.posX, pos.posZ) + new Vector3(Building.GridSize * 0.5f, 0.0f, Building.GridSize * 0.5f);
		owner.StateContext.SetState(new CharacterStateMoveToPos(owner, goal, true, false));
	}
}

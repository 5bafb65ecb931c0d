/*
 * Builds, scans and removes an A* Pathfinding Project grid graph for a stage. SetupGridGraph
 * creates a child "A*" object with an AstarPath and configures the node size, dimensions,
 * collision and height checks, and optional texture penalties. Scan must then run to compute the
 * nodes, and it enables IsAstarValid. CleanupGridGraph destroys the object and clears the flag
 * again.
 */
using UnityEngine;
using Pathfinding;

/// <summary>
/// AI経路探索マネージャー.
/// </summary>
public class PathFindingManager : Singleton<PathFindingManager>
{
	#region [公開]

	/// <summary>
	/// Astarの有効性.
	/// </summary>
	public bool IsAstarValid
	{
		// True only between a Scan and the next CleanupGridGraph.
		get { return isAstarValid; }
	}

	/// <summary>
	/// GridGraphのセットアップ.
	/// </summary>
	/// <param name="size">GridGraphの分割サイズ.</param>
	/// <param name="width">1列の長さ.</param>
	/// <param name="depth">1行の長さ.</param>
	public void SetupGridGraph(
		int size,
		int width,
		int depth,
		bool is_oct,
		Texture2D attributeTexture
	) {
		// Each call creates a new child object holding the AstarPath component.
		astar = new GameObject("A*");
		astar.transform.parent = transform;
		path = astar.AddComponent<AstarPath>();

		//ダミーAstarデータから、GridGraphを生成
		if (path.astarData.graphs.Length == 0) {
			path.astarData.gridGraph = (GridGraph)path.astarData.AddGraph(typeof(GridGraph));
		}

		//A*が格納されている情報がNullでなかった場合......直接Nodeを見る必要があるとき等にのみ
		if (path != null && path.astarData != null && path.astarData.gridGraph != null)
		{
			// In this library, width and depth count nodes, so the grid spans size times width by
			// size times depth units; for example, size 1, width 20 and depth 30 cover 20 by 30.
			path.astarData.gridGraph.nodeSize = size;
			path.astarData.gridGraph.width = width;
			path.astarData.gridGraph.depth = depth;
			path.astarData.gridGraph.center = new Vector3(0f, -0.5f, 0f);		//	原点の位置調節	高さ1の縦ブロックの真ん中がY0であるため、下げる。
			path.astarData.gridGraph.erodeIterations = 0;
			path.astarData.gridGraph.maxClimb = 0.2f;							// 足場との許容段差
			// cutCorners false stops diagonal moves past a blocked neighbour.
			path.astarData.gridGraph.neighbours = is_oct ? NumNeighbours.Eight : NumNeighbours.Four; //隣接ノード
			path.astarData.gridGraph.cutCorners = false;

			//衝突判定関連
			path.astarData.gridGraph.collision.collisionCheck = true;
			path.astarData.gridGraph.collision.type = ColliderType.Capsule;
			path.astarData.gridGraph.collision.diameter = 0.32f;
			// Nodes that overlap a capsule on these layers are unwalkable. The height check
			// raycasts down from fromHeight against heightMask to place each node on the ground,
			// and steps above maxClimb break the connection.
			path.astarData.gridGraph.collision.mask = 1 << LayerMask.NameToLayer("StageCharaHit")
													| 1 << LayerMask.NameToLayer("StageObject")
													| 1 << LayerMask.NameToLayer("BreakableStageObject");
			path.astarData.gridGraph.collision.heightMask = 1 << LayerMask.NameToLayer("Stage")
														  | 1 << LayerMask.NameToLayer("StageObject")
														  | 1 << LayerMask.NameToLayer("StageCharaHit")
														  | 1 << LayerMask.NameToLayer("BreakableStageObject");
			path.astarData.gridGraph.collision.height = 1f;
			path.astarData.gridGraph.collision.collisionOffset = 0.5f;
			path.astarData.gridGraph.collision.heightCheck = true;
			path.astarData.gridGraph.collision.fromHeight = 1f;

			//テクスチャ情報を参照にきれつ
			if (attributeTexture != null)
			{
				path.astarData.gridGraph.textureData.enabled = true;
				path.astarData.gridGraph.textureData.source = attributeTexture;
				//赤色属性が付いているテリトリーは、Xが多くなるほど難所度が増える
				path.astarData.gridGraph.textureData.channels[0] = GridGraph.TextureData.ChannelUse.Penalty;
				path.astarData.gridGraph.textureData.factors[0] = 256f;
				//青色色属性が付いているテリトリーは、Zが多くなるほど難所度が増える
				path.astarData.gridGraph.textureData.channels[1] = GridGraph.TextureData.ChannelUse.Penalty;
				path.astarData.gridGraph.textureData.factors[1] = 256f;
				//テクスチャが使用可能かどうかをreadable状態なのか通常状態なのか判定する。
				path.astarData.gridGraph.textureData.Initialize();
				//現在追加で落ちているテクスチャ属性はいずれも無料なので（=モーダル値が0）規定値をなしにした
				//もし入っていない座標（真っ黒）が無料歩道として扱われたらこの数値を変える
				path.astarData.gridGraph.initialPenalty = 0;
			}
		}
	}

	/// <summary>
	/// Scanを行う
	/// </summary>
	public void Scan()
	{
		// グリッドのサイズを更新
		path.astarData.gridGraph.UpdateSizeFromWidthDepth();

		// 走査を実行.
		path.astarData.gridGraph.active.Scan();
		// スキャン成功したので経路探索有効化.
		isAstarValid = true;
	}

	/// <summary>
	/// GridGraphのクリーンアップ.
	/// </summary>
	public void CleanupGridGraph()
	{
		// Astarオブジェクト破棄.
		Destroy(astar);
		// Pathfinding is reported invalid as soon as cleanup starts.
		isAstarValid = false;
	}
	#endregion

	#region [非公開]
	/// <summary>
	/// Astarのオブジェクト.
	/// </summary>
	GameObject astar;

	/// <summary>
	/// Astarのパスファインディング.
	/// </summary>
	public AstarPath path;

	/// <summary>
	/// Astarが有効かどうかのフラグ.
	/// </summary>
	private bool isAstarValid = false;
	#endregion
}

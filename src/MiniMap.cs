/*
 * Draws a mini map by driving the material of the tex object, and keeps child cursor objects for
 * characters, one goal and the solid colliders of placement objects. Each frame, Update pushes
 * targetPosition, zoom and samplingRotation into the material's rotation, texture offset and
 * tiling, and MiniMapCursorBase.UpdatePosture reads those same public fields to place markers.
 * Each cursor is made from a prefab under Resources/MiniMap, parented to this object and tracked
 * in the list, the goal field or the marks dictionary. It is then shown or hidden at once to match
 * the masking flag. Cleanup, also run from OnDestroy, destroys every tracked cursor.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniMap : MonoBehaviour
{
	/// <summary>
	/// The integer value of each entry indexes the prefab and depth arrays in AddChara, so the
	/// order here must match those arrays.
	/// </summary>
	public enum CursorType
	{
		User = 0,
		Friend,
		Enemy,
	}

	private GoalPosCursor miniMapGoalPosCursor;
	private List<CharaPosCursor> miniMapCharaCursors = new List<CharaPosCursor>();
	
	/// <summary>
	/// Groups marks by the placement object they were built from, so RemovePlacement can destroy
	/// exactly that object's marks.
	/// </summary>
	private Dictionary<PlacementObject, List<PlacementColliderMark>> marks = new Dictionary<PlacementObject, List<PlacementColliderMark>>();

	public Vector3 targetPosition = Vector3.zero;
	/// <summary>
	/// Texture tiling is 1/zoom, so zoom 2 shows half the texture along each axis; the value must
	/// not be 0.
	/// </summary>
	public float zoom = 1f;
	public Vector2 fieldSize = Vector2.one;
	
	[SerializeField] protected GameObject tex = null;
	[SerializeField] protected exSprite black = null;
	[SerializeField] protected exSprite maskIcon = null;
	public GameObject goalCursorRoot;

	/// <summary>
	/// Angle in degrees about the view axis, shared by the map material, the goal cursor root and
	/// every cursor's posture.
	/// </summary>
	public float samplingRotation = 0f;
	
	/// <summary>
	/// 市街地のプロパティ
	/// </summary>
	public UITexture Tex {
		get {
			return tex.GetComponent<UITexture>();
		}
	}

	/// <summary>
	/// 地図を操作するマテリアルリソース
	/// </summary>
	protected Material mat = null;

	/// <summary>
	/// マップマスキングが有効かどうか
	/// </summary>
	protected bool m_IsMapMasking = false;
	
	#region MonoBehaviour
	/// <summary>
	/// 読み込み直後の初期化
	/// </summary>
	void Awake()
	{
		//市街地のマテリアルを取得
		mat = tex.renderer.material;
	}

	/// <summary>
	/// 毎フレーム呼ばれるメゾット
	/// </summary>
	void Update()
	{
		this.SetRotation(samplingRotation);
		// The offset is targetPosition over fieldSize, so fieldSize is the world extent of one
		// full texture; x 50 with fieldSize.x 200 gives offset 0.25.
		this.SetOffset(targetPosition.x / fieldSize.x, targetPosition.z / fieldSize.y);
		this.SetScale (1f/zoom, 1f/zoom);
		// Turns the goal cursor root by the same angle as the map image so goal markers stay
		// aligned with it.
		goalCursorRoot.transform.localRotation = Quaternion.Euler(0f, 0f, samplingRotation);
	}
	#endregion

	#region 操作
	/// <summary>
	/// 地図を登録
	/// </summary>
	/// <param name="map_tex">登録する地図テクスチャ</param>
	/// <param name="map_line_tex">登録する地図ラインテクスチャ</param>
	public void SetTexture(Texture2D map_tex, Texture2D map_line_tex)
	{
		// Needs Awake to have run first, since mat is only assigned there.
		mat.SetTexture("_MainTex", map_tex);
		mat.SetTexture("_LineTex", map_line_tex);
	}

	/// <summary>
	/// 地図を回転させる
	/// </summary>
	/// <param name="rot">回転させる角度(度)</param>
	public void SetRotation(float rot)
	{
		mat.SetFloat("_Rotate", rot);
	}

	/// <summary>
	/// 地図をスライド
	/// </summary>
	/// <param name="s">横方向の割合(0～1)</param>
	/// <param name="t">縦方向の割合(0～1)</param>
	public void SetOffset(float s, float t)
	{
		mat.SetTextureOffset("_MainTex", new Vector2(s, t));
	}

	/// <summary>
	/// 地図をズーム
	/// </summary>
	/// <param name="x">横方向のズーム倍率</param>
	/// <param name="y">縦方向のズーム倍率</param>
	public void SetScale(float x, float y)
	{
		mat.SetTextureScale("_MainTex", new Vector2(x, y));
	}

	/// <summary>
	/// 薄暗いエフェクトを掛ける
	/// </summary>
	/// <param name="enable">掛けるかどうか</param>
	public void SetBlindEffect(bool enable)
	{
		// Alpha 0.8 darkens the map under a black overlay; alpha 0 leaves the sprite in place but
		// fully transparent.
		black.color = enable ? new Color(0f, 0f, 0f, 0.8f) : new Color(0f, 0f, 0f, 0f);
	}

	/// <summary>
	/// 市街地上にキャラを追加する
	/// </summary>
	/// <param name="chara">対象キャラクター.</param>
	/// <param name="type">追加するカーソルの種類.</param>
	public void AddChara(Character chara, CursorType type)
	{
		// Indexed by CursorType: Friend reuses the user prefab but gets its own local z, so the
		// three types never share a depth (-0.2, -0.3, -0.4).
		string[] path = new string[] { "UserPosCursor", "UserPosCursor", "EnemyPosCursor" };
		float[] depth = new float[] { -0.2f, -0.3f, -0.4f };
		
		GameObject obj   = GameObject.Instantiate(Resources.Load("MiniMap/" + path[(int)type])) as GameObject;
		CharaPosCursor c = obj.GetComponent<CharaPosCursor>();
		
		c.parentMap       = this;
		c.ParentCharacter = chara;
		
		c.transform.parent        = transform;
		c.transform.localPosition = new Vector3(0f,0f,depth[(int)type]);
		c.transform.localScale    = Vector3.one;
		
		miniMapCharaCursors.Add(c);
		
		// Applying the masking state here means a cursor added while masking is on starts hidden.
		ApplyCurrentVisible(c);
	}

	/// <summary>
	/// 市街地上にゴールを追加する
	/// </summary>
	/// <param name="box">ゴール対象カーソルにセットするボックス</param>
	public void AddGoal(TouchWarpBox box)
	{
		GameObject obj = GameObject.Instantiate(Resources.Load("MiniMap/GoalPosCursor")) as GameObject;
		GoalPosCursor goal = obj.GetComponent<GoalPosCursor>();
		
		goal.parentMap = this;
		goal.ParentWarp = box;

		goal.transform.parent = transform;
		goal.transform.localPosition = Vector3.zero;
		goal.transform.localScale = Vector3.one;

		miniMapGoalPosCursor = goal;

		ApplyCurrentVisible(goal);
	}

	/// <summary>
	/// Builds one mark for each non-trigger box, sphere or capsule collider on po or its children,
	/// and skips other collider types. Marks sit at z -0.1, apart from the character cursor depths.
	/// A placement with none of these colliders gets no dictionary entry, and adding the same po
	/// twice appends a second set of marks.
	/// </summary>
	public void AddPlacementObject(PlacementObject po)
	{
		Collider[] cs = po.GetComponentsInChildren<Collider>();
		foreach(var c in cs)
		{
			PlacementColliderMark m = null;

			if(c.isTrigger) continue;

			if( c is BoxCollider )
			{
				m = (GameObject.Instantiate(Resources.Load("MiniMap/PlacementColliderMark")) as GameObject).GetComponent<PlacementColliderMark>();
				m.parentMap = this;
				m.SetupBox(c as BoxCollider);
			}
			else if( c is SphereCollider )
			{
				m = (GameObject.Instantiate(Resources.Load("MiniMap/PlacementColliderMark")) as GameObject).GetComponent<PlacementColliderMark>();
				m.parentMap = this;
				m.SetupSphere(c as SphereCollider);
			}
			else if( c is CapsuleCollider )
			{
				m = (GameObject.Instantiate(Resources.Load("MiniMap/PlacementColliderMark")) as GameObject).GetComponent<PlacementColliderMark>();
				m.parentMap = this;
				m.SetupCapsule(c as CapsuleCollider);
			}
			else continue;

			m.transform.parent = transform;
			m.transform.localPosition = new Vector3(0f,0f,-0.1f);
			m.transform.localScale = Vector3.one;

			if(marks.ContainsKey(po) == false)
			{
				marks.Add(po, new List<PlacementColliderMark>());
			}

			marks[po].Add(m);

			ApplyCurrentVisible(m);
		}
	}
	
	/// <summary>
	/// マップマスキングの有効・無効を切り替える
	/// </summary>
	/// <param name="isMask">If set to <c>true</c> is mask.</param>
	public void SetupMapMasking(bool isMask)
	{
		// The flag is stored before anything else because ApplyAllCursorCurrentVisible reads it.
		// Masking on hides the map renderer, shows the mask icon and hides every tracked cursor;
		// masking off reverses all three.
		m_IsMapMasking = isMask;
		
		if(maskIcon != null)
		{
			maskIcon.gameObject.SetActive(isMask);
		}

		if(tex != null)
		{
			tex.renderer.enabled = !isMask;
		}

		ApplyAllCursorCurrentVisible();
	}

	/// <summary>
	/// 設定されているマップマスキングの状態に合わせて、全カーソルの状態を調整する
	/// </summary>
	public void ApplyAllCursorCurrentVisible()
	{
		foreach(var cursor in miniMapCharaCursors)
		{
			ApplyCurrentVisible(cursor);
		}

		// A null goal is skipped by the overload's own null check, so this works before AddGoal
		// has been called.
		ApplyCurrentVisible(miniMapGoalPosCursor);

		foreach(var list in marks.Values)
		{
			foreach(var m in list)
			{
				ApplyCurrentVisible(m);
			}
		}
	}

	/// <summary>
	/// 設定されているマップマスキングの状態に合わせて、表示/非表示を調整する
	/// </summary>
	/// <param name="cursor">Cursor.</param>
	public void ApplyCurrentVisible(MiniMapCursorBase cursor)
	{
		if(cursor == null) return;
		
		if(m_IsMapMasking == true)
		{
			cursor.SetVisible(false);
		}
		else
		{
			cursor.SetVisible(true);
		}
	}

	/// <summary>
	/// 設定されているマップマスキングの状態に合わせて、表示/非表示を調整する
	/// </summary>
	/// <param name="cursor">Cursor.</param>
	public void ApplyCurrentVisible(GoalPosCursor cursor)
	{
		if(cursor == null) return;
		
		if(m_IsMapMasking == true)
		{
			cursor.SetVisible(false);
		}
		else
		{
			cursor.SetVisible(true);
		}
	}

	/// <summary>
	/// この地図の大きさを取得
	/// </summary>
	public Vector2 GetSize()
	{
		// The map size is the tex object's local x and y scale, which cursors use to turn world
		// offsets into map units.
		Vector3 scale = tex.transform.localScale;
		return new Vector2(scale.x, tex.transform.localScale.y);
	}

	#endregion
	
	/// <summary>
	/// Destroys every cursor object and empties all tracking, but leaves the material settings
	/// alone. A second call finds nothing left to destroy.
	/// </summary>
	public void Cleanup()
	{
		foreach(CharaPosCursor c in miniMapCharaCursors)
		{
			Destroy(c.gameObject);
		}
		miniMapCharaCursors.Clear();
		
		foreach(var mm in marks)
		{
			foreach(var m in mm.Value)
			{
				Destroy(m.gameObject);
			}

			mm.Value.Clear();
		}

		marks.Clear();

		if(miniMapGoalPosCursor != null)
		{
			Destroy(miniMapGoalPosCursor.gameObject);
		}
		miniMapGoalPosCursor = null;
	}
	
	/// <summary>
	/// Only the first cursor for chara is removed. Returning right after Remove stops the foreach
	/// from moving on over a list that was just changed, which would throw.
	/// </summary>
	public void RemoveCharacter(Character chara)
	{
		foreach(CharaPosCursor c in miniMapCharaCursors)
		{
			if(c.ParentCharacter == chara)
			{
				miniMapCharaCursors.Remove(c);
				Destroy(c.gameObject);
				return;
			}
		}
	}
	
	/// <summary>
	/// Does nothing for an object that was never added or produced no marks.
	/// </summary>
	public void RemovePlacement(PlacementObject pobj)
	{
		if (marks.ContainsKey (pobj) == false) 
		{
			return;
		}

		foreach(var m in marks[pobj])
		{
			Destroy(m.gameObject);
		}

		marks.Remove(pobj);
	}
	
	void OnDestroy()
	{
		Cleanup();

		if (mat != null) 
		{
			// Puts rotation, offset and tiling back to their neutral values before dropping the
			// reference.
			mat.SetFloat("_Rotate", 0f);
			mat.SetTextureOffset("_MainTex", Vector2.zero);
			mat.SetTextureScale("_MainTex", Vector2.one);
			mat = null;
		}
	}

	/// <summary>
	/// 左右に配置を切り替える.
	/// </summary>
	public void SetupPosition(bool isLeft)
	{
		// Only x switches between mirrored values; y and z are kept.
		if(isLeft)
		{
			this.transform.localPosition = new Vector3(141.5f, this.transform.localPosition.y, this.transform.localPosition.z);
		}
		else
		{
			this.transform.localPosition = new Vector3(-141.5f, this.transform.localPosition.y, this.transform.localPosition.z);
		}
	}
}

using UnityEngine;

/// <summary>
/// Keeps a bullet on the player's target cursor every frame. It removes itself, and with it the
/// bullet, when the bullet or player is gone or the player is dead.
/// </summary>
public class PlayerChaseBulletListener : MonoBehaviour 
{
	// 弾を再配置するキャラ
	private Player player = null;
	// 配置する弾
	private BulletController bullet = null;

	public void Setup( Player player, BulletController bullet )
	{
		this.player	= player;
		this.bullet = bullet;
	}

	private void Awake()
	{
		// とくになし
	}

	// Use this for initialization
	private void Start ()
	{
		// とくになし
	}

	private void OnEnable()
	{
		// とくになし
	}

	/// <summary>
	/// Disabling also removes the component, and OnDestroy then destroys the bullet.
	/// </summary>
	private void OnDisable()
	{
		// 捨てる
		Destroy();
	}

	private void OnDestroy()
	{
		// コンポーネントを削除する際に呼び出す
		// 削除された時にコンポーネントが付いているオブジェクトを一緒に削除されないので、自分でも削除する
		if ( bullet != null )
		{
			GameObject.Destroy( bullet.gameObject );
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// 削除チェック
		if ( DestroyCheck() )
		{
			Destroy();
			return;
		}

		// 毎フレーム対象を更新する
		bullet.gameObject.transform.position = player.GetTargetCursorTransform().position;
	}

	private bool DestroyCheck()
	{
		// 対象がなければ消す
		if ( bullet == null )
		{
			return true;
		}

		// 設定したキャラがいなければ消す
		if ( player == null )
		{
			return true;
		}

		// 設定したキャラが居なくなれば消す
		if ( player.IsDead() )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// This hides the inherited Destroy name. GameObject.Destroy(this) removes only this component,
	/// not its GameObject.
	/// </summary>
	private void Destroy()
	{
		// コンポーネントを削除(DestroyでOnDestroyが呼ばれる)
		GameObject.Destroy( this );
	}
}

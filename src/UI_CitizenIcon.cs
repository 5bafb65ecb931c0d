/*
 * Shows a floating icon over one town character and keeps it there. Setup fills in the love value
 * and the name, starts an async load of the card's face image, and creates an event logo parented
 * under the TownManager, outside this icon's hierarchy. Each LateUpdate projects a point above the
 * character from the 3D camera's viewport into the 2D camera's world space. It places the face
 * icon there, puts the logo just above it, and scales both down as the camera pulls back. Setup
 * must run before ShowEventIcon, and OnDestroy removes the logo because it is not a child of this
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_CitizenIcon : MonoBehaviour
{
	/// <summary>
	/// Setup sets Idle and nothing here sets Select; OnClickIcon ignores clicks unless the state is
	/// Idle.
	/// </summary>
	private enum State
	{
		Idle,
		Select,
	}

	[SerializeField]
	private GameObject	faceIconObject	= null;
	[SerializeField]
	private UITexture	faceTexture = null;
	[SerializeField]
	private UILabel	loveValueLabel = null;
	[SerializeField]
	private UISprite	loveSprite = null;
	[SerializeField]
	private UISprite	eventSprite  = null;
	[SerializeField]
	protected GameObject	loveStatusObject = null;
	[SerializeField]
	private UIProgressBar	progressBar = null;

	[SerializeField]
	private GameObject	eventLogoPrefab	= null;

	[SerializeField]
	private UISprite	bgSprite = null;

	[SerializeField]
	private UILabel	nameLabel = null;

	[SerializeField]
	private GameObject	iconPosObject	= null;

	[SerializeField]
	private GameObject	heartPrefab = null;

	[SerializeField]
	private UISprite	shineSprite	= null;

	[SerializeField]
	private GameObject	shineBeginObject = null;

	[SerializeField]
	private GameObject	shineEndObject = null;

	/// <summary>
	/// Character the icon follows; while it is null, LateUpdate skips positioning and clicks do
	/// nothing.
	/// </summary>
	private TownCharacter	targetChara;

	private State	state;

	/// <summary>
	/// Created by Setup under the TownManager transform, so it is not destroyed with this icon and
	/// OnDestroy must remove it.
	/// </summary>
	private	GameObject		eventLogoObject = null;
	private	BoxCollider		eventLogoCollider = null;
	
	public void Setup( TownCharacter target, CardModel.Param card )
	{
		targetChara	= target;
		state = State.Idle;

		//allオフ
		loveStatusObject.SetActive(false);
		
		loveValueLabel.text = card.love.ToString();
		nameLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GREET_NAME_FORMAT), card.name );

		faceIconObject.gameObject.SetActive( false );
		loveSprite.gameObject.SetActive( false );
		eventSprite.gameObject.SetActive( false );
		gameObject.SetActive( true );

		//画像読込
		faceTexture.gameObject.SetActive(false);
		// The callback runs after the load finishes, so it rechecks faceTexture. A null asset
		// leaves the face hidden.
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(card.GetImagePath(CardModel.Param.ImageKind.Icon), this, (asset) =>
		{
			if (asset == null)
			{
				return;
			}
			
			Texture2D	tex = asset.asset as Texture2D;

			if (null != faceTexture)
			{
				faceTexture.mainTexture = tex;
				faceTexture.gameObject.SetActive(true);
			}

		}, true));

		//イベントアイコン
		eventLogoObject = Instantiate( eventLogoPrefab ) as GameObject;
		eventLogoObject.transform.parent = Singleton<TownManager>.I.transform;
		eventLogoObject.transform.localScale = Vector3.one;
		// Clicks on the logo are sent as messages to this icon's GameObject, not to the logo.
		eventLogoObject.GetComponent<UIButtonMessage>().target = gameObject;
		eventLogoCollider = eventLogoObject.GetComponent<BoxCollider>();

		//キャラがイベント持ってるならアイコン付ける
		if(targetChara.HasActiveEvent())
		{
			ShowEventIcon(true);
		}
		else
		{
			ShowEventIcon(false);
		}

	}

	void OnDestroy()
	{
		if( null != eventLogoObject )
		{
			Destroy( eventLogoObject );
		}
		eventLogoObject = null;
	}
	
	void LateUpdate()
	{
		// カードの吹き出しの追従処理。
		if( null == Singleton<CameraManager>.I.root3D )
		{
			return;
		}

		if( null == targetChara )
		{
			return;
		}

		TownCamera	tc = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		Polar p = tc.GetCurrentModePolar();
		float c = 1.0f;
		
		// Scaling starts beyond half the maximum camera distance. With half the max at 10 and d at
		// 20, c is 10/20 = 0.5; at d of 10 or less both icons stay at full size.
		if( (TownCamera.kMaxDistance / 2.0f) < p.d )
		{
			c = (TownCamera.kMaxDistance / 2.0f) / p.d;
			faceIconObject.transform.localScale = new Vector3( c, c );			//遠くなると縮小
			eventLogoObject.transform.localScale = new Vector3( c, c );			//遠くなると縮小
		}
		else
		{
			faceIconObject.transform.localScale = Vector3.one;					//別に等倍
			eventLogoObject.transform.localScale = Vector3.one;					//別に等倍
		}

		Vector3 pos = targetChara.transform.position;
		// Raises the anchor to twice the character scale's height above the character's position.
		pos.y += Singleton<TownManager>.I.CharactorScale.y * 2.0f;

		// Viewport coordinates are shared by both cameras, so they convert a 3D point to a 2D-UI
		// position. z is zeroed to keep the icon on the UI plane.
		Vector3 screenPos = Singleton<CameraManager>.I.root3D.WorldToViewportPoint( pos );
		screenPos = Singleton<CameraManager>.I.root2D.ViewportToWorldPoint( screenPos );
		screenPos.z = 0.0f;

		//アイコン
		faceIconObject.transform.position = screenPos;

		//イベントアイコン
		screenPos.y += eventLogoCollider.size.y * 0.5f  * c;
		eventLogoObject.transform.position = screenPos;		//公開中看板の上に乗せる
	}

	// キャラクターアイコンを押した場合
	void OnClickIcon()
	{
		//選択フェーズ以外はキャラクター詳細は開かないようにする
		if( State.Idle != state )
		{
			return;
		}

		//探索移動中 は開かないように
		if( Singleton<TownManager>.IsValid() )
		{
			if( Singleton<TownManager>.I.IsExploreTransition )
			{
				return;
			}
		}

		if( null != targetChara )
		{
			targetChara.OnSelectPlayer();
		}
	}

	//イベントアイコン表示非表示
	public void ShowEventIcon(bool bShow)
	{
		eventLogoObject.SetActive(bShow);
	}



	// 好感度アップ
	public IEnumerator ProcessLoveUp( int nowValue, int nextValue, int maxValue )
	{
		// Spawns the LoveUp effect on the character 1.5 above its local position. It ends in a
		// single step without waiting for the effect or using the value arguments.
		EffectController effect = Singleton<EffectManager>.I.Create( EffectManager.Effect.LoveUp, targetChara.transform );
		if( null != effect )
		{
			Vector3 pos = targetChara.transform.localPosition;
			pos.y += 1.5f;
			effect.LocalPosition = pos;
			effect.PlayDefault();
		}
		yield break;
	}
} // class UI_CitizenIcon

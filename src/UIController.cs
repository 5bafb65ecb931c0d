/*
 * Supplies the common Open/Close behaviour for interface screens and the tutorial pointer they can
 * show. Open reports success at once, and Close removes the pointer. CreateFinger removes any
 * earlier pointer, builds a new one under the target, and can ask UIManager to cache button states
 * and disable every button outside the target. DestroyFinger undoes both steps. UIBadge shows a
 * capped count.
 */
using UnityEngine;
using System.Linq;

public class UIController : MonoBehaviour
{
	[System.Serializable]
	public class UIBadge {
		[SerializeField]
		private UISprite m_SpriteBg;
		[SerializeField]
		private UILabel m_LabelNum;
		public void SetNum(int num) {
			// For zero or a negative count, the badge background is hidden and the label is reset
			// to "0".
			if ( num < 1 ) {
				m_LabelNum.text = string.Format( "0" );
				m_SpriteBg.gameObject.SetActive( false );
				return;
			}
			// For example, 150 shows "99+" and 42 shows "42".
			if ( 99 < num ) {
				m_SpriteBg.gameObject.SetActive( true );
				m_LabelNum.text = string.Format( "99+" );
			} else {
				m_SpriteBg.gameObject.SetActive( true );
				m_LabelNum.text = string.Format( "{0}", num );
			}
		}
	}


	protected UI_Finger	_finger	= null;
	protected GameObject m_FingerNoCirce;

	//---------------------------
	virtual public void Open( System.Action<bool> onComplete )
	{
		if ( onComplete != null ) {
			onComplete(true);
		}
	}
	virtual public void Close()
	{
		DestroyFinger();
	}

	// 通信エラー: Yes sends the request again, No goes to the fatal scene.
	protected void OpenRetryDialog( App.Network.Error error, System.Action retry )
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, error, ( Dialog.Result sel ) => {
			if ( sel == Dialog.Result.Yes ) {
				retry();
			} else {
				SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			}
		} );
	}

	// クリスタル不足: Yes opens the crystal shop, which destroys itself when closed, whether or not a purchase was made.
	public static void OpenCrystalShortageDialog()
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), (Dialog.Result result) =>
		{
			if (result == Dialog.Result.Yes)
			{
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
				obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
				UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
				purchase.m_OnClose = (bool bPurchased) =>
				{
					Destroy(purchase.gameObject);
				};
			}
		}, false);
	}

	//------------------------------

	protected UI_Finger CreateFinger( GameObject parent,
			bool disableOtherButtons = true,
			bool isCacheButtons = true,
			bool isStartCenter = false,
			float y = 0f, float z = 0f, string layer = "" )
	{
		// Removing the old pointer first also restores button states and clears the disabling
		// flag. Without that, the cache call below would return early.
		DestroyFinger();
		// ゲーム中かチェック
		string prefab;
		string[] InGameLayers = { "WCAT_UI (3D)", "StageObject" };
		string nLayer = LayerMask.LayerToName(parent.layer);
		// An unnamed layer gives an empty name, so that parent gets the 2D prefab.
		if (nLayer != "" && InGameLayers.Contains(nLayer))
		{
			prefab = "UI_Finger3D";
		}else{
			prefab = "UI_Finger";
		}

		GameObject obj = Instantiate( Resources.Load( "UI/Prefabs/"+prefab ) ) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3( 0, y, z );
		_finger	= obj.GetComponent<UI_Finger>();
		if ( layer != string.Empty ) {
			obj.SetLayerRecursively( LayerMask.NameToLayer(layer) );
			_finger.setLayerToParent = false;
		}
		if ( disableOtherButtons ) {
			// With isCacheButtons false, a later restore only touches buttons that some earlier
			// call had cached.
			if ( isCacheButtons ) {
				Singleton<UIManager>.I.CacheButtonsEnable();
			}
			Singleton<UIManager>.I.DisableButtonsExceptTarget( parent );
		}

		// The real pointer stays hidden while a second object plays. It is held at the world
		// origin for 0.2 s. After a 0.3 s delay it moves for 0.5 s toward the pointer's x and y,
		// scaled by f. For example, with the pointer at (2,1) and f 0.5, it sits at (1,0.5,0). It
		// is then destroyed and the pointer is shown.
		if (isStartCenter)
		{
			obj.SetActive(false);
			GameObject centerObjNo = Instantiate( Resources.Load("UI/Prefabs/UI_FingerNoCircke") ) as GameObject;
			centerObjNo.transform.parent = parent.transform;
			centerObjNo.transform.localScale = Vector3.one;
			centerObjNo.transform.position = Vector3.zero;

			m_FingerNoCirce	= centerObjNo;

			iTween.ValueTo (centerObjNo.gameObject, iTween.Hash (
				"from",0,
				"to",1,
				"time",0.2f,
				"onupdate",(System.Action<float>)((f) => {
				centerObjNo.transform.position = new Vector3(0f,0f,0f);
			}),
				"oncomplete",(System.Action)(() => {
				iTween.ValueTo (centerObjNo.gameObject, iTween.Hash (
					"from",0,
					"to",1,
					"delay",0.3f,
					"time",0.5f,
					"easetype", iTween.EaseType.easeInOutQuad,
					"onupdate",(System.Action<float>)((f) => {
					centerObjNo.transform.position = new Vector3(obj.gameObject.transform.position.x*f,obj.gameObject.transform.position.y*f,0f);
				}),
					"oncomplete",(System.Action)(() => {
					Destroy(centerObjNo);
					obj.SetActive(true);
				})
				));
			})
			));
		}

		return _finger;
	}

	protected void DestroyFinger( bool restoreOtherButtons = true )
	{
		// Restoring runs even when no pointer exists.
		if ( restoreOtherButtons ) {
			Singleton<UIManager>.I.RestoreButtonsEnable();
		}
		if ( _finger != null ) {
			Destroy( _finger.gameObject );
			_finger	= null;
		}

		if ( m_FingerNoCirce != null ) {
			Destroy( m_FingerNoCirce.gameObject );
			m_FingerNoCirce	= null;
		}
	}
}

/*
 * Positions a background texture and a location texture strip at heights set by callers, and shows
 * a link button only when a link URL is present. Init runs from Start and caches the pixel heights
 * of both textures. The Height and HeightLocationImg setters use those cached heights to shift
 * each texture and its UV window, so they depend on Init having run first. Button clicks are
 * routed by object name either to the news link or to the portal scene.
 */
using UnityEngine;

public class UI_CommonBG : MonoBehaviour
{
	[SerializeField]
	Texture		m_TextureCommonBG;

	[SerializeField]
	BoxCollider m_BoxCollider;

	[SerializeField]
	UIButton m_ButtonLink;

	string m_LinkUrl;

	float m_height;
	float m_locationHeight;
	int heightTexture;
	int heightTextureLocationImage;

	UITexture m_Texture;
	public UITexture m_TextureLocation;
	public UISprite m_SpriteBar;
	int currentY;

	public string LinkUrl
	{
		set
		{
			// The URL is stored first because UpdateLinkButton reads the field to decide
			// visibility; a null or empty value hides the button.
			m_LinkUrl = value;
			UpdateLinkButton();
		}
		get { return m_LinkUrl; }
	}
	public float Height
	{
		set
		{
			AdjustHeight(value);
			m_height = value;
		}
		get { return m_height; }
	}
	public float HeightLocationImg
	{
		set
		{
			AdjustLocationHeight(value);
			m_locationHeight = value;
		}
		get { return m_locationHeight; }
	}
	void Start ()
	{
		Init();
	}

	void Update ()
	{

	}

	public void Init()
	{
		m_Texture = GetComponent<UITexture>();

		heightTexture = m_Texture.height;
		heightTextureLocationImage =  m_TextureLocation.height;
		m_height = 0.0f;
	}

	void UpdateLinkButton()
	{
		if (m_ButtonLink == null)
		{
			return;
		}
		bool bActive = !string.IsNullOrEmpty(m_LinkUrl);
		m_ButtonLink.gameObject.SetActive(bActive);
	}

	public void SetCommonBGMode(bool bCommonMode)
	{

		if (bCommonMode)
		{
			m_TextureLocation.mainTexture = m_TextureCommonBG;
			// In common mode only a band of the common texture is shown: it starts 33% up the
			// image and spans 43% of its height.
			m_TextureLocation.uvRect = new Rect(0, 0.33f, 1, 0.43f);
		}
		else
		{
			m_TextureLocation.mainTexture = null;
			m_TextureLocation.uvRect = new Rect(0, 0, 1, 1);
		}
		
	}

	//高さ情報を位置合わせ
	// base テクスチャの（BoxCollider同様）中央を起点に、上方向へ＋
	// location テクスチャの中央は（BoxCollider同様）
	void AdjustHeight(float height)
	{
		//BGのテクスチャ領域はheight＋テクスチャの高さの半分ずらして、BoundingBoxと高さを合わせる
		float currentHeight = (height - (heightTexture / 2.0f));
		// Example with a 1024-pixel texture and a height of 200: the texture sits at y = 200 - 512
		// = -312, and the UV offset becomes -(1 - 200/1024) ≈ -0.805.
		transform.localPosition = Vector3.up * currentHeight;

		

		//UVを指定（上下反転させるために-1）
		float uvHeight =1- (height / heightTexture);

		Rect rect = m_Texture.uvRect;
		m_Texture.uvRect = new Rect(rect.xMin, -uvHeight, rect.width, rect.height);




	}
	//ロケーションの情報を散布する場所の高さを指定する
	void AdjustLocationHeight(float height)
	{//テクスチャに対する春秋の高さ合わせ
		m_TextureLocation.transform.localPosition = Vector3.up * height;

		float currentHeight = (heightTexture - height);
		
	

		//UVを指定
		float uvHeight = 1 - (currentHeight / heightTextureLocationImage);

		Rect rect = m_TextureLocation.uvRect;
		m_TextureLocation.uvRect = new Rect(rect.xMin, uvHeight, rect.width, rect.height);

		//春秋
		m_SpriteBar.transform.localPosition = m_TextureLocation.transform.localPosition + Vector3.down * heightTextureLocationImage;

	}
	public void OnButton(GameObject buttonObj)
	{
        switch (buttonObj.name)
        {
            // Both case labels end in a space, so the clicked object's name must match including
            // that trailing space. The news button does nothing while no URL is set.
            case "Button (btn_news) ":
                if (string.IsNullOrEmpty(m_LinkUrl))
                {
                    return;
                }
                Singleton<NotificationManager>.I.Open(m_LinkUrl, null);
                break;
            case "Button (btn_multibuttle) ":
                SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
                break;
		}
	}
}

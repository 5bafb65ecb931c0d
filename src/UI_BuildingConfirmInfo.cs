/*
 * Fills the building summary panel with the building's image, its description and the build time
 * it needs. It sets this object's y to posY and lowers posY by the background height plus 15 for
 * the element placed below it. The image arrives later through an asynchronous load, so the panel
 * lays out before the texture exists.
 */
using UnityEngine;

/// <summary>
/// UI_BuildingConfirmInfo.
/// </summary>
public class UI_BuildingConfirmInfo : MonoBehaviour
{
	[SerializeField] private UISprite bgSprite = null;
	[SerializeField] private UITexture buildingTexture = null;
	[SerializeField] private GameObject commentObject = null;
	[SerializeField] private UILabel commentLabel = null;
	[SerializeField] private UILabel timeLabel = null;
	[SerializeField] private UILabel timeValueLabel = null;

	/// <summary>
	/// Setup the specified posY, data and info.
	/// </summary>
	/// <param name="posY">Position y.</param>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	public void Setup(ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info)
	{
		gameObject.SetActive(true);
		// MissingRefarenceErrorを防止する為に最初から非表示にしておく
		buildingTexture.gameObject.SetActive(false);
		buildingTexture.mainTexture = null;
		// The image stays hidden until the callback delivers a texture. A null asset leaves it
		// hidden, and buildingTexture is checked again because the callback runs after Setup has
		// returned.
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(info.GetImagePath(0), this, (asset) =>
		{
			if (asset == null) { return; } // LoadErrorでコールされる場合がある
			Texture2D texture = asset.asset as Texture2D;
			if (buildingTexture != null)
			{
				buildingTexture.mainTexture = texture;
				buildingTexture.gameObject.SetActive(true);
			}
		}
		));
		commentLabel.text = data.description;
		timeLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_NEED_TIME );
		// info.time is taken as seconds, so 90 gives a TimeSpan of 1 minute 30 seconds.
		timeValueLabel.text = TownManager.GetRemainingTimeString( new System.TimeSpan( 0, 0, info.time ) );

		Vector3 vec = transform.localPosition;
		vec.y = posY;
		transform.localPosition = vec;

		posY -= GetHeight( data, info );
	}

	/// <summary>
	/// Gets the height.
	/// </summary>
	/// <returns>The height.</returns>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		return bgSprite.height+15;
	}
}

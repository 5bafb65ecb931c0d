/*
 * One area of the world map: its id and name, the camera angles the map uses for it, whether it is
 * an event area and its quest list, and the paths of its images.
 */
using System;
using UnityEngine;

public class AreaModel : BaseModel
{
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Ordered: QuestListModel reads ClearOnce up to Maintenance as a range.
		/// </summary>
		public enum Status
		{
			New = 0,
			Open,
			ClearOnce,
			Cleared,
			Maintenance,
		}

		/// <summary>
		/// Sent to the server as its number (the hard parameter of the quest calls).
		/// </summary>
		public enum Difficulty
		{
			Normal = 0,
			Hard,
			Nightmare,
		}

		[Serializable]
		public class Camera
		{
			public Vector3 pos;
			public Vector3 rot;
		}

		[Serializable]
		public class CameraAngle
		{
			public Camera nearCamera = new Camera();
			public Camera distantCamera = new Camera();
		}

		public int areaId;
		public string name = string.Empty;
		public int isEvent;
		public bool hasAreaCleard;
		public CameraAngle cameraAngle;
		public QuestListModel.Param questList = new QuestListModel.Param();

		public bool IsEvent
		{
			get { return isEvent == 1; }
		}

		public Status AreaStatus
		{
			get { return questList.AreaStatus; }
		}
	}

	public Param result = new Param();

	public static string GetImageIconPath(int areaId, string iconName)
	{
		return string.Format("Area/{0:D3}/Textures/{1}.png", areaId, iconName);
	}

	public static string GetEventImageAssetPath(string imageName)
	{
		return string.Format("TexturesDL/Event/{0}.png", imageName);
	}
}

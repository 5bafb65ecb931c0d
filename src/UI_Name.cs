/*
 * Keeps a name label over a stage object. Each frame it projects a point above the object from the
 * 3D camera's view into the 2D UI camera, and it hides itself once the object is inactive.
 */
using App;
using UnityEngine;

public class UI_Name : MonoBehaviour
{
	#region メンバ変数

	public StageObject		parent;
	public UILabel			nameLabel;

	protected bool			isDisplay;
	/// <summary>
	/// Multiplied by the parent's Height: a Height of 2 puts the label 2.4 units above the parent.
	/// </summary>
	protected Vector3		labelOffset	= Vector3.up * 1.2f;
	#endregion

	#region UnityEngineメソッド

	private void Start()
	{
		DispOn();
	}

	private void Update()
	{
		if (isDisplay)
		{
			if (parent != null && !parent.gameObject.activeInHierarchy)
			{
				DispOff();
			}
			else
			{
				if (parent != null)
				{
					Vector3 pos = parent.myTransform.position + (labelOffset * parent.Height);
					if (Singleton<CameraManager>.IsValid())
					{
						Vector3 viewportPos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(pos);
						if (Singleton<CameraManager>.I.root2D != null)
						{
							Vector3	finalPos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(viewportPos);
							// Flattened onto the UI plane at z 0.
							finalPos.z = 0;
							transform.position = finalPos;
						}
					}
					if (Singleton<StageManager>.IsValid())
					{
						// Scaled the same as the HP bars.
						transform.localScale = new Vector3(Singleton<StageManager>.I.HpBarScale, Singleton<StageManager>.I.HpBarScale, 1);
					}
					
				}
			}
		}
	}

	#endregion

	#region メソッド

	private void DispOn()
	{
		isDisplay = true;
		gameObject.SetActive(true);
	}

	private void DispOff()
	{
		isDisplay = false;
		gameObject.SetActive(false);
	}

	#endregion
}

/*
 * A crusade boss on the area map: its model and where it stands.
 */
using System;

[Serializable]
public class CrusadeBosssInfo
{
	public int id;
	public int modelId;
	public float locationX;
	public float locationY;
	public float locationZ;
	public float rotationX;
	public float rotationY;
	public float rotationZ;
	public float scale = 1.0f;
}

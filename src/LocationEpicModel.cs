/*
 * Places a monster for a location's epic by IDs, motion name, position, scale, rotation and a
 * weapon.
 */
using UnityEngine;

[System.Serializable]
public class LocationEpicModel : BaseModel {
	public int epicId;
	public int locationId;
	public int monsterId;
	public string motionName;
	public float monsterPosX;
	public float monsterPosY;
	public float monsterScale;
	public float monsterRotation;
	public WeaponModel.Param weapon;
}

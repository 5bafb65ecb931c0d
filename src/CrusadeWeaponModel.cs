/*
 * The weapon a crusade deck slot's card carries.
 */
using System;

[Serializable]
public class CrusadeWeaponModel
{
	public string userCardId = 0.ToString();
	public string userWeaponId = 0.ToString();
	public int weaponId;

	public ulong UserCardId
	{
		// Parsed on each read from the string field; a non-numeric id makes ulong.Parse throw.
		get { return ulong.Parse(userCardId); }
		set { userCardId = value.ToString(); }
	}

	public ulong UserWeaponId
	{
		get { return ulong.Parse(userWeaponId); }
		// Assigning a number stores its decimal string for the getter to parse.
		set { userWeaponId = value.ToString(); }
	}
}

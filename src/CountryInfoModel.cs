/*
 * One country a guild can name as its region.
 */
using System;

[Serializable]
public class CountryInfoModel
{
	public int id;
	public string name = string.Empty;
}

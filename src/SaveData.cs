/*
 * The application's saved data. Each key holds one object as JSON in PlayerPrefs; SetData replaces
 * it and Save writes PlayerPrefs out, so a value set without Save is lost when the app ends.
 */
using UnityEngine;

public static class SaveData
{
	public enum Key
	{
		Account,
		CommonSaveData,
		Config,
		InGame,
	}

	public static void SetData<T>(Key key, T data)
	{
		PlayerPrefs.SetString(key.ToString(), JSONSerializer.Serialize(data, typeof(T)));
	}

	/// <summary>
	/// The saved object, or null when the key holds none.
	/// </summary>
	public static T GetData<T>(Key key) where T : class
	{
		string json = PlayerPrefs.GetString(key.ToString(), string.Empty);
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		return JSONSerializer.Deserialize<T>(json);
	}

	public static void DeleteData(Key key)
	{
		PlayerPrefs.DeleteKey(key.ToString());
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}

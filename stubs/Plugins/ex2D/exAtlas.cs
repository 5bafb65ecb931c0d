// Stand-in for ex2D's atlas: the named elements a sprite can show, found by name.
using UnityEngine;

public class exAtlas : Object
{
	public class Element
	{
		public string name;
	}

	public Element[] elements = new Element[0];

	/// <summary>
	/// The index of the element of that name, or -1.
	/// </summary>
	public int GetIndexByName(string name)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i] != null && elements[i].name == name) return i;
		}
		return -1;
	}
}

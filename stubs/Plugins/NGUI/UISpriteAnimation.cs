// Part of the NGUI stand-in: plays the sprites of an atlas whose names start with namePrefix on the sprite of
// the same object. The stand-in has no atlases, so there are no frames to step through; Reset starts it over.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = string.Empty;

	public void Reset()
	{
		enabled = true;
	}
}

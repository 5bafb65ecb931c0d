// Part of the NGUI stand-in: the top of an interface; its height in virtual pixels stays fixed on every screen.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

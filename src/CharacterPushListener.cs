using UnityEngine;

/// <summary>
/// キャラクターの押し判定. Sits on a character's pusher collider (layer CharacterPusher), so that
/// the gimmicks it touches (switches, blocks, floors, carried objects) know whose it is.
/// </summary>
public class CharacterPushListener : MonoBehaviour
{
	public Character parentChara;

	void Start()
	{
		if (parentChara == null)
		{
			parentChara = GetComponentInParent<Character>();
		}
	}
}

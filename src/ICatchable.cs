using UnityEngine;

/// <summary>
/// キャラクターを捕まえるもの. The held character's predation state tells the catcher when the
/// hold starts and ends, and moves back to the catcher's position on release.
/// </summary>
public interface ICatchable
{
	void OnCatchTarget(Character target);
	void OnReleaseTarget(Character target);
	Vector3 GetCatcherPosition();
}

/*
 * Base for character states; thinking is allowed unless a subclass overrides IsThinkingValid.
 */
using UnityEngine;

/// <summary>
/// キャラクター行動ステート(基本クラス).
/// </summary>
public class CharacterState : StateBase<Character>
{
	public CharacterState(Character owner) : base(owner) { }
	virtual public bool IsThinkingValid() { return true; }
}

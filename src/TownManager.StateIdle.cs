/*
 * General waiting state for the town. On entry it brings in the UI with 1 in MyHome mode and 0 in
 * every other mode. In MyHome it also ends a pending evolution cut-in when one is flagged.
 */
using UnityEngine;

/// <summary>
/// マイホーム：汎用で待つ時に入るステート
/// </summary>
public class TownStateIdle : StateBase<TownManager>
{
	public TownStateIdle(TownManager b) : base(b)
	{
	}

	public override int GetID()
	{
		return (int)TownManager.StateID.Idle;
	}
	
	public override void Start()
	{
		TownManager.PlayingMode mode = owner.NowPlayingMode;
		switch( mode ) {
		case TownManager.PlayingMode.MyHome: //マイホーム中
			{
				owner.ScreenInUI(1f);

				// IsEvolu is checked first, so the second-evolution end starts only when IsEvolu
				// is false.
				if (Singleton<TownManager>.I.IsEvolu)//キャラ画面開いての進化カットイン
				{
					Singleton<TownManager>.I.StartCharaEvoluEnd();
				}
				else if (Singleton<TownManager>.I.IsSecondEvolu)//キャラ画面開いての二次進化カットイン
				{
					Singleton<TownManager>.I.StartCharaSecondEvoluEnd();
				}
			}
			break;
			
		default:
			{
				owner.ScreenInUI(0f);
			}
			break;
		}
	}

	public override IState Update()
	{
		return this;
	}

	/// <summary>
	/// Empty override, so leaving this state does nothing.
	/// </summary>
	public override void OnExit(IState next_state)
	{
	}
}

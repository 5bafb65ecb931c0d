/*
 * When pressed while not yet valid, starts a coroutine that resets all moving platforms, resets
 * the press switches half a second later, then reloads the current stage after another half
 * second.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 予期しないリセットが発生したときのための、わかりやすくポイポイできる仕組み
/// </summary>
public class ResetSwitch : PressSwitch {

	protected override void Validate() {
		// Returns early if already valid, so repeated presses never start a second reset
		// coroutine.
		if( this.IsValid ) return;

		base.Validate();

		base.StartCoroutine(this.Reset());
	}

	/// <summary>
	/// Overridden empty, so the base behaviour never runs for this switch.
	/// </summary>
	protected override void InvalidSE() {
		return;
	}

	private IEnumerator Reset()
	{
		//動く足場を最初の位置に戻す
		foreach( MoveObject mo in StageManager.I.moveObjects ) { mo.Reset(); }

		yield return new WaitForSeconds(0.5f);

		//スイッチを元に戻す
		foreach( SwitchBase sw in StageManager.I.switchs ) {
			PressSwitch psw = sw as PressSwitch;
			// Switches that are not press switches are left as they are.
			if( psw == null ) continue;

			psw.Reset();
		}

		yield return new WaitForSeconds(0.5f);

		//わちゃわちゃしている中で、ユーザが予期せず歩いてしまうと知らない間に場所が最初から移動しているのでここで戻す
		StageManager.I.IsFirstStage = false;//わちゃわちゃしている最中にリセットボタンを押されてもそのままの場所からスタートしちゃう
		StageManager.I.ChangeStage( StageManager.I.CurrentStage.data.stageId , -1 , Vector3.forward );
	}
}

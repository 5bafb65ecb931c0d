using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The common line dialog (UI_Common.OpenLineDialog): an iTween move in, a hold, a move out whose oncomplete
// calls the caller back and hides the line.
public class TweenTests : EngineTest
{

	[Fact]
	public void LineDialogSlidesInHoldsAndLeavesThenCallsBack()
	{
		UI_Common common = ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_Common"))).GetComponent<UI_Common>();
		var line = (GameObject)typeof(UI_Common).GetField("m_LineDialog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(common);
		int calls = 0;

		common.OpenLineDialog("Saved", () => calls++);
		Assert.Equal(1300f, line.transform.localPosition.y, 1);
		EngineLoop.Run(30);
		Assert.Equal(-250f, line.transform.localPosition.y, 1);
		Assert.True(line.activeSelf);
		Assert.Equal(0, calls);

		EngineLoop.Run(90);
		Assert.Equal(1, calls);
		Assert.False(line.activeSelf);
		Assert.Equal(-1300f, line.transform.localPosition.y, 1);
	}
}

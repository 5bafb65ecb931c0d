/*
 * Checks the number picker's clamping. Its buttons are taken from private fields and routed to the
 * selector, and the range is set to 1–12. Taps of +10 then stop at the top, where that button
 * hides and no longer takes a click.
 */
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The number picker that sale and shop dialogs count with, loaded as a blank prefab and clicked.
public class NumSelectorTests : EngineTest
{

	static GameObject Button(UI_NumSelector selector, string field, string sceneName)
	{
		// The buttons are non-public fields, so reflection reads them; each is renamed and given a
		// UIButtonMessage so a click calls the selector's OnButton.
		var button = (GameObject)typeof(UI_NumSelector).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(selector);
		button.name = sceneName;
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = selector.gameObject;
		message.functionName = "OnButton";
		return button;
	}

	[Fact]
	public void NumSelectorClampsClicksAndHidesButtonsAtTheLimit()
	{
		var selector = ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_NumSelector"))).GetComponent<UI_NumSelector>();
		GameObject plus10 = Button(selector, "m_ButtonPlus10", "Plus 10");
		GameObject minus1 = Button(selector, "m_ButtonMinus1", "Minus 1");
		selector.SetRange(1, 12);
		// One frame runs before the checks, so the buttons' shown state follows the new range.
		EngineLoop.RunFrame();

		Assert.Equal(1, selector.Value);
		Assert.False(minus1.activeSelf);
		Assert.True(UICamera.Click(plus10));
		Assert.Equal(11, selector.Value);
		// 11 + 10 would give 21; the range's top holds the value at 12.
		Assert.True(UICamera.Click(plus10));
		Assert.Equal(12, selector.Value);
		Assert.Equal("12", selector.GetComponentInChildren<UILabel>().text);
		Assert.False(plus10.activeSelf);
		Assert.False(UICamera.Click(plus10));
		Assert.True(minus1.activeSelf);
	}
}

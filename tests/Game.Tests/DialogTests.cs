/*
 * Builds a message dialog in code, laid out like its prefab, and fills its private fields by
 * reflection. The tests then drive it through opening, a button click and closing over a few
 * engine frames. Both tests check which buttons show for the dialog type and which result reaches
 * the callback.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The common message dialog (UI_Dialog) built the way its prefab is: an anchor with an open and a
// close tween, the body labels and the OK / Yes / No buttons reporting to the dialog.
public class DialogTests : EngineTest
{

	/// <summary>
	/// GetField returns null for a name that doesn't exist, so a misspelt field makes the chained
	/// SetValue throw rather than fail quietly.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<BoxCollider>();
		return go.AddComponent<T>();
	}

	static UI_Dialog BuildDialog()
	{
		var root = new GameObject("UI_Dialog");
		// Starting inactive holds off Awake until every field below is assigned.
		root.SetActive(false);
		var anchor = new GameObject("Anchor");
		anchor.transform.parent = root.transform;
		TweenAlpha open = anchor.AddComponent<TweenAlpha>();
		// Both tweens sit on the same anchor; only the second is wired to OnCloseComplete, so it
		// acts as the close tween.
		TweenAlpha close = anchor.AddComponent<TweenAlpha>();
		open.duration = close.duration = 0.2f;
		open.enabled = close.enabled = false;
		UI_Dialog dialog = root.AddComponent<UI_Dialog>();
		Set(dialog, "m_AnchorObject", anchor);
		Set(dialog, "m_SpriteBG", Child<UISprite>(anchor, "Sprite BG"));
		Set(dialog, "m_SpriteTitleBG", Child<UISprite>(anchor, "Sprite Title BG"));
		Set(dialog, "m_LabelBody", Child<UILabel>(anchor, "Label Body"));
		Set(dialog, "m_LabelBodyEnc", Child<UILabel>(anchor, "Label Body Enc"));
		Set(dialog, "m_LabelTitle", Child<UILabel>(anchor, "Label Title"));
		foreach (string name in new[] { "Button OK", "Button Yes", "Button No" })
		{
			UIButton button = Child<UIButton>(anchor, name);
			UIButtonMessage message = button.gameObject.AddComponent<UIButtonMessage>();
			message.target = root;
			message.functionName = "OnButton";
			// The field name comes from the object name with spaces removed, e.g. "Button Yes"
			// becomes "m_ButtonYes".
			Set(dialog, "m_" + name.Replace(" ", string.Empty), button);
		}
		close.onFinished.Add(new EventDelegate(dialog, "OnCloseComplete"));
		// Awake takes the tweens when the dialog first becomes active; Init hides it again.
		root.SetActive(true);
		dialog.Init();
		return dialog;
	}

	[Fact]
	public void YesNoDialogShowsItsTextAndCallsBackTheButtonPressed()
	{
		UI_Dialog dialog = BuildDialog();
		Dialog.Result answer = Dialog.Result.None;
		int calls = 0;

		dialog.Open(Dialog.Type.YesNo, "Leave the guild?", (result) => { answer = result; calls++; });
		EngineLoop.Run(10);

		Assert.True(dialog.IsEnable());
		Assert.Equal("Leave the guild?", dialog.LabelBody.text);
		GameObject yes = dialog.transform.Find("Anchor/Button Yes").gameObject;
		Assert.True(yes.activeSelf);
		Assert.False(dialog.transform.Find("Anchor/Button OK").gameObject.activeSelf);

		// The click goes through the button's UIButtonMessage to the dialog's OnButton; the
		// counter below proves the callback runs exactly once.
		Assert.True(UICamera.Click(dialog.transform.Find("Anchor/Button No").gameObject));
		EngineLoop.Run(10);

		Assert.Equal(Dialog.Result.No, answer);
		Assert.Equal(1, calls);
		Assert.False(dialog.IsEnable());
	}

	[Fact]
	public void OkDialogAnswersYes()
	{
		UI_Dialog dialog = BuildDialog();
		Dialog.Result answer = Dialog.Result.None;

		dialog.Open(Dialog.Type.OK, "Saved.", (result) => answer = result);
		EngineLoop.Run(10);
		Assert.False(dialog.transform.Find("Anchor/Button Yes").gameObject.activeSelf);
		Assert.True(UICamera.Click(dialog.transform.Find("Anchor/Button OK").gameObject));
		EngineLoop.Run(10);

		// The OK dialog has a single button, and its press reports Result.Yes, not a separate OK
		// value.
		Assert.Equal(Dialog.Result.Yes, answer);
	}
}

using System.Collections;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in under the game's own scripts: blank prefabs, Instantiate, SendMessage, clicks, Destroy.
public class EngineTests : EngineTest
{

	static GameObject Button(UI_NumSelector selector, string field, string sceneName)
	{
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
		EngineLoop.RunFrame();

		Assert.Equal(1, selector.Value);
		Assert.False(minus1.activeSelf);
		Assert.True(UICamera.Click(plus10));
		Assert.Equal(11, selector.Value);
		Assert.True(UICamera.Click(plus10));
		Assert.Equal(12, selector.Value);
		Assert.Equal("12", selector.GetComponentInChildren<UILabel>().text);
		Assert.False(plus10.activeSelf);
		Assert.False(UICamera.Click(plus10));
		Assert.True(minus1.activeSelf);
	}

	class Counter : MonoBehaviour
	{
		public Counter other;
		public int updates;
		public string log = "";
		void Awake() { log += "Awake "; }
		void Start() { log += "Start "; }
		void Update() { updates++; }
		void OnDestroy() { log += "OnDestroy"; }
		public IEnumerator Wait(float seconds) { yield return new WaitForSeconds(seconds); log += "waited "; }
	}

	[Fact]
	public void InstantiateRemapsReferencesAndDestroyWaitsForTheFrameEnd()
	{
		var root = new GameObject("root");
		var child = new GameObject("child");
		child.transform.parent = root.transform;
		Counter a = root.AddComponent<Counter>();
		a.other = child.AddComponent<Counter>();

		var copy = Object.Instantiate(root);
		Counter copied = copy.GetComponent<Counter>();
		Assert.Same(copy.transform.Find("child").GetComponent<Counter>(), copied.other);
		Assert.Equal("Awake Awake ", copied.log);
		copied.log = "";

		copied.StartCoroutine(copied.Wait(0.1f));
		EngineLoop.Run(2, 0.04f);
		Assert.Equal("Start ", copied.log);
		EngineLoop.RunFrame(0.04f);
		Assert.Equal("Start waited ", copied.log);

		Object.Destroy(copy);
		Assert.True(copied != null);
		EngineLoop.RunFrame();
		Assert.True(copied == null);
		Assert.EndsWith("OnDestroy", copied.log);
		Assert.Equal(4, a.updates);
	}
}
